/*
 * Drives HomePageViewModel after a login. HomeAsync wires a no-op reorder handler, starts
 * OnInitialize and polls until widgets and events have loaded, and Shown reads a widget as its
 * value and unit or as its text. The tests check the widget values and that a refresh gives the
 * same ones, weather found by postal code, the widgets of a customer without smart services, and
 * that a hide and a move survive a fresh HomeAsync. The last test checks that an older stored
 * version routes to onboarding and then stores the current one.
 */
using Microsoft.Maui.ApplicationModel;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Tests;

/// <summary>The home screen against the backend stand-in: its widgets from the facility's data, a refresh, and the
/// customer's choice and order of widgets kept over a restart; the what's-new cards once after an update.</summary>
[Collection("Backend")]
public class AppHomeScreenTests
{
    /// <summary>The home screen as it starts: its view model loads everything when the page gets it.</summary>
    static async Task<HomePageViewModel> HomeAsync()
    {
        var home = AppSession.Get<HomePageViewModel>();
        home.WidgetsReordered += (_, _, _) => Task.CompletedTask; // the page's animation of a move
        home.OnInitialize();
        await AppSession.Until(() => !home.IsBusyLoadingInitWidgets && !home.IsBusyLoadEvents);
        return home;
    }

    static string Shown(HomePageViewModel home, string id) =>
        home.Widgets.Single(x => x.Id == id) is var widget && widget.ShowValue ? $"{widget.Value} {widget.Unit}".Replace('\u00a0', ' ') : widget.Text;

    [Fact]
    public Task The_home_screen_shows_the_facilitys_widgets_and_a_refresh_shows_them_anew() => AppSession.OnUiThread(async () =>
    {
        var villa = await AppSession.LoginAsync();
        // Storing an empty settings list for the facility's GroupId clears any widget choice left
        // by another test.
        await AppSession.Get<IHomePageService>().SetWidgetSettings([], villa.GroupId);
        var home = await HomeAsync();

        Assert.Equal("64 %", Shown(home, "dev-tesla-1widget"));
        Assert.Equal("1 377,75 kr", Shown(home, "invoiceswidget"));
        Assert.EndsWith(" öre", Shown(home, "spotpricewidget"));
        Assert.EndsWith(" kWh", Shown(home, "forecastwidget"));
        Assert.EndsWith(" %", Shown(home, "similarhomeswidget"));
        Assert.EndsWith(" °", home.CurrentWeather);

        var shown = home.Widgets.Select(x => Shown(home, x.Id)).ToList();
        home.RefreshHomeScreenCommand.Execute(null);
        await AppSession.Until(() => !home.IsRefreshing);
        // A refresh must reload the same values in the same widget order.
        Assert.Equal(shown, home.Widgets.Select(x => Shown(home, x.Id)));
    });

    [Fact]
    public Task A_facility_without_a_position_gets_its_weather_by_its_postal_code() => AppSession.OnUiThread(async () =>
    {
        await AppSession.LoginAsync("Sommarstuga Kusten");

        Assert.EndsWith(" °", (await HomeAsync()).CurrentWeather);
    });

    [Fact]
    public Task A_customer_without_smart_services_gets_no_smart_widgets() => AppSession.OnUiThread(async () =>
    {
        await AppSession.LoginAsync("Lägenhet Storgatan", "erik.j", "Vinter2024");
        var home = await HomeAsync();

        Assert.True(home.SmartInsightsNotAvailable);
        Assert.False(home.IsSmartControlVisible);
        // A customer without smart services keeps only these four widgets, in this order.
        Assert.Equal(["spotpricewidget", "consumptionwidget", "invoiceswidget", "savedhourpricewidget"], home.Widgets.Select(x => x.Id));
    });

    [Fact]
    public Task A_hidden_widget_stays_hidden_and_a_moved_one_stays_moved_after_a_restart() => AppSession.OnUiThread(async () =>
    {
        var villa = await AppSession.LoginAsync();
        var settings = AppSession.Get<IHomePageService>();
        await settings.SetWidgetSettings([], villa.GroupId);
        var edit = AppSession.Get<EditHomePageViewModel>();
        edit.HasElConsumption = true;
        edit.OnAppearing();
        await AppSession.Until(() => edit.ActiveWidgetsCommon != null);

        // Toggling an active widget hides it, and the test waits for the command to end before
        // building the home screen.
        edit.ToggleWidgetCommand.Execute(edit.ActiveWidgetsCommon.Single(x => x.Id == "invoiceswidget"));
        await AppSession.Until(() => !edit.IsCommandExecuting);
        var home = await HomeAsync();
        // The first widget is dragged onto the third, so it should end at index 2.
        var (moved, target) = (home.Widgets[0], home.Widgets[2]);
        home.DragWidgetCommand.Execute(moved);
        home.DropWidgetCommand.Execute(target);
        await AppSession.Until(() => !home.IsCommandExecuting);

        var order = home.Widgets.Select(x => x.Id).ToList();
        Assert.DoesNotContain("invoiceswidget", order);
        Assert.Equal(moved.Id, order[2]);
        // A second HomeAsync loads from the stored settings, as after a restart, and must give the
        // same order.
        Assert.Equal(order, (await HomeAsync()).Widgets.Select(x => x.Id));
    });

    [Fact]
    public Task The_whats_new_cards_open_once_after_an_update() => AppSession.OnUiThread(async () =>
    {
        await AppSession.LoginAsync();
        var version = AppSession.Get<IAppSettingsService>();
        // A stored version that differs from AppInfo.VersionString makes the home screen open the
        // onboarding cards.
        await version.SetAppVersion("0.9");
        using var shell = new AppTestShell();
        await shell.Shell.GoToAsync("//HomeInternal/HomePage");

        AppSession.Get<HomePageViewModel>().OnInitialize();
        // Once the cards open, the stored version equals the running one, so they open only once.
        await AppSession.Until(() => shell.Shell.CurrentState.Location.OriginalString == "//NoTabBar/HomePageNoTabBar/OnboardingPage");
        Assert.Equal(AppInfo.VersionString, await version.GetAppVersion());
    });
}
