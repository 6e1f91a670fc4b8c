using CommunityToolkit.Maui.Behaviors;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class EditHomePage : ContentPageBase
{
    public EditHomePage()
    {
    }
}
