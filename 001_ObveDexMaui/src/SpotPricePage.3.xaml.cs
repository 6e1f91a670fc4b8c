using Microsoft.Maui.Controls.Maps;
using ObveDex.Core.Services;
using ObveDex.Maui.Cells;
using ObveDex.Maui.Resources;
using ObveDex.Maui.ViewModels.SpotPrice;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class SpotPricePage : ContentPageBase
{
    private sealed partial class PageState
    {
    }
}
