/*
 * Shows the onboarding screen bound to the supplied view model and keeps users on it.
 */
namespace ObveDex.Maui;

using ObveDex.Maui.Views;
using ObveDex.Maui.ViewModels;

public partial class OnboardingPage : ContentPageBase
{

    public OnboardingPage(OnboardingViewModel viewModel)
	{
		InitializeComponent();

        this.BindingContext = viewModel;
	}

    protected override bool OnBackButtonPressed()
    {
        // Returning true marks the back press handled, so it does not leave the page.
        return true;
    }
}
