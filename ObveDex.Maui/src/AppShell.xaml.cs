/*
 * Registers named navigation routes for the app's pages and, whenever navigation completes,
 * returns the previously selected tab to its root page and logs the current page to analytics. The
 * constructor loads the XAML, registers routes, then subscribes OnNavigated, so every later
 * navigation passes through that handler. ResetTabsToRootAsync separately visits every tab in turn
 * and clears its stack. The analytics service is resolved lazily on first use and then cached.
 */
using ObveDex.Maui.Analytics;
using ObveDex.Maui.Helpers;
using ObveDex.Maui.Services;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class AppShell : Shell
{
    // Store the previously active ShellItem and ShellSection
    private ShellItem? previousShellItem;
    private ShellSection? previousShellSection;
    /// <summary>
    /// Backing cache for the FirebaseAnalyticsService property; it stays null until the first
    /// navigation logs a page.
    /// </summary>
    private IFirebaseAnalyticsService? firebaseAnalyticsService;
    /// <summary>
    /// Routes added here are registered with Routing at the end of RegisterRoutes, so other code
    /// can read this table and find the same route names.
    /// </summary>
    public Dictionary<string, Type> Routes { get; private set; } = new Dictionary<string, Type>();

    public AppShell()
    {
        InitializeComponent();
        RegisterRoutes();
        Navigated += OnNavigated;
    }


    /// <summary>
    /// Reset to root on all tabbars
    /// </summary>
    /// <returns>Task</returns>
    public async Task ResetTabsToRootAsync()
    {
        foreach (var item in Shell.Current.Items)
        {
            foreach (var section in item.Items)
            {
                // Selecting each item and section in turn makes Shell.Current.Navigation point at
                // that section's stack; when the loops finish, the last section visited stays
                // selected.
                Shell.Current.CurrentItem = item;
                item.CurrentItem = section;
                // Passing false pops without animation, so the visible tab switches are not played
                // out.
                await Shell.Current.Navigation.PopToRootAsync(false);

                // Only pages derived from ContentPageBase can be scrolled back to the top; other
                // pages are skipped.
                if (Shell.Current.CurrentPage is ContentPageBase contentPage)
                {
                    contentPage.ScrollToTop();
                }
            }
        }
    }

    private void OnNavigated(object? sender, ShellNavigatedEventArgs e)
    {
        // Handle reset on tab change, to be similar to how android works
        if (e.Source == ShellNavigationSource.ShellSectionChanged)
        {
            // Pop to root on the previous tab
            if (previousShellItem is not null && previousShellSection is not null)
            {
                // This is not awaited, so the pop on the old section runs while the handler goes
                // on to update tracking and log analytics.
                previousShellSection.Navigation.PopToRootAsync();
            }
            // Update the tracking variables
            previousShellItem = CurrentItem;
            // This is null when the shell has no current item.
            previousShellSection = CurrentItem?.CurrentItem;
        }

        // Any exception from resolving the service or logging is swallowed, so an analytics
        // failure never escapes the Navigated handler.
        try
        {
            if (Shell.Current?.CurrentPage is not null)
            {
                FirebaseAnalyticsService.LogEvent(Shell.Current.CurrentPage);
            }
        }
        catch (Exception)
        {
        }
        

    }



    private void RegisterRoutes()
    {
        Routing.RegisterRoute("Spotprices", typeof(SpotPricePage));
        Routing.RegisterRoute("Events", typeof(EventPage));
        Routing.RegisterRoute("ErrorReports", typeof(ErrorReportPage));
        Routing.RegisterRoute("Maps", typeof(MapPage));
        Routing.RegisterRoute("Monitor", typeof(MonitorPage));
        Routing.RegisterRoute("Notification", typeof(NotificationsPage));
        Routing.RegisterRoute("AgreementProposalsPage", typeof(AgreementProposalsPage));
        Routing.RegisterRoute("AgreementSubscribePage", typeof(AgreementSubscribePage));
        Routing.RegisterRoute("AgreementsPageInternal", typeof(AgreementsPage));
        Routing.RegisterRoute("MapPositionPickerPage", typeof(MapPositionPickerPage));
        Routing.RegisterRoute("AgreementMikroprodPage", typeof(AgreementMikroprodPage));
        Routing.RegisterRoute("AgreementMikroSubscribePage", typeof(AgreementMikroSubscribePage));
        Routing.RegisterRoute("MeasuredValuePage", typeof(MeasuredValuePage));
        Routing.RegisterRoute("SmartControlPage", typeof(SmartControlPage));
        Routing.RegisterRoute("AddDevicePage", typeof(AddDevicePage));
        Routing.RegisterRoute("AddDeviceModelPage", typeof(AddDeviceModelPage));
        Routing.RegisterRoute("ServicesPage", typeof(ServicesPage));
        Routing.RegisterRoute("GraphSettingsPage", typeof(GraphSettingsPage));
        Routing.RegisterRoute("DeviceConfirmationPage", typeof(DeviceConfirmationPage));
        Routing.RegisterRoute("SmartControlInfoPage", typeof(SmartControlInfoPage));
        Routing.RegisterRoute("ServerDisturbancesPage", typeof(ServerDisturbancesPage));
        Routing.RegisterRoute("HomeProfilePage", typeof(HomeProfilePage));
        Routing.RegisterRoute("EditHomePage", typeof(EditHomePage));
        Routing.RegisterRoute("OnboardingPage", typeof(OnboardingPage));
        Routing.RegisterRoute("EnergyAdvisorPage", typeof(EnergyAdvisorPage));
        Routing.RegisterRoute("MoreAboutHourPricePage", typeof(MoreAboutHourPricePage));

        Routes.Add("Subscriptions", typeof(SubscriptionsPage));

        foreach (var route in Routes)
        {
            Routing.RegisterRoute(route.Key, route.Value);
        }
    }


    protected IFirebaseAnalyticsService FirebaseAnalyticsService
    {
        get
        {
            // The ??= operator resolves the service on first access and reuses it afterwards; a
            // null result is resolved again on the next access.
            return firebaseAnalyticsService ??= DependencyResolver.Resolve<IFirebaseAnalyticsService>();
        }
    }

}
