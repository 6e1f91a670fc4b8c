using Microsoft.AppCenter.Crashes;
using ObveDex.Maui.Views;
using ObveDex.Core.Modules.Resources.ViewModels;
using ObveDex.Core.Modules.SpotPrice.ViewModel;
using ObveDex.Maui.Properties;
using ObveDex.Maui.Controls;

namespace ObveDex.Maui;


public partial class SpotPricePage : ContentPageBase
{
}
