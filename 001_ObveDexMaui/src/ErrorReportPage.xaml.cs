using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class ErrorReportPage : ContentPageBase
{
    public ErrorReportPage(ErrorReportViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    protected override bool OnBackButtonPressed()
    {
        if (BindingContext is BaseViewModel viewModel)
        {
            if (viewModel.IsBusy)
            {
                // Do nothing
                return true;
            }
        }

        return base.OnBackButtonPressed();
    }
}
