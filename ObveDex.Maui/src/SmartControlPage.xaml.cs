/*
 * Page that loads its XAML layout and binds it to a view model it is given, so markup bindings
 * read from that model.
 */
using Microsoft.Maui.Controls;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui
{
    public partial class SmartControlPage : ContentPageBase
    {
        /// <summary>
        /// The page takes its view model from the caller rather than creating one.
        /// </summary>
        public SmartControlPage(SmartControlViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
        }

        protected override void OnNavigatedTo(NavigatedToEventArgs args)
        {
            base.OnNavigatedTo(args);
        }
    }
}
