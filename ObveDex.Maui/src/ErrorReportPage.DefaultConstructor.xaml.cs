/*
 * Builds the error report page and binds it to a new view model.
 */
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui
{
    public partial class ErrorReportPage : ContentPageBase
    {
	    public ErrorReportPage()
	    {
		    InitializeComponent();
		    // Each page instance gets its own view model.
		    BindingContext = new ErrorReportViewModel();
		}
	}
}
