using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class MonitorPage : ContentPageBase
{
    public MonitorPage(MonitorViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
