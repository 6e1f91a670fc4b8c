/*
 * Blocks the back button while the bound view model is busy; otherwise default navigation runs.
 */
using ObveDex.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorReportPage : ContentPage
    {
        public ErrorReportPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            if (BindingContext is BaseViewModel viewModel)
            {
                // Returning true consumes the press; other binding contexts never block it.
                if (viewModel.IsBusy)
                    return true;
            }

            return base.OnBackButtonPressed();
        }
    }
}
