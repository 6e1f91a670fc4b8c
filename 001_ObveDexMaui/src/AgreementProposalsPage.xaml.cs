using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;


public partial class AgreementProposalsPage : ContentPageBase
{
    AgreementProposalsViewModel viewmodel => (AgreementProposalsViewModel)this.ViewModel;   

    private static object AsObject(AgreementProposalsViewModel viewModel) => viewModel;
}
