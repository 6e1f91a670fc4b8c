using Microsoft.Maui.Controls.Xaml;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

[XamlFilePath("Views\\Agreements\\AgreementsPage.xaml")]
public class AgreementsPage : ContentPageBase
{
}
