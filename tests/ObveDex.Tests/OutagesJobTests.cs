/*
 * Reads outages through the operating-information list and the map view models of the shared
 * logged-in app. It checks the titles, the end-time format, the map counters and the pins, then
 * clicks a pin and checks the info panel it fills.
 */
using ObveDex.Maui.ViewModels;

namespace ObveDex.Tests;

/// <summary>Job: read the current outages and planned work, and see them on the map with their status pins and info.</summary>
[Collection("Logged-in app")]
public class OutagesJobTests(LoggedInApp app)
{
    [Fact]
    public void Outages_are_listed_with_their_times_and_a_tapped_pin_on_the_map_tells_its_status_and_info()
    {
        var list = app.Get<OperatingInformationViewModel>();
        app.Run(list.OnAppearing);

        Assert.True(list.IsOperatingInformationVisible);
        Assert.Equal(["Planerat avbrott Kåge", "Strömavbrott Ursviken", "Strömavbrott Morö Backe"], list.OperatingInformationItemViewModels.Select(x => x.Title));
        Assert.All(list.OperatingInformationItemViewModels, x => Assert.Matches(@"^\d{4}-\d\d-\d\d kl\. \d\d:\d\d$", x.EndTime));

        var map = app.Get<MapViewModel>();
        app.Run(map.OnInitialize);
        try
        {
            // The 179 affected customers is the sum of the three pins' 142, 37 and 58.
            Assert.Equal(("1", "1", "179"), (map.Errors, map.Maintenance, map.AffectedCustomers));
            Assert.Equal(["Driftstörning: Berörda kunder: 142", "Planerat avbrott: Berörda kunder: 37", "Åtgärdat: Berörda kunder: 58"],
                map.Map.Pins.Select(pin => $"{pin.Label}: {pin.Address}"));

            // Index 1 is the planned-interruption pin, so the panel must show its header, its
            // customer count and its info text.
            app.Run(map.Map.Pins[1].SendMarkerClick);

            Assert.True(map.ShowPinInfo);
            Assert.Equal(("Planerat avbrott", "Berörda kunder: 37", "Byte av nätstation."), (map.HeaderText, map.SecondHeaderText, map.InfoText));
        }
        finally
        {
            // Runs in finally so the map is torn down even when an assertion fails, since other
            // tests in the collection share the app.
            map.Disappearing();
        }
    }
}
