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
    private IFirebaseAnalyticsService? firebaseAnalyticsService;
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
                Shell.Current.CurrentItem = item;
                item.CurrentItem = section;
                await Shell.Current.Navigation.PopToRootAsync(false);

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
                previousShellSection.Navigation.PopToRootAsync();
            }
            // Update the tracking variables
            previousShellItem = CurrentItem;
            previousShellSection = CurrentItem?.CurrentItem;
        }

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
        Microsoft.Maui.Controls.Routing.RegisterRoute("Spotprices", typeof(SpotPricePage));
        Microsoft.Maui.Controls.Routing.RegisterRoute("Events", typeof(EventPage));
        Microsoft.Maui.Controls.Routing.RegisterRoute("ErrorReports", typeof(ErrorReportPage));
        Microsoft.Maui.Controls.Routing.RegisterRoute("Maps", typeof(MapPage));
        Microsoft.Maui.Controls.Routing.RegisterRoute("Monitor", typeof(MonitorPage));
        Microsoft.Maui.Controls.Routing.RegisterRoute("Notification", typeof(NotificationsPage));
        Microsoft.Maui.Controls.Routing.RegisterRoute("AgreementProposalsPage", typeof(AgreementProposalsPage));
        Microsoft.Maui.Controls.Routing.RegisterRoute("AgreementSubscribePage", typeof(AgreementSubscribePage));
        Microsoft.Maui.Controls.Routing.RegisterRoute("AgreementsPageInternal", typeof(AgreementsPage));
        Microsoft.Maui.Controls.Routing.RegisterRoute("MapPositionPickerPage", typeof(MapPositionPickerPage));
        Microsoft.Maui.Controls.Routing.RegisterRoute("AgreementMikroprodPage", typeof(AgreementMikroprodPage));
        Microsoft.Maui.Controls.Routing.RegisterRoute("AgreementMikroSubscribePage", typeof(AgreementMikroSubscribePage));
        Microsoft.Maui.Controls.Routing.RegisterRoute("MeasuredValuePage", typeof(MeasuredValuePage));
        Microsoft.Maui.Controls.Routing.RegisterRoute("SmartControlPage", typeof(SmartControlPage));
        Microsoft.Maui.Controls.Routing.RegisterRoute("AddDevicePage", typeof(AddDevicePage));
        Microsoft.Maui.Controls.Routing.RegisterRoute("AddDeviceModelPage", typeof(AddDeviceModelPage));
        Microsoft.Maui.Controls.Routing.RegisterRoute("ServicesPage", typeof(ServicesPage));
        Microsoft.Maui.Controls.Routing.RegisterRoute("GraphSettingsPage", typeof(GraphSettingsPage));
        Microsoft.Maui.Controls.Routing.RegisterRoute("DeviceConfirmationPage", typeof(DeviceConfirmationPage));
        Microsoft.Maui.Controls.Routing.RegisterRoute("SmartControlInfoPage", typeof(SmartControlInfoPage));
        Microsoft.Maui.Controls.Routing.RegisterRoute("ServerDisturbancesPage", typeof(ServerDisturbancesPage));
        Microsoft.Maui.Controls.Routing.RegisterRoute("HomeProfilePage", typeof(HomeProfilePage));
        Microsoft.Maui.Controls.Routing.RegisterRoute("EditHomePage", typeof(EditHomePage));
        Microsoft.Maui.Controls.Routing.RegisterRoute("OnboardingPage", typeof(OnboardingPage));
        Microsoft.Maui.Controls.Routing.RegisterRoute("EnergyAdvisorPage", typeof(EnergyAdvisorPage));
        Microsoft.Maui.Controls.Routing.RegisterRoute("MoreAboutHourPricePage", typeof(MoreAboutHourPricePage));

        Routes.Add("Subscriptions", typeof(SubscriptionsPage));

        foreach (var route in Routes)
        {
            Microsoft.Maui.Controls.Routing.RegisterRoute(route.Key, route.Value);
        }
    }


    protected IFirebaseAnalyticsService FirebaseAnalyticsService
    {
        get
        {
            return firebaseAnalyticsService ??= DependencyResolver.Resolve<IFirebaseAnalyticsService>();
        }
    }

}
