/*
 * Loads its XAML layout, then binds the page to the AgreementMikroprodViewModel passed to its
 * constructor.
 */
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class AgreementMikroprodPage : ContentPageBase
{
    public AgreementMikroprodPage(AgreementMikroprodViewModel viewModel)
    {
        InitializeComponent();

        BindingContext = viewModel;
    }
}
