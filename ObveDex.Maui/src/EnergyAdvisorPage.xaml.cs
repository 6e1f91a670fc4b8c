/*
 * Energy advisor page whose view model takes over the hardware back button.
 */
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class EnergyAdvisorPage : ContentPageBase
{
    public EnergyAdvisorPage(EnergyAdvisorViewModel viewModel)
    {
        BindingContext = viewModel;

        InitializeComponent();
    }

    /// <summary>
    /// Returning true consumes the press, so the page never pops itself; the view model decides
    /// what back does.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        (BindingContext as EnergyAdvisorViewModel)?.BackButtonPressed();
        return true;
    }
}
