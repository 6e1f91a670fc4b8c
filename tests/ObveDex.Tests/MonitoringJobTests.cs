/*
 * Drives the monitor page of the shared logged-in app. It edits Villa Björkvägen's limits in the
 * limits popup, then turns its switch off and on and checks what IMonitorService stores after each
 * sync. The first submit has a lower limit of 20 above the upper limit of 12, so the same popup
 * must stay open; only the second, valid pair of 5 and 15 is applied to the row.
 */
using Microsoft.Maui;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Maui;
using ObveDex.Maui.Controls;
using ObveDex.Maui.Controls.CustomPopups;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Tests;

/// <summary>Job: monitor consumption: set and change a facility's limits, turn its monitor off and on.</summary>
[Collection("Logged-in app")]
public class MonitoringJobTests(LoggedInApp app)
{
    [Fact]
    public void Limits_are_changed_in_the_popup_which_refuses_an_upper_limit_below_the_lower_and_the_monitor_turns_off_and_on()
    {
        var monitors = app.Get<MonitorViewModel>();
        var page = new MonitorPage(monitors);
        app.Run(monitors.OnInitialize);
        Assert.Equal([("Villa Björkvägen", true, "12"), ("Sommarstuga Kusten", false, "Inget angett")],
            monitors.MonitorViewItems.Select(x => (x.Name, x.Active, x.LimitValues.UpperLimitString)));
        var villa = monitors.MonitorViewItems[0];

        app.Run(() => monitors.ChangeLimitValues.Execute(villa));
        var popup = app.Popup<PopupViewWithLimits>();
        var limits = popup.ViewModel;
        app.Run(() => limits.LowerVal.Value = "20");
        app.Run(() => limits.ButtonClickedCommand.Execute(null));
        // The same popup still showing means the invalid pair was refused.
        Assert.Same(popup, app.Popup<PopupViewWithLimits>());
        app.Run(() => (limits.LowerVal.Value, limits.UpperVal.Value) = ("5", "15"));
        app.Run(() => limits.ButtonClickedCommand.Execute(null));
        Assert.Equal(("5", "15"), (villa.LimitValues.LowerLimitString, villa.LimitValues.UpperLimitString));

        var toggle = page.GetVisualTreeDescendants().OfType<CustomSwitch>().First(); // Villa's switch
        foreach (var on in new[] { false, true })
        {
            app.Run(() => toggle.IsToggled = on);
            // Answers yes to the standard popup that follows the toggle, before the state is
            // synced.
            app.Answer<StandardPopup>(true);
            Task.Run(() => app.Get<IMonitorService>().SyncMonitorsAsync()).Wait();
            var saved = Task.Run(() => app.Get<IMonitorService>().GetMonitorsAsync()).Result.Single(x => x.Name == "Villa Björkvägen");
            // The limits 5 and 15 set through the popup must still be stored after each toggle,
            // not only the new Active state.
            Assert.Equal((on, 5, 15), (saved.Active, saved.LowerLimit, saved.UpperLimit));
        }
    }
}
