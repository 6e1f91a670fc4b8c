using Microsoft.Maui.Controls;
using ObveDex.Maui.Views;
using ObveDex.Maui.Services;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Maui
{
    public partial class AgreementProposalsPage : ContentPageBase
    {
    }
}
