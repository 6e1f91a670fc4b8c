using Microsoft.Extensions.DependencyInjection;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Maui;

[XamlFilePath("Views\\SmartInsights\\HomeprofilePage.xaml")]
public partial class HomeProfilePage : ObveDex.Maui.Views.ContentPageBase
{
}
