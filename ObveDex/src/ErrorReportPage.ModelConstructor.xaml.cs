/*
 * Creates the error-report page, builds its XAML-declared content, then gives it a new
 * ErrorReportViewModel as binding context.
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

            this.BindingContext = new ErrorReportViewModel();
        }
    }
}
