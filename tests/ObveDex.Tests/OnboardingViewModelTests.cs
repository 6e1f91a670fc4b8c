/*
 * Checks that closing the onboarding cards leaves the NoTabBar route for the internal or external
 * home. The choice follows the single facility's local-net-area flag, and OnAppearing runs first,
 * as it would on the page.
 */
using ObveDex.Core.Models.AppItems;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Tests;

/// <summary>Closing the "what's new" cards returns to the customer's own tabs.</summary>
public class OnboardingViewModelTests
{
    [Theory]
    [InlineData(true, "//HomeInternal/HomePage")]
    [InlineData(false, "//HomeExternal/HomePageExternal")]
    public async Task Closing_the_onboarding_opens_the_customers_home(bool localNetArea, string location)
    {
        using var shell = new AppTestShell();
        await shell.Shell.GoToAsync("///NoTabBar");
        var viewModel = new OnboardingViewModel { SubscriptionService = new FakeSubscriptions(new SubscriptionItem { GroupId = "G1", IsLocalNetArea = localNetArea }) };

        viewModel.OnAppearing();

        Assert.Equal(location, await shell.LocationAfter(() => viewModel.CloseOnboardingCommand.Execute(null)));
    }
}
