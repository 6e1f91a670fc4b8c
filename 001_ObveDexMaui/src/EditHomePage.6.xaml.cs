using ObveDex.Maui.Resources.Styles;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class EditHomePage : ContentPageBase
{
}
