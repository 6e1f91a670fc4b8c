/*
 * Builds the agreement proposals page from its compiled XAML and, when running on Android only,
 * sets the status bar to black.
 */
using ObveDex.Maui.Views;

namespace ObveDex.Maui;
/// <summary>
/// Page for agreement proposals
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class AgreementProposalsPage : ContentPageBase
{
    public AgreementProposalsPage()
    {
        InitializeComponent();
        if (OperatingSystem.IsAndroid())
            StatusBarService.SetStatusBarColor(ColorConstants.Black, false);
    }
}
