using ObveDex.Maui.ViewModels;
using ObveDex.Core.Interface;
using ObveDex.Core.ApiModels.SpotPriceModel;
using ObveDex.Core.Services;

namespace ObveDex.Maui;

public partial class SpotPricePage : ObveDex.Maui.Views.ContentPageBase
{
}
