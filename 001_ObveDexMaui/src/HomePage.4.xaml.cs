using Microsoft.Maui;
using Microsoft.Maui.Controls.Xaml;
using ObveDex.Maui.Views;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Maui
{
    [XamlFilePath("Views\\HomePage\\HomePage.xaml")]
    public partial class HomePage : ContentPageBase
    {
    }
}
