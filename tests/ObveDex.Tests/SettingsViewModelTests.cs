using ObveDex.Core.Models.AppItems;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Tests;

/// <summary>The account page: which of its links a facility gets.</summary>
public class SettingsViewModelTests
{
    [Theory]
    [InlineData(true, false, true, true)]
    [InlineData(true, true, true, false)] // a facility that is no longer active has no agreements to show
    [InlineData(false, false, false, false)] // electricity-contract customers see agreements in their own tab
    public async Task Agreements_and_monitoring_are_offered_to_customers_in_the_own_grid(bool localNetArea, bool inactive, bool monitoring, bool agreements)
    {
        AppPlatformSetup.Init();
        var viewModel = new SettingsViewModel { SubscriptionService = new FakeSubscriptions(new SubscriptionItem { GroupId = "G1", IsLocalNetArea = localNetArea, IsInactiveSubscription = inactive }) };

        await viewModel.RefreshSettingsPage();

        Assert.Equal((monitoring, agreements), (viewModel.HasLocalNetArea, viewModel.IsAgreementsVisible));
    }
}
