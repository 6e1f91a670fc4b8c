/*
 * Page that builds its layout first and then takes the injected view model as its binding context.
 */
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class DeviceConfirmationPage : ContentPageBase
{
    public DeviceConfirmationPage(DeviceConfirmationViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
