using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class SpotPricePage : ContentPageBase
{
    public SpotPricePage(SpotPriceViewModel spotHourViewModel)
    {
        InitializeComponent();

        BindingContext = spotHourViewModel;
    }
}
