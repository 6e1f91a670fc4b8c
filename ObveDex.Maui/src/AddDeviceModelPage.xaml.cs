/*
 * Loads the page's XAML layout, then binds it to the AddDeviceModelViewModel passed to its
 * constructor.
 */
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class AddDeviceModelPage : ContentPageBase
{
    public AddDeviceModelPage(AddDeviceModelViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
