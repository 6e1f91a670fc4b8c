/*
 * Test-side stand-ins for the pages' navigation and facilities: a Shell with the app's tab bars and
 * pushed routes (blank pages), shown in the test window while a test navigates, and a subscription
 * service that holds a given list of facilities.
 */
using System.Reflection;
using Microsoft.Maui.Controls;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;

namespace ObveDex.Tests;

/// <summary>
/// Puts a test Shell with blank pages into the app's window for the duration of a test, and
/// restores the previous page and routes on Dispose.
/// </summary>
public sealed class AppTestShell : IDisposable
{
    /// <summary>
    /// These routes are re-registered to blank ContentPages while the shell is up.
    /// </summary>
    private static readonly string[] PushedRoutes = ["Subscriptions", "Spotprices", "SmartControlPage", "ServicesPage", "OnboardingPage", "AgreementsPageInternal"];
    private readonly Window window = AppPlatformSetup.MainPage.Window;
    private readonly Page previous;
    private readonly Microsoft.Maui.IViewHandler previousHandler;
    /// <summary>
    /// Reads Routing's non-public route table, so the app's own route factories can be saved and
    /// written back unchanged.
    /// </summary>
    private readonly System.Collections.IDictionary routes = (System.Collections.IDictionary)typeof(Microsoft.Maui.Controls.Routing).GetField("s_routes", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null);
    private readonly Dictionary<string, object> replaced = [];
    public Shell Shell { get; } = new();

    public AppTestShell()
    {
        AppPlatformSetup.Init();
        // The tab bars and tab routes mirror the app shell's, so navigation by route reaches a
        // matching location.
        Add("Login", "LoginPage");
        Add("HomeInternal", "HomePage", "ConsumptionPage", "OperatingInformationPage", "InvoicesPage", "SettingsPage");
        Add("HomeExternal", "HomePageExternal", "ConsumptionPageExternal", "AgreementsPage", "InvoicesPageExternal", "SettingsPageExternal");
        Add("NoTabBar", "HomePageNoTabBar");
        // The pushed routes lead to blank pages while a test navigates; the app shell's routes come back after.
        foreach (var route in PushedRoutes)
        {
            if (routes.Contains(route))
            {
                // The app's factory is kept before unregistering, because RegisterRoute only takes
                // a page type and could not restore it.
                replaced[route] = routes[route];
                Microsoft.Maui.Controls.Routing.UnRegisterRoute(route);
            }

            Microsoft.Maui.Controls.Routing.RegisterRoute(route, typeof(ContentPage));
        }

        // The window is attached through Application's non-public AddWindow when the application
        // does not list it.
        if (!Application.Current.Windows.Contains(window))
            typeof(Application).GetMethod("AddWindow", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(Application.Current, [window]);
        if (!window.IsActivated)
            ((Microsoft.Maui.IWindow)window).Activated();
        previous = window.Page;
        // The handler is saved because swapping the window's page can clear the previous page's
        // handler.
        previousHandler = previous.Handler;
        window.Page = Shell;
    }

    /// <summary>Where the shell is once the navigation a command started has settled.</summary>
    public async Task<string> LocationAfter(Action start)
    {
        // Polls every 20 ms for up to 100 tries (about 2 s) until the location changes, then
        // allows 50 ms more; if it never changes, the old location comes back.
        var before = Shell.CurrentState.Location.OriginalString;
        start();
        for (var i = 0; i < 100 && Shell.CurrentState.Location.OriginalString == before; i++)
            await Task.Delay(20);
        await Task.Delay(50);
        return Shell.CurrentState.Location.OriginalString;
    }

    private void Add(string bar, params string[] tabs)
    {
        var tabBar = new TabBar { Route = bar };
        foreach (var tab in tabs)
            tabBar.Items.Add(new ShellContent { Route = tab, ContentTemplate = new DataTemplate(typeof(ContentPage)) });
        Shell.Items.Add(tabBar);
    }

    public void Dispose()
    {
        window.Page = previous;
        // The saved handler is put back only when the restored page has none.
        previous.Handler ??= previousHandler;
        foreach (var route in PushedRoutes)
            Microsoft.Maui.Controls.Routing.UnRegisterRoute(route);
        // Saved factories go straight into the route table, undoing the blank registrations.
        foreach (var (route, factory) in replaced)
            routes[route] = factory;
    }
}

/// <summary>The facilities of a customer, the first one current.</summary>
public class FakeSubscriptions(params SubscriptionItem[] facilities) : ISubscriptionService
{
    public event ISubscriptionService.SubscriptionChangedEventHandler CurrentSubscriptionChanged;
    public event EventHandler<DateTime> SelectedDateChanged;
    public Task<List<SubscriptionItem>> GetSubscriptionsAsync() => Task.FromResult(facilities.ToList());
    public List<SubscriptionItem> SubscriptionsFromLastSync { get; set; } = facilities.ToList();
    public Task<List<SubscriptionItem>> LoadAllSubscriptionsAsync() => GetSubscriptionsAsync();
    public Task SyncSubscriptionAsync() => Task.CompletedTask;
    public void SetCurrentSubscription(SubscriptionItem subscriptionItem) => CurrentSubscription = subscriptionItem;
    public void UpdateSelectedDate(DateTime selectedDate) => SelectedDateChanged?.Invoke(this, selectedDate);
    /// <summary>
    /// With no facilities given, the current one is the core's EmptySubscription.
    /// </summary>
    public SubscriptionItem CurrentSubscription { get; private set; } = facilities.FirstOrDefault() ?? ObveDex.Core.Services.SubscriptionService.EmptySubscription;
    public SubscriptionItem EmptySubscription => ObveDex.Core.Services.SubscriptionService.EmptySubscription;
}
