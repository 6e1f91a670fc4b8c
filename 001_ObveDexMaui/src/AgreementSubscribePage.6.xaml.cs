using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class AgreementSubscribePage : ContentPageBase
{
}
