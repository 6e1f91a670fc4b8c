/*
 * Loads the page's XAML layout, then makes the AddDeviceViewModel passed in its binding context.
 */
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class AddDevicePage : ContentPageBase
{
    public AddDevicePage(AddDeviceViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
