/*
 * Code-behind that only loads this tab's XAML content.
 */
namespace ObveDex.Maui.Views.Services;

public partial class ElTabContent
{
    public ElTabContent()
    {
        InitializeComponent();
    }
}
