/*
 * Job tests of the event feed on the shared logged-in app. Each test takes the feed view model
 * from the app's services and runs its OnAppearing on the phone's UI thread. The tests check the
 * kinds of events shown, the monitor texts, the filter, a facility change, and the page that each
 * kind of event opens.
 */
using ObveDex.Core.Models.Enums;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Tests;

/// <summary>Job: the event feed of operating information, triggered monitors and energy advice, filtered, each event
/// leading to its source.</summary>
[Collection("Logged-in app")]
public class EventFeedJobTests(LoggedInApp app)
{
    /// <summary>
    /// Getting the feed through app.Get lets the fixture unhook this view model from the app's
    /// services when the collection ends.
    /// </summary>
    EventViewModel Feed()
    {
        var feed = app.Get<EventViewModel>();
        app.Run(feed.OnAppearing);
        return feed;
    }

    [Fact]
    public void The_feed_shows_each_kind_of_event_by_day_and_a_filter_keeps_one_kind()
    {
        var feed = Feed();
        var events = feed.FilteredEventGroups.SelectMany(x => x.Events).ToList();
        Assert.True(feed.IsFilterOperatingInfoVisible && feed.IsFilterMonitorVisible && feed.IsFilterEnergyAdviceVisible);
        Assert.Equal(3, events.Count(x => x.EventType == EventType.OperatingInfo));
        Assert.Equal(3, events.Count(x => x.EventType == EventType.EnergyAdvice));
        // Each monitor alert's text must say that use was higher or lower than a whole number of
        // kWh, shown in bold.
        Assert.All(events.Where(x => x.EventType == EventType.Monitor), x => Assert.Matches(@"^Din elförbrukning var (högre|lägre) än \*\*\d+ kWh\.\*\*$", x.SecondText));

        // The filter id "2" is expected to leave only monitor events.
        app.Run(() => feed.SetSelectedEventCommand.Execute("2"));

        Assert.NotEmpty(feed.FilteredEventGroups);
        Assert.All(feed.FilteredEventGroups.SelectMany(x => x.Events), x => Assert.Equal(EventType.Monitor, x.EventType));
    }

    [Fact]
    public void Another_facility_shows_its_own_monitor_alerts_only()
    {
        var feed = Feed();
        Assert.NotEmpty(feed.MonitorTriggedViewItemViewModels);
        try
        {
            app.Facility("Sommarstuga Kusten"); // the facility button on the feed
            Assert.Empty(feed.MonitorTriggedViewItemViewModels);
            Assert.False(feed.IsFilterMonitorVisible);
        }
        finally
        {
            // Switching back inside finally keeps the villa current for the other tests that share
            // the fixture, even when an assertion fails.
            app.Facility("Villa Björkvägen");
        }
    }

    [Theory]
    [InlineData(EventType.OperatingInfo, "//HomeInternal/OperatingInformationPage")]
    [InlineData(EventType.Monitor, "//HomeInternal/ConsumptionPage/ServicesPage")]
    [InlineData(EventType.EnergyAdvice, "//HomeInternal/ConsumptionPage/EnergyAdvisorPage")]
    public async Task An_event_leads_to_its_source(EventType type, string source)
    {
        var feed = Feed();
        using var shell = new AppTestShell();

        var item = feed.FilteredEventGroups.SelectMany(x => x.Events).First(x => x.EventType == type);

        Assert.Equal(source, await shell.LocationAfter(() => feed.OpenPageCommand.Execute(item)));
    }
}
