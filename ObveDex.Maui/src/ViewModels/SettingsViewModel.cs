/*
 * Backs the settings screen: a version label, visibility of the agreements entry, and commands
 * that navigate within the shell or open external pages. The agreements entry is shown only when
 * some subscription is in a local net area and the current subscription is not inactive. That area
 * flag is fetched on initialization, and the visibility is recomputed on appearing and whenever
 * the current subscription changes. Most commands share one IsCommandExecuting flag, so only one
 * of them runs at a time. Several commands also log an analytics event after they succeed.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using ObveDex.Core;
using ObveDex.Core.Exceptions;
using ObveDex.Core.Models;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Services;
using ObveDex.Core.Models.Enums;
using ObveDex.Maui.Helpers;

namespace ObveDex.Maui.ViewModels;

public class SettingsViewModel : BaseViewModel
{
    private bool hasLocalNetArea;
    private bool isAgreementsVisible;
    private string version;
    private bool _isCommandExecuting;

    public SettingsViewModel()
    {
        // Combines the app version, the build in parentheses, and the release flag text from the
        // dev assets into one label, computed once per instance.
        Version = $"{AppInfo.VersionString} ({AppInfo.BuildString}) {DevAssets.GetReleaseFlagString()}";
        // Subscribing here keeps the agreements visibility in step with subscription switches even
        // while the page is not reappearing.
        SubscriptionService.CurrentSubscriptionChanged += SubscriptionService_CurrentSubscriptionChanged;
    }

    /// <summary>
    /// Recomputes visibility from the cached HasLocalNetArea without refetching subscriptions. It
    /// returns a completed task because all of its work is synchronous.
    /// </summary>
    private Task SubscriptionService_CurrentSubscriptionChanged(object sender, SubscriptionItem e)
    {
        TriggerUpdateOfSubscriptionRelatedProperties();
        IsAgreementsVisible = HasLocalNetArea && !SubscriptionService.CurrentSubscription.IsInactiveSubscription;
        return Task.CompletedTask;
    }

    public override void OnAppearing()
    {
        try
        {
            base.OnAppearing();
            // Uses the HasLocalNetArea value from the last refresh. Before the first refresh
            // completes it is false, so the entry stays hidden.
            IsAgreementsVisible = HasLocalNetArea && !SubscriptionService.CurrentSubscription.IsInactiveSubscription;

        }
        catch (Exception ex)
        {
            ShowExceptionDialog(ex, true);
        }
    }

    /// <summary>
    /// Async void, like the other lifecycle hooks. RefreshSettingsPage catches its own errors, so
    /// this catch mainly covers the base call.
    /// </summary>
    public override async void OnInitialize()
    {
        try
        {
            base.OnInitialize();
            await RefreshSettingsPage();

        }
        catch (Exception ex)
        {
            ShowExceptionDialog(ex, true);
        }
    }

    private ICommand monitorCommand;

    /// <summary>
    /// Sets IsBusy for the whole navigation. If navigation throws, the analytics event is skipped
    /// and the error is only logged. The finally block clears both flags in every case.
    /// </summary>
    public ICommand MonitorCommand => monitorCommand ?? (monitorCommand = new Command(async () =>
    {
        if (IsCommandExecuting) return;
        IsCommandExecuting = true;
        
        try
        {
            IsBusy = true;

            await Shell.Current.GoToAsync("Monitor");
        
            // The analytics call has its own try, so a logging failure after a successful
            // navigation is logged without affecting the outer flow.
            try
            {
                FirebaseAnalyticsService.LogEvent("monitor",
                    "method",
                    "monitorsettings_click");
            }
            catch (Exception e)
            {
                Exception ex = e;
                Logger.LogException(ex, this.GetType().Name);
            }
        }
        catch (Exception e)
        {
            Exception ex = e;
            Logger.LogException(ex, this.GetType().Name);
        }
        finally
        {
            IsCommandExecuting = false;
            IsBusy = false;
        }
    }));

    /// <summary>
    /// IsBusy is set without checking it first, so overlapping refreshes are not blocked; each one
    /// clears the flag in its finally block.
    /// </summary>
    public async Task RefreshSettingsPage()
    {
        IsBusy = true;
        try
        {
            // When the request fails with ObjectNotFound, the empty catch below swallows it
            // silently: HasLocalNetArea and the visibility keep their previous values and no log
            // is written.
            HasLocalNetArea = await GetLocalAreaValue();
            IsAgreementsVisible = HasLocalNetArea && !SubscriptionService.CurrentSubscription.IsInactiveSubscription;
        }
        catch (RequestException requestException) when (requestException.ErrorCode.Equals(ErrorCodeType.ObjectNotFound))
        {
        }
        catch (Exception e)
        {
            // Other failures are printed and logged but show no dialog, so the page stays usable
            // with its previous values.
            Exception ex = e;
            ex.Print();
            Logger.LogException(ex, this.GetType().ToString());
        }
        finally
        {
            IsBusy = false;
        }
    }

    private ICommand notificationsCommand;

    public ICommand NotificationsCommand => notificationsCommand ?? (notificationsCommand = new Command(async () =>
    {
        if (IsCommandExecuting) return;
        IsCommandExecuting = true;
        try
        {
            await Shell.Current.GoToAsync("Notification");
        }
        finally
        {
            IsCommandExecuting = false;
        }
    }));
    
    private ICommand logOutCommand;

    public ICommand LogOutCommand => logOutCommand ?? (logOutCommand = new Command(async () =>
        {
            // The clear-login-form message is sent before logout runs, so listeners can reset the
            // login form first. This command does not use the shared IsCommandExecuting guard.
            WeakReferenceMessenger.Default.Send(new ClearLoginForm("Logout"));

            await App.Logout();
        }));
    
    private ICommand contactCustomerServiceCommand;

    /// <summary>
    /// Every browser and navigation command below follows one pattern: return if any guarded
    /// command is running, set the shared flag, act, and clear the flag in finally.
    /// </summary>
    public ICommand ContactCustomerServiceCommand => 
        contactCustomerServiceCommand ?? (contactCustomerServiceCommand = new Command(async () =>
        {
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;
            try
            {
                await Browser.OpenAsync(
                    "https://www.brightgrid.example/kundservice/kontakt/",
                    BrowserLaunchMode.SystemPreferred);            
            }
            finally
            {
                IsCommandExecuting = false;
            }
        }));

    private ICommand openMyPagesCommand;

    public ICommand OpenMyPagesCommand => 
        openMyPagesCommand ?? (openMyPagesCommand = new Command(async () =>
        {
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;

            try
            {
                await Browser.OpenAsync(
                    "https://minasidor.brightgrid.example/login/",
                    BrowserLaunchMode.SystemPreferred);
            }
            finally
            {
                IsCommandExecuting = false;
            }
        }));

    private ICommand openAgreementsCommand;

    public ICommand OpenAgreementsCommand => 
        openAgreementsCommand ?? (openAgreementsCommand = new Command(async () =>
        {
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;
            try
            {
                await Shell.Current.GoToAsync("AgreementsPageInternal");            
            }
            finally
            {
                IsCommandExecuting = false;
            }
        }));

    private ICommand openForumCommand;

    public ICommand OpenForumCommand =>
        openForumCommand ?? (openForumCommand = new Command(async () =>
        {
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;
            try
            {
                // The analytics event is logged only after the browser call returns without
                // throwing. If opening fails, no event is recorded, but the flag is still cleared.
                await Browser.OpenAsync(Forum,
                    BrowserLaunchMode.SystemPreferred);

                FirebaseAnalyticsService.LogEvent("link_open", "link_target", "customerforum");
            }
            finally
            {
                IsCommandExecuting = false;
            }
        }));

    private ICommand openFacebookCommand;

    public ICommand OpenFacebookCommand => 
        openFacebookCommand ?? (openFacebookCommand = new Command(async () =>
        {
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;
            try
            {
                await Browser.OpenAsync(FacebookLink,
                    BrowserLaunchMode.SystemPreferred);
                FirebaseAnalyticsService.LogEvent("link_open", "link_target", "facebook");           
            }
            finally
            {
                IsCommandExecuting = false;
            }
        }));

    private ICommand openInstagramCommand;

    public ICommand OpenInstagramCommand =>
        openInstagramCommand ?? (openInstagramCommand = new Command(async () =>
        {
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;
            try
            {
                await Browser.OpenAsync(InstagramLink,
                    BrowserLaunchMode.SystemPreferred);
                FirebaseAnalyticsService.LogEvent("link_open", "link_target", "instagram");           
            }
            finally
            {
                IsCommandExecuting = false;
            }
        }));

    private ICommand openTwitterCommand;

    public ICommand OpenTwitterCommand => 
        openTwitterCommand ?? (openTwitterCommand = new Command(async () =>
        {
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;
            try
            {
                await Browser.OpenAsync(TwitterLink,
                    BrowserLaunchMode.SystemPreferred);
                FirebaseAnalyticsService.LogEvent("link_open", "link_target", "twitter");      
            }
            finally
            {
                IsCommandExecuting = false;
            }
        }));

    private ICommand openLinkedInCommand;

    public ICommand OpenLinkedInCommand =>
        openLinkedInCommand ?? (openLinkedInCommand = new Command(async () =>
        {
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;
            try
            {
                await Browser.OpenAsync(LinkedInLink,
                    BrowserLaunchMode.SystemPreferred);
                FirebaseAnalyticsService.LogEvent("link_open", "link_target", "linkedIn");      
            }
            finally
            {
                IsCommandExecuting = false;
            }
        }));

    private ICommand openYoutubeCommand;
    public ICommand OpenYoutubeCommand =>
        openYoutubeCommand ?? (openYoutubeCommand = new Command(async () =>
        {
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;
            try
            {
                await Browser.OpenAsync(YoutubeLink,
                    BrowserLaunchMode.SystemPreferred);
                FirebaseAnalyticsService.LogEvent("link_open", "link_target", "youtube");          
            }
            finally
            {
                IsCommandExecuting = false;
            }
        }));

    private ICommand readTermsCommand;

    public ICommand ReadTermsCommand =>
        readTermsCommand ?? (readTermsCommand = new Command(async () =>
        {
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;
            try
            {
                await Browser.OpenAsync(
                    "https://www.brightgrid.example/kundservice/avtalsvillkor-och-blanketter/",
                    BrowserLaunchMode.SystemPreferred);
            }
            finally
            {
                IsCommandExecuting = false;
            }
        }));

    private ICommand readPrivacyPolicyCommand;
    public ICommand ReadPrivacyPolicyCommand =>
        readPrivacyPolicyCommand ?? (readPrivacyPolicyCommand = new Command(async () =>
        {
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;
            try
            {
                await Browser.OpenAsync(
                    "https://www.brightgrid.example/om-oss/personuppgifter/",
                    BrowserLaunchMode.SystemPreferred);
            }
            finally
            {
                IsCommandExecuting = false;
            }
        }));

    private ICommand accessibilityCommand;
    public ICommand AccessibilityCommand =>
        accessibilityCommand ?? (accessibilityCommand = new Command(async () =>
        {
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;
            try
            {
                await Browser.OpenAsync(
                    "https://www.brightgrid.example/om-oss/tillganglighetsredogorelse/tillganglighetsredogorelse-app/",
                    BrowserLaunchMode.SystemPreferred);
            }
            finally
            {
                IsCommandExecuting = false;
            }
        }));

    /// <summary>
    /// Returns true when at least one subscription is in a local net area, and false for a null or
    /// empty list. Exceptions from the fetch propagate to RefreshSettingsPage.
    /// </summary>
    private async Task<bool> GetLocalAreaValue()
    {
        var subscriptions = await SubscriptionService.GetSubscriptionsAsync();
        var hasLocalNetArea = subscriptions?.Any(x => x.IsLocalNetArea) == true;
        return hasLocalNetArea;
    }
    
    #region Properties
    
    /// <summary>
    /// These contact and link values are fixed constants that the bindings and link commands read.
    /// </summary>
    public string PhoneNumber => "012-345 67 89";

    public string Email => "kundservice@brightgrid.example";

    public string Forum => "https://kundforum.brightgrid.example/org/brightgrid/?utm_source=Brightgrid%20app&utm_medium=appen&utm_campaign=app%20kundforum&utm_term=appen&utm_content=Kundforumsida)";

    public string FacebookLink => "https://www.facebook.com/brightgrid";

    public string TwitterLink => "https://twitter.com/brightgrid";

    public string YoutubeLink => "https://www.youtube.com/channel/YOUR_CHANNEL_ID";

    public string InstagramLink => "https://www.instagram.com/brightgrid/";

    public string LinkedInLink => "https://www.linkedin.com/company/brightgrid/";

    /// <summary>
    /// Set by RefreshSettingsPage and read by every recomputation of IsAgreementsVisible.
    /// </summary>
    public bool HasLocalNetArea
    {
        get => hasLocalNetArea;
        set => SetProperty(ref hasLocalNetArea, value);
    }

    /// <summary>
    /// Always derived from HasLocalNetArea and the current subscription's inactive state; for
    /// example, true and active gives visible, while true and inactive gives hidden.
    /// </summary>
    public bool IsAgreementsVisible
    {
        get => isAgreementsVisible;
        set => SetProperty(ref isAgreementsVisible, value);
    }

    /// <summary>
    /// Assigned once in the constructor; the public setter still raises a change notification if it
    /// is changed later.
    /// </summary>
    public string Version
    {
        get => version;
        set => SetProperty(ref version, value);
    }

    /// <summary>
    /// Shared by the guarded commands above; only this class can set it, through SetProperty, which
    /// notifies bound views.
    /// </summary>
    public bool IsCommandExecuting
    {
        get => _isCommandExecuting;
        private set => SetProperty(ref _isCommandExecuting, value);
    }

    #endregion
}
