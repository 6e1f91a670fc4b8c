/*
 * Code-behind for a XAML page compiled at build time, holding no logic of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgreementProposalsPage : ContentPage
    {
        public AgreementProposalsPage()
        {
            // Builds the page's content from its XAML markup.
            InitializeComponent();
        }
    }
}
