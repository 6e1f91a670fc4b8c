/*
 * Tests MonitorViewModel on three meters. Load builds the view model on
 * AppServiceFake<IMonitorService>, with GetMonitorsAsync returning the meters and SetMonitorAsync
 * reporting the given save result with SavedId 8, then runs the refresh command. The tests check
 * how limits read in the list, which rows are marked first and last, and that saved limits go out
 * switched on and update the row only when saved.
 */
using ObveDex.Core;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Tests;

/// <summary>Consumption monitoring: how meters and their limits are listed, and how new limits are saved.</summary>
public class AppMonitorTests
{
    static MonitorViewModel Load(out AppServiceFake<IMonitorService> service, bool saved = true)
    {
        AppPlatformSetup.Init();
        var vm = new MonitorViewModel(AppServiceFake<IMonitorService>.Create((method, _) => method switch
        {
            nameof(IMonitorService.GetMonitorsAsync) => new List<MonitorItem>
            {
                new() { SubscriptionNr = "735999", Name = "Storgatan 1", CanHaveMonitor = true, Active = true, LowerLimit = 5, SavedId = 7 },
                new() { SubscriptionNr = "735998", Name = "Sommarstugan", CanHaveMonitor = true },
                new() { SubscriptionNr = "735997", Name = "Garaget", CanHaveMonitor = false },
            },
            nameof(IMonitorService.SetMonitorAsync) => new SetOutputResponseDto { IsSaved = saved, SavedId = 8 },
            _ => null,
        }, out service), AppServiceFake<INotificationHelper>.Create());
        // MonitorViewItems are read right after this call, with no waiting.
        vm.RefreshMonitorsCommand.Execute(null);
        return vm;
    }

    [Fact]
    public void Meters_are_listed_with_their_limits_and_the_ends_of_the_monitorable_ones_marked()
    {
        var items = Load(out _).MonitorViewItems;

        Assert.Equal([("5", "Inget angett", true), ("Inget angett", "Inget angett", false), ("Inget angett", "Inget angett", false)],
            items.Select(x => (x.LimitValues.LowerLimitString, x.LimitValues.UpperLimitString, x.LimitValues.HasValues)));
        // The first monitorable meter is marked first and the second one last, and the meter that
        // cannot be monitored also reads as last.
        Assert.Equal([(true, false), (false, true), (false, true)], items.Select(x => (x.IsFirstItem, x.IsLastItem)));
    }

    [Theory]
    [InlineData("3", "", 3, null, true)]
    [InlineData("", "12", null, 12, true)]
    [InlineData("3", "12", 3, 12, false)]
    public async Task New_limits_turn_the_monitor_on_and_are_shown_once_saved(string lower, string upper, int? lowerLimit, int? upperLimit, bool saved)
    {
        var vm = Load(out var service, saved);
        var item = vm.MonitorViewItems[1];

        Assert.Equal(saved, await vm.SavePopupValues(item, lower, upper));

        // The last recorded call is SetMonitorAsync, and its first argument is the item sent.
        var sent = (MonitorItem)service.Calls.Last().Args[0];
        Assert.Equal(("735998", true, lowerLimit, upperLimit), (sent.SubscriptionNr, sent.Active, sent.LowerLimit, sent.UpperLimit));
        // After a failed save, SavedId is -1 instead of the returned 8.
        Assert.Equal(saved ? 8 : -1, item.SavedId);
        Assert.Equal(saved, item.LimitValues.HasValues);
    }
}
