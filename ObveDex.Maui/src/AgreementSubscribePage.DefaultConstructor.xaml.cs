/*
 * Gives the page a parameterless constructor that only loads its compiled XAML layout.
 */
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Maui.Extensions;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

[XamlCompilation(XamlCompilationOptions.Compile)]

public partial class AgreementSubscribePage : ContentPageBase
{
    public AgreementSubscribePage()
    {
        // Named XAML elements exist only after this call.
        InitializeComponent();
    }
}
