/*
 * Checks EventViewModel's filter command against two day groups holding three events. Each filter
 * key keeps only the events of one EventType and drops any day group left with none, while key "0"
 * keeps everything. Key "4" matches none of the three events, so no group remains.
 */
using ObveDex.Core.Models.Enums;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Tests;

/// <summary>The event feed's filter buttons.</summary>
public class AppEventTests
{
    [Theory]
    [InlineData("0", new[] { "Avbrott", "Gränsvärde", "Tips" }, 2)]
    [InlineData("1", new[] { "Avbrott" }, 1)]
    [InlineData("2", new[] { "Gränsvärde" }, 1)]
    [InlineData("5", new[] { "Tips" }, 1)]
    [InlineData("4", new string[0], 0)]
    public void A_filter_keeps_the_events_of_its_kind_and_drops_the_days_left_empty(string filter, string[] titles, int days)
    {
        AppPlatformSetup.Init();
        var vm = new EventViewModel(null, null, null);
        vm.EventGroups.ReplaceRange(
        [
            new EventItemGroup { Title = "måndag", Show = true, Events = [Event("Avbrott", EventType.OperatingInfo), Event("Gränsvärde", EventType.Monitor)] },
            new EventItemGroup { Title = "söndag", Show = true, Events = [Event("Tips", EventType.EnergyAdvice)] },
        ]);

        // With "2", only the Monitor event of the first group survives, so one group with one
        // title remains.
        vm.SetSelectedEventCommand.Execute(filter);

        Assert.Equal(titles, vm.FilteredEventGroups.SelectMany(group => group.Events).Select(e => e.Title));
        Assert.Equal(days, vm.FilteredEventGroups.Count);
    }

    static EventItemViewModel Event(string title, EventType type) => new() { Title = title, EventType = type };
}
