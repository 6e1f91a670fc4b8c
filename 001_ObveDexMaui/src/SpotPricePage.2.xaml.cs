namespace ObveDex.Maui;

using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

public partial class SpotPricePage : ContentPageBase
{
    public SpotPricePage(SpotPriceViewModel viewModel)
    {
        BindingContext = viewModel;
        InitializeComponent();
   }
}
