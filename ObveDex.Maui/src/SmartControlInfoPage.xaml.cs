/*
 * Code-behind that builds the smart control info page and binds the injected view model.
 */
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class SmartControlInfoPage : ContentPageBase
{
    public SmartControlInfoPage(SmartControlInfoViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
