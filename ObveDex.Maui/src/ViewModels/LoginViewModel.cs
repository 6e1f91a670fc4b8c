/*
 * Runs the login screen. It sizes layout values from the display, tries a silent login the first
 * time the page is initialised, and offers username/password login and two BankID paths: one opens
 * the BankID app on this device with an autostart token and polls the order, the other shows a QR
 * code that a dispatcher timer redraws. Each successful path registers for monitor and
 * operating-info messages, loads the subscriptions and then routes. With no real subscription it
 * logs out with an error, with several it opens the subscription picker, and with one it makes
 * that one current and opens a home page. The Show...View methods each set the whole group of
 * panel flags. LoopCanBeAborted and BankIdCancelled are shared by the polling loop, the QR timer
 * and the cancel command as stop signals. InitializeLoginFlow stores the order in AuthObject,
 * which every later status, QR and completion call reads, so it has to run before them.
 */
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using MvvmHelpers;
using System.Windows.Input;
using ObveDex.Core;
using ObveDex.Core.Exceptions;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos;
using ObveDex.Core.Models.Enums;
using ObveDex.Core.Services;
using ObveDex.Maui.Controls.CustomPopups;
using ObveDex.Maui.Helpers;
using ObveDex.Maui.Resources;
// ReSharper disable MemberCanBePrivate.Global

namespace ObveDex.Maui.ViewModels;

public partial class LoginViewModel : BaseViewModel
{
    /// <summary>
    /// Backing fields for the commands; each is created on the first read of its property through
    /// ??= and the same instance is returned afterwards.
    /// </summary>
    private ICommand forgotPasswordCommand;
    private ICommand loginCommand;
    private ICommand loginBankIdCommand;
    private ICommand openServerDisturbancesCommand;
    private ICommand displayQrCode;
    private ICommand cancelBankIdCommand;
    /// <summary>
    /// Panel flags bound by the page; each Show...View method sets all of them together, leaving at
    /// most one of the BankID-busy, continue-login, not-found and QR states on.
    /// </summary>
    private bool isBankIdBusy;
    private bool isContinueLoginBusy;
    private bool isBankIdAppNotFoundVisible;
    private bool isQrCodeVisible;
    private bool isVersionVisible;
    private ImageSource qrCodeImage;
    private ValidatableObject<string> username;
    private ValidatableObject<string> password;
    private bool rememberMe;
    private string version;
    private string serverDisturbancesText;
    /// <summary>
    /// Becomes true once a BankID login has reached user selection or ended in cancel or error;
    /// both the app-polling loop and the QR timer read it to know when to stop.
    /// </summary>
    private bool loopCanBeAborted;
    private bool doesServerDisturbancesExist;
    private double titleFontSize;
    private double textFontSize;
    private double ellipseWidth;
    private double ellipseHeight;
    private double logoTranslationY;
    private Thickness bankIDLoginButtonPadding;
    private Thickness logoMargin;
    /// <summary>
    /// Current BankID order from AutostartAuthBankIdAsync; its order reference, autostart token and
    /// response date feed the status, QR and completion calls, and the polling loop compares it by
    /// reference to notice that a newer order replaced it.
    /// </summary>
    private AuthenticateBankIdDto? AuthObject;

    /// <summary>
    /// Injected services, stored once by the constructor and used for every request this view model
    /// makes.
    /// </summary>
    private readonly ILoginBankIdService _loginBankIdService;
    private readonly IRefreshDstService _refreshDstService;
    private readonly IServerDisturbanceService _serverDisturbanceService;
    private readonly ILoginService _loginService;

    /// <inheritdoc />
    /// <param name="loginService"></param>
    /// <param name="loginBankIdService"></param>
    /// <param name="refreshDstService"></param>
    /// <param name="serverDisturbanceService"></param>
    public LoginViewModel(ILoginService loginService, ILoginBankIdService loginBankIdService, 
        IRefreshDstService refreshDstService, IServerDisturbanceService serverDisturbanceService)
    {
        // Label for the start page, built from the platform app version, the build number and the
        // release flag string from DevAssets.
        Version = $"v{AppInfo.VersionString} ({AppInfo.BuildString}) {DevAssets.GetReleaseFlagString()}";

        // Each field gets a single not-null-or-empty rule, so Validate in LoginCommand fails on a
        // missing value and stops the login before any request is sent.
        Username = new ValidatableObject<string>(
        [
            new IsNotNullOrEmptyRule<string>(Strings.Missing_Username)
        ]);

        Password = new ValidatableObject<string>(
        [
            new IsNotNullOrEmptyRule<string>(Strings.Missing_Password)
        ]);

        this._loginService = loginService;
        this._loginBankIdService = loginBankIdService;
        this._refreshDstService = refreshDstService;
        this._serverDisturbanceService = serverDisturbanceService;
    }

    public override void Disappearing()
    {
        // Resets the page to the start panel and drops the message registrations when the page
        // goes away; any exception is logged, not rethrown.
        try
        {
            base.Disappearing();
                
            // Without this reset, a busy, QR or not-found panel from an unfinished BankID attempt
            // would still be showing when the page returns.
            ShowLoginStartPage();

            UnsubscribeToNotifications();
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, GetType().ToString());
        }
    }

    public override async void OnAppearing()
    {
        // The override is async void, so this try/catch is the only place an exception from the
        // disturbance refresh can be caught; it is logged.
        try
        {
            base.OnAppearing();           
            // Runs on every appearance, not only at start-up, so the disturbance banner is re-read
            // after returning from other pages.
            await UpdateServerDisturbancesUI();
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, GetType().ToString());
        }
    }

    public override async void OnInitialize()
    {
        base.OnInitialize();
        
        // Sizes are turned into device-independent units by dividing pixels by density; for
        // example 1080 x 2400 pixels at density 3 gives 360 x 800.
        var displayInfo = DeviceDisplay.MainDisplayInfo;
        var height = displayInfo.Height / displayInfo.Density;
        var width = displayInfo.Width / displayInfo.Density;

        // Both ellipse sides come from the width only; a 360 wide screen gets a 460 by 480
        // ellipse.
        EllipseWidth = width + 100;
        EllipseHeight = width + 120;

        // The check is strictly greater than 800, so a 360 x 800 screen takes the second branch:
        // the logo moves lower (308) with a -50 top margin and the BankID button gets narrower
        // side padding.
        if (displayInfo.Height / displayInfo.Density > 800)
        {
            LogoTranslationY = 258;
            LogoMargin = new Thickness(0d, 0d, 0d, 0d);
            BankIDLoginButtonPadding = new Thickness(65d, 0, 85d, 0);
        }
        else
        {
            LogoTranslationY = 308;
            LogoMargin = new Thickness(0d, -50, 0d, 0d);
            BankIDLoginButtonPadding = new Thickness(25d, 0, 45d, 0);
        }

        // Also strict: a 360 wide screen gets fonts 22 and 12, while a 393 wide screen gets 24 and
        // 14.
        if (displayInfo.Width / displayInfo.Density > 370)
        {
            TitleFontSize = 24;
            TextFontSize = 14;
        }
        else
        {
            TitleFontSize = 22;
            TextFontSize = 12;
        }

        IsVersionVisible = true;

        // The layout values above are always set, but the silent login is skipped if another
        // operation already holds IsBusy.
        if (IsBusy) return;
        IsBusy = true;

        try
        {
            var isLoggedIn = false;

            // If TryRenewAsync succeeds, the user counts as logged in; only when it fails is
            // LoginLastUserAsync tried.
            var isDstValid = await ExecuteRequestWithTryCatch(() => _refreshDstService.TryRenewAsync());
            if (isDstValid)
            {
                isLoggedIn = true;
            }
            else
            {
                isLoggedIn = await ExecuteRequestWithTryCatch(() => _loginService.LoginLastUserAsync(), false, false);

                // Analytics errors are logged and swallowed so they cannot interrupt a login that
                // already worked.
                try
                {
                    if (isLoggedIn) FirebaseAnalyticsService.LogEvent("login", "method", "username_silent");
                    else FirebaseAnalyticsService.LogEvent("login", "method", "username_silent_failed");
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex, GetType()?.Name);
                }
            }

            // When neither attempt succeeds nothing navigates, and the start page stays up for a
            // manual login.
            if (isLoggedIn)
            {
                // Registered before any navigation so a notification that arrives from now on can
                // route to the monitor or operating-info views.
                SubscribeToNotifications();

                var subscriptions = await SubscriptionService.GetSubscriptionsAsync();
                // A list whose single item is SubscriptionService.EmptySubscription counts the
                // same as an empty list: the session is logged out and the no-subscriptions error
                // shown.
                if (subscriptions.Count == 0 ||
                    (subscriptions.Count == 1 && subscriptions.First() == SubscriptionService.EmptySubscription))
                {
                    await App.Logout();

                    ShowNoSubscriptionsError();
                }
                else if (subscriptions.Count > 1)
                {
                    // A relative route, so the picker is pushed onto the current page instead of
                    // replacing the Shell root like the absolute routes below.
                    await Shell.Current.GoToAsync(@"Subscriptions");                       
                }
                else // One subscription
                {
                    SetFirstSubAsCurrent(subscriptions);

                    // With one subscription, IsLocalNetArea picks the internal or the external
                    // home; each branch visits two absolute routes in turn.
                    if (subscriptions.Any(x => x.IsLocalNetArea))
                    {
                        await Shell.Current.GoToAsync(@"//HomeInternal");
                        await Shell.Current.GoToAsync(@"//HomePage");
                    }
                    else
                    {
                        await Shell.Current.GoToAsync(@"//HomeExternal");
                        await Shell.Current.GoToAsync(@"//HomePageExternal");
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure here is only logged and printed, so the user stays on the start page;
            // finally releases IsBusy in every case.
            Logger.LogException(ex, GetType()?.Name);
            ex.Print();
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Asks for disturbances for the running app version and, when any exist, fetches the banner
    /// text; when none exist the flag turns false and the text keeps its last value.
    /// </summary>
    private async Task UpdateServerDisturbancesUI()
    {
        try
        {
            var serverDisturbances = await ExecuteRequestWithTryCatch(() => _serverDisturbanceService.GetDataAsync(AppInfo.VersionString), false, false);
            // Comparing ?.Any() with true makes a null result count as no disturbances.
            DoesServerDisturbancesExist = serverDisturbances?.Any() == true;
            if (DoesServerDisturbancesExist) ServerDisturbancesText = await ExecuteRequestWithTryCatch(() => _serverDisturbanceService.FirstTitleAndNumberOfItemsAsync(AppInfo.VersionString), false, false);
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, GetType().ToString());
        }
    }

    #region Notifications

    /// <summary>
    /// Registers for both notification message types with the weak messenger, which holds this view
    /// model only weakly; the catch logs a failure, for example a second registration of a type
    /// that is already registered.
    /// </summary>
    public void SubscribeToNotifications()
    {
        try
        {
            WeakReferenceMessenger.Default.Register<MonitorNotificationMessage>(this, HandleNotificationEvent);
            WeakReferenceMessenger.Default.Register<OperatingInfoNotificationMessage>(this, HandleNotificationEvent);
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, GetType().ToString());
        }
    }

    /// <summary>
    /// Called from Disappearing whether or not a login happened; a failure is logged and does not
    /// stop the page from closing.
    /// </summary>
    public void UnsubscribeToNotifications()
    {
        try
        {
            WeakReferenceMessenger.Default.Unregister<MonitorNotificationMessage>(this);
            WeakReferenceMessenger.Default.Unregister<OperatingInfoNotificationMessage>(this);
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, GetType().ToString());
        }
    }

    /// <summary>
    /// Messenger handlers must be void, so they are async void; both Goto methods catch their own
    /// exceptions, so nothing escapes from here.
    /// </summary>
    private async void HandleNotificationEvent(object recipient, MonitorNotificationMessage message)
    {
        await GotoMonitor(message.Value);
    }

    private async void HandleNotificationEvent(object recipient, OperatingInfoNotificationMessage message)
    {
        await GotoOperatingInfo(message.Value);
    }

    /// <summary>
    /// Finds the subscription owning a service whose SubscriptionNr equals the message id, makes it
    /// current, syncs triggered monitor items and opens the internal home page; if no service
    /// matches, nothing happens.
    /// </summary>
    private async Task GotoMonitor(string id)
    {
        try
        {
            var subscriptions = await SubscriptionService.GetSubscriptionsAsync();
            // The comparison is the ordinal, case-sensitive string Equals; a null subscription
            // list gives a null subscription and no action.
            var subscription = subscriptions?.FirstOrDefault(x => x.Services.Any(a => a.SubscriptionNr.Equals(id)));

            if (subscription is not null)
            {
                SubscriptionService.SetCurrentSubscription(subscription);
                TriggerUpdateOfSubscriptionRelatedProperties();

                // The monitor service is resolved from the container only when a notification
                // actually needs it, not injected through the constructor.
                var monitorService = DependencyResolver.Resolve<IMonitorService>();
                await monitorService.SyncMonitorTriggedItemsAsync();

                await Shell.Current.GoToAsync(@"//HomeInternal");
                await Shell.Current.GoToAsync(@"//HomePage");
            }
        }
        catch (Exception ex)
        {
            ex.Print();
            Logger.LogException(ex, GetType()?.ToString());
        }
    }
    /// <summary>
    /// Makes the first subscription current, syncs operating info and opens the internal home page;
    /// an empty or null list does nothing.
    /// </summary>
    private async Task GotoOperatingInfo(string id)
    {
        try
        {
            var subscriptions = await SubscriptionService.GetSubscriptionsAsync();
            var subscription = subscriptions?.FirstOrDefault();

            if (subscription != null)
            {
                SubscriptionService.SetCurrentSubscription(subscription);
                TriggerUpdateOfSubscriptionRelatedProperties();

                var operatingInfoService = DependencyResolver.Resolve<IOperatingInfoService>();
                await operatingInfoService.SyncOperatingInfoAsync();

                await Shell.Current.GoToAsync(@"//HomeInternal");
                await Shell.Current.GoToAsync(@"//HomePage");
            }
        }
        catch (Exception ex)
        {
            ex.Print();
            Logger.LogException(ex, GetType()?.ToString());
        }
    }

    #endregion

    /// <summary>
    /// Banner text; the ordinal comparison skips the change notice when the same text is set again.
    /// </summary>
    public string ServerDisturbancesText
    {
        get => serverDisturbancesText;
        set
        {
            if (string.Equals(serverDisturbancesText, value, StringComparison.Ordinal))
                return;
            serverDisturbancesText = value;
            OnPropertyChanged(nameof(ServerDisturbancesText));
        }
    }

    public bool DoesServerDisturbancesExist
    {
        get => doesServerDisturbancesExist;
        set
        {
            if (doesServerDisturbancesExist == value)
                return;
            doesServerDisturbancesExist = value;
            OnPropertyChanged(nameof(DoesServerDisturbancesExist));
        }
    }

    /// <summary>
    /// Guard shared by the forgot-password and disturbance commands so a second tap is ignored
    /// while one is running; it is separate from IsBusy, which the login paths use.
    /// </summary>
    private bool isCommandExecuting = false;
    public bool IsCommandExecuting
    {
        get => isCommandExecuting;
        private set
        {
            if (isCommandExecuting == value)
                return;
            isCommandExecuting = value;
            OnPropertyChanged(nameof(IsCommandExecuting));
        }
    }

    /// <summary>
    /// Opens the password-reset page in the system-preferred browser with themed toolbar colours;
    /// the guard is released in finally even if opening fails.
    /// </summary>
    public ICommand ForgotPasswordCommand =>
        forgotPasswordCommand ??= new Command(async () =>
        {
            if (IsCommandExecuting)
                return;
            IsCommandExecuting = true;
            try
            {
                Uri url = new Uri("https://minasidor.example/login?forgotPassword=1&appversion=1");

                await Browser.OpenAsync(url, new BrowserLaunchOptions
                {
                    TitleMode = BrowserTitleMode.Default,
                    LaunchMode = BrowserLaunchMode.SystemPreferred,
                    PreferredControlColor = Colors.White,
                    PreferredToolbarColor = Color.FromArgb("#3C1053"),
                });
            }
            finally
            {
                IsCommandExecuting = false;
            }
        });

    /// <summary>
    /// Username/password login: validates both fields, signs in, then routes by subscription count
    /// in the same way as the silent and BankID paths.
    /// </summary>
    public ICommand LoginCommand =>
        loginCommand ??= new Command(async () =>
        {
            // IsBusy is also held by the silent login and the BankID busy panels, so a tap during
            // either one is ignored.
            if (IsBusy)
                return;
            
            // Validation stops at the first failing field, so Password.Validate is not called
            // while the username is empty.
            if (!Username.Validate())
            {
                return;
            }
            
            if (!Password.Validate())
            {
                return;
            }

            try
            {
                IsBusy = true;
                
                // An exception from this call or any later step is handled below by sending a
                // failure event and showing an exception dialog.
                var isLoggedIn = await ExecuteRequestWithTryCatch(() => _loginService.LoginAsync(Username.Value, Password.Value));

                try
                {
                    // Sent as a username login event whatever isLoggedIn turns out to be.
                    FirebaseAnalyticsService.LogEvent("login", "method", "username");
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex, GetType()?.Name);
                }

                if (isLoggedIn)
                {
                    SubscribeToNotifications();

                    var subscriptions = await SubscriptionService.GetSubscriptionsAsync();
                    if (subscriptions.Count == 0 ||
                        (subscriptions.Count == 1 && subscriptions.First() == SubscriptionService.EmptySubscription))
                    {
                        await App.Logout();

                        ShowNoSubscriptionsError();
                    }
                    else if (subscriptions.Count > 1)
                    {
                        await Shell.Current.GoToAsync(@"Subscriptions");
                    }
                    else // One subscription
                    {
                        SetFirstSubAsCurrent(subscriptions);

                        if (subscriptions.Any(x => x.IsLocalNetArea))
                        {
                            await Shell.Current.GoToAsync(@"//HomeInternal");
                            await Shell.Current.GoToAsync(@"//HomePage");
                        }
                        else
                        {
                            await Shell.Current.GoToAsync(@"//HomeExternal");
                            await Shell.Current.GoToAsync(@"//HomePageExternal");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FirebaseAnalyticsService.LogEvent("login", "method", "username_failed");
                
                ShowExceptionDialog(ex, true);
            }
            finally
            {
                IsBusy = false;
            }
        });

    /// <summary>
    /// Makes the first subscription current and refreshes subscription-bound properties; an empty
    /// list leaves the current subscription as it was.
    /// </summary>
    private void SetFirstSubAsCurrent(List<SubscriptionItem> subs)
    {
        var sub = subs.FirstOrDefault();

        if (sub is not null)
        {
            SubscriptionService.SetCurrentSubscription(sub);
            TriggerUpdateOfSubscriptionRelatedProperties();
        }
    }


    /// <summary>
    /// Shows the no-network error instead of starting an order when the device is offline.
    /// </summary>
    public ICommand LoginBankIdCommand => loginBankIdCommand ??= new Command(() =>
    {
        if (!NetStatusHelper.IsConnected)
        {
            ShowNoNetworkError();
        }
        else
        {
            // Posted to the main thread because it changes bound properties and opens another app;
            // the command returns without waiting for the flow, and the busy panel is shown before
            // the order request starts.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                ShowBusyWaitingForBankIdView();
                await InitializeLoginFlow();
            });
        }
    });

    /// <summary>
    /// Opens the disturbance list, guarded by IsCommandExecuting like the forgot-password command.
    /// </summary>
    public ICommand OpenServerDisturbancesCommand =>
        openServerDisturbancesCommand ??= new Command(async () =>
        {
            if (IsCommandExecuting)
                return;
            IsCommandExecuting = true;
            try
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Shell.Current.GoToAsync(@"ServerDisturbancesPage");
                });
            }
            finally
            {
                IsCommandExecuting = false;
            }
        });
    
    /// <summary>
    /// Starts a BankID order and keeps it in AuthObject. In the QR view (BankID on another device)
    /// it draws the first QR code and waits for the order to complete while the QR loop redraws the code. Otherwise it opens
    /// the BankID app on this phone with the autostart token and polls the order through
    /// InitializeLoginFlowStep2 until the login is done, the order is cancelled or the polls run out.
    /// </summary>
    private async Task InitializeLoginFlow()
    {
        // Both stop signals are reset first, so flags left from an earlier attempt cannot end this
        // attempt's loop or suppress its result.
        LoopCanBeAborted = false;
        BankIdCancelled = false;
        try
        {
            // Replacing AuthObject here is what makes the polling loop of an older attempt stop at
            // its next tick.
            AuthObject = await ExecuteRequestWithTryCatch(() => _loginBankIdService.AutostartAuthBankIdAsync(), false, false);
            // A null order means the request failed or returned nothing, and the view goes back to
            // the start panel.
            if (AuthObject == null)
            {
                ShowLoginStartPage();
                return;
            }

            // Errors in the response, and an order missing its reference or token, are passed to
            // HandleBankIdLoginError; any exception it throws reaches the outer catch, which marks
            // the loop abortable, resets the view and shows a dialog.
            if (!string.IsNullOrEmpty(AuthObject.ErrCode) || !string.IsNullOrEmpty(AuthObject.ErrCodeDescription))
            {
                BankIdHelper.HandleBankIdLoginError(AuthObject.ErrCode, AuthObject.ErrCodeDescription);
            }

            if (string.IsNullOrEmpty(AuthObject.BankIdOrderRef) || string.IsNullOrEmpty(AuthObject.BankIdAutoStartToken))
            {
                BankIdHelper.HandleBankIdLoginError("Tekniskt fel vid BankID inloggning",
                    "BankIdOrderRef och/eller AutostartToken är tomt.");
            }

            // DisplayQrCode sets the QR panel before starting this flow, so this branch draws the
            // first code and then waits on the completion call instead of opening the app.
            if (IsQrCodeVisible)
            {
                await InitializeLoginWithQrCodeFlow();
                await InitializeLoginWithQrCodeFlowStep2();
                return;
            }

            // When the app cannot be opened, the not-found panel is shown and no polling starts.
            var bankIdWasOpened = await BankIdHelper.TryOpenBankIdAsync(BankIdHelper.GetBankIdUrl(AuthObject.BankIdAutoStartToken));
            if (!bankIdWasOpened)
            {
                ShowBankIdNotFoundView();
                return;
            }

            // The count starts at 1, so with N = CheckLoopMaximumRetrys the status is checked on
            // ticks 1 to N-1 and the order is cancelled on tick N; for N = 5 that is four checks
            // and a cancel on the fifth tick.
            var retryCount = 1;
            // Cancelling cts makes the next WaitForNextTickAsync throw OperationCanceledException,
            // which is the only way the catch below ends the loop besides a replaced order.
            var periodicTimer = new PeriodicTimer(BankIdHelper.GetCheckLoopTimeSpan());
            var cts = new CancellationTokenSource();
            // Kept so each tick can compare AuthObject by reference with the order this loop
            // started.
            var order = AuthObject;

            try
            {
                // A new order (the login started again after a cancel) ends this loop.
                while (await periodicTimer.WaitForNextTickAsync(cts.Token) && AuthObject == order)
                {
                    if (retryCount < BankIdHelper.CheckLoopMaximumRetrys)
                    {
                        await InitializeLoginFlowStep2();
                    }

                    retryCount++;

                    // Set by Step2 at status 1 or by cancel and error handling; cancelling here
                    // takes effect at the next wait, after the rest of this tick has run.
                    if (LoopCanBeAborted)
                    {
                        cts.Cancel();
                    }

                    // Time-out: the order is cancelled through the service and the start panel
                    // shown; an OperationCanceledException from that call is ignored, other
                    // exceptions go to the outer catch.
                    if (retryCount > BankIdHelper.CheckLoopMaximumRetrys)
                    {
                        try
                        {
                            await _loginBankIdService.CancelBankIdRequest();
                        }
                        catch (OperationCanceledException)
                        {
                        }

                        ShowLoginStartPage();
                        cts.Cancel();
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // The loop has ended: logged in, cancelled by the user or timed out.
            }
        }
        catch (Exception ex)
        {
            // Marking the loop abortable also stops a running QR timer on its next tick.
            LoopCanBeAborted = true;
            ShowLoginStartPage();
            ShowExceptionDialog(ex, true);
        }
    }

    /// <summary>
    /// Checks the BankID authentication status and completes the login for the selected user.
    /// </summary>
    private async Task InitializeLoginFlowStep2()
    {
        try
        {
            // AuthObject is read when the request runs, so a newer order started by another
            // attempt is the one checked.
            var authResult = await ExecuteRequestWithTryCatch(() =>
                _loginBankIdService.CheckAuthBankIdAsync(AuthObject.BankIdOrderRef), false, false);

            // A null result means the check failed quietly; the caller's loop just checks again on
            // the next tick.
            if (authResult == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(authResult.ErrCode))
            {
                BankIdHelper.HandleBankIdLoginError(authResult.ErrCode);
            }

            // FAILED and CANCELLED are matched case-sensitively; the order is cancelled, ignoring
            // any error, before the status goes to HandleBankIdLoginError.
            if (!string.IsNullOrEmpty(authResult.ProgressStatusCode) &&
                (authResult.ProgressStatusCode.Equals("FAILED") || authResult.ProgressStatusCode.Equals("CANCELLED")))
            {
                try
                {
                    await _loginBankIdService.CancelBankIdRequest();
                }
                catch (Exception _)
                {
                    // Ignore
                }

                BankIdHelper.HandleBankIdLoginError(authResult.ProgressStatusCode);
            }

            // Status 1 stops further polling; any other value leaves the loop running, so it
            // checks again on the next tick.
            if (authResult.LoginInStatus == 1)
            {
                LoopCanBeAborted = true;

                var userList = authResult.Users;
                // A missing or empty user list means the person is not known, and the
                // not-a-customer popup below is shown instead.
                if (userList is not null && userList.Count > 0)
                {
                    ShowBusyWaitingForContinueLoginView();
                    // A null user means the picker was cancelled, and the cancel command resets
                    // the order and the view.
                    var user = await SelectUserToLoginAsync(userList);
                    if (user is null)
                    {
                        CancelBankIdCommand?.Execute(null);
                        return;
                    }

                    var isLoggedIn = await ExecuteRequestWithTryCatch(() => _loginBankIdService.BankIdLoginAsync(user.UserId, user.BankIdOrderRef), false, false);

                    // The cancel command can run while BankIdLoginAsync is pending; if it did, the
                    // result is dropped and nothing navigates.
                    if (BankIdCancelled) return;

                    if (isLoggedIn)
                    {
                        try
                        {
                            var strEvent = IsQrCodeVisible ? "bankid_qr" : "bankid";
                            FirebaseAnalyticsService.LogEvent("login", "method", strEvent);
                        }
                        catch (Exception ex)
                        {
                            Logger.LogException(ex, GetType()?.Name);
                        }

                        SubscribeToNotifications();

                        var subscriptions = await SubscriptionService.GetSubscriptionsAsync();
                        // Same routing as the other login paths: no real subscription logs out
                        // with an error, several open the picker, one becomes current.
                        if (subscriptions.Count == 0 ||
                            (subscriptions.Count == 1 && subscriptions.First() == SubscriptionService.EmptySubscription))
                        {
                            await App.Logout();

                            ShowNoSubscriptionsError();
                        }
                        else if (subscriptions.Count > 1)
                        {
                            await Shell.Current.GoToAsync(@"Subscriptions");
                        }
                        else // One subscription
                        {
                            SetFirstSubAsCurrent(subscriptions);

                            if (subscriptions.Any(x => x.IsLocalNetArea))
                            {
                                await Shell.Current.GoToAsync(@"//HomeInternal");
                                await Shell.Current.GoToAsync(@"//HomePage");
                            }
                            else
                            {
                                await Shell.Current.GoToAsync(@"//HomeExternal");
                                await Shell.Current.GoToAsync(@"//HomePageExternal");
                            }
                        }
                    }
                    else
                    {
                        try
                        {
                            var strEvent = IsQrCodeVisible ? "bankid_qr_login_failed" : "bankid_login_failed";
                            FirebaseAnalyticsService.LogEvent("login", "method", strEvent);
                        }
                        catch (Exception ex)
                        {
                            Logger.LogException(ex, GetType()?.Name);
                        }
                    }
                }
                else
                {
                    //User tried to login with BankID but the user was not found in our system
                    //Show notice that user is not a customer with us
                    var description = "Men vi vill gärna att du blir det!\n\nTeckna avtal med förnybar kraft på vår hemsida.";
                    // The start panel and the analytics event come only after the popup has been
                    // closed, because the popup is awaited.
                    var popup = new StandardPopup("Du verkar inte vara kund hos oss.", description, "Stäng", "", "", true);
                    var result = await Application.Current.MainPage?.ShowPopupAsync(popup);

                    ShowLoginStartPage();

                    FirebaseAnalyticsService.LogEvent("login", "method", "not_customer_login_failed");
                }
            }
        }
        catch (LoginCancelledException _)
        {
            try
            {
                // A user abort is recorded with an event naming the QR or the app path.
                var strEvent = IsQrCodeVisible ? "bankid_qr_aborted" : "bankid_aborted";
                FirebaseAnalyticsService.LogEvent("login", "method", strEvent);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, GetType()?.Name);
            }

            // The view resets only while the app-path busy panel is still showing; in the QR or
            // not-found panels the abort leaves the panel as it is.
            if (!IsQrCodeVisible && !IsBankIdAppNotFoundVisible &&
                IsBankIdBusy) //Aborted by user, goback to login stage
            {
                LoopCanBeAborted = true;
                ShowLoginStartPage();
            }
        }
        catch (OperationCanceledException _)
        {
            //Ignore
        }
        catch (Exception ex)
        {
            try
            {
                var strEvent = IsQrCodeVisible ? "bankid_qr_failed" : "bankid_failed";
                FirebaseAnalyticsService.LogEvent("login", "method", strEvent);
            }
            catch (Exception fex)
            {
                Logger.LogException(fex, GetType()?.Name);
            }

            LoopCanBeAborted = true;
            ShowLoginStartPage();

            ShowExceptionDialog(ex, true);
        }
        finally
        {
            // Runs after every check: if no BankID panel is on any more, for example after the
            // cancel command, the loop is marked abortable; after a successful login the continue
            // flag is still on, so the view is left alone for navigation.
            if (!IsQrCodeVisible &&
                !IsBankIdAppNotFoundVisible &&
                !IsBankIdBusy &&
                !IsContinueLoginBusy) //Aborted by user in CONTINUE VIEW -> Return STARTPAGE
            {
                LoopCanBeAborted = true;
                ShowLoginStartPage();
            }

            // Cleared after each check, so a cancel only suppresses the result of the check that
            // was running when it happened.
            BankIdCancelled = false;
        }
    }

    /// <summary>
    /// Initializes the login flow with a generated QR code when the user scans the QR code using the BankID app.
    /// </summary>
    private async Task InitializeLoginWithQrCodeFlow()
    {
        try
        {
            // Runs once from InitializeLoginFlow and again on each QR timer tick, so these order
            // checks repeat on every redraw.
            if (AuthObject == null)
            {
                ShowLoginStartPage();
                return;
            }

            if (!string.IsNullOrEmpty(AuthObject.ErrCode) || !string.IsNullOrEmpty(AuthObject.ErrCodeDescription))
            {
                BankIdHelper.HandleBankIdLoginError(AuthObject.ErrCode, AuthObject.ErrCodeDescription);
            }

            if (string.IsNullOrEmpty(AuthObject.BankIdOrderRef) || string.IsNullOrEmpty(AuthObject.BankIdAutoStartToken))
            {
                BankIdHelper.HandleBankIdLoginError("Tekniskt fel vid BankID inloggning",
                    "BankIdOrderRef och/eller AutostartToken är tomt.");
            }

            // Requests new QR content for the current order from its token, reference and response
            // date; the helper below turns the base64 image data into an image.
            var qrCode = await ExecuteRequestWithTryCatch(() => _loginBankIdService.GenerateQrCodeAsync(AuthObject.BankIdAutoStartToken, AuthObject.BankIdOrderRef, AuthObject.ResponseDate), false, false);

            // An empty code returns to the start panel, which also turns off IsQrCodeVisible so
            // later timer ticks stop redrawing.
            if (string.IsNullOrEmpty(qrCode))
            {
                ShowLoginStartPage();
                return;
            }

            QrCodeImage = BankIdHelper.GenerateQrCodeImageFromBase64(qrCode);
        }
        catch (Exception ex)
        {
            LoopCanBeAborted = true;
            ShowLoginStartPage();
            ShowExceptionDialog(ex, true);
        }
    }

    private async Task InitializeLoginWithQrCodeFlowStep2()
    {
        try
        {
            // Awaited until the service returns the users, returns null or throws; meanwhile the
            // QR timer keeps redrawing the code on the dispatcher.
            var userList = await ExecuteRequestWithTryCatch(() => _loginBankIdService.CompleteAuthBankIdAsync(AuthObject.BankIdAutoStartToken, AuthObject.BankIdOrderRef, AuthObject.ResponseDate), false, false);
            // Null means the request failed quietly and the start panel is shown.
            if (userList == null)
            {
                ShowLoginStartPage();
                return;
            }

            // Leaving the QR panel sets IsQrCodeVisible to false, so the timer stops redrawing
            // from its next tick.
            ShowBusyWaitingForBankIdView(); //Go to Logging in with BankID view

            if (userList is not null && userList.Count > 0)
            {
                // Set before the picker opens, so the timer callback returns false on its next
                // tick and stops.
                LoopCanBeAborted = true;

                ShowBusyWaitingForContinueLoginView(); //Go to Continue login view
                var user = await SelectUserToLoginAsync(userList);
                if (user is null)
                {
                    CancelBankIdCommand?.Execute(null);
                    return;
                }

                var isLoggedIn = await ExecuteRequestWithTryCatch(() => _loginBankIdService.BankIdLoginAsync(user.UserId, user.BankIdOrderRef), false, false);

                if (BankIdCancelled) return;

                if (isLoggedIn)
                {
                    try
                    {
                        var strEvent = IsQrCodeVisible ? "bankid_qr" : "bankid";
                        FirebaseAnalyticsService.LogEvent("login", "method", strEvent);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex, GetType()?.Name);
                    }

                    SubscribeToNotifications();

                    var subscriptions = await SubscriptionService.GetSubscriptionsAsync();
                    // Same routing as the app path: no real subscription logs out, several open
                    // the picker, one is made current and its home opened.
                    if (subscriptions.Count == 0 ||
                        (subscriptions.Count == 1 && subscriptions.First() == SubscriptionService.EmptySubscription))
                    {
                        await App.Logout();

                        ShowNoSubscriptionsError();
                    }
                    else if (subscriptions.Count > 1)
                    {
                        await Shell.Current.GoToAsync(@"Subscriptions");
                    }
                    else // One subscription
                    {
                        SetFirstSubAsCurrent(subscriptions);

                        if (subscriptions.Any(x => x.IsLocalNetArea))
                        {
                            await Shell.Current.GoToAsync(@"//HomeInternal");
                            await Shell.Current.GoToAsync(@"//HomePage");
                        }
                        else
                        {
                            await Shell.Current.GoToAsync(@"//HomeExternal");
                            await Shell.Current.GoToAsync(@"//HomePageExternal");
                        }
                    }
                }
                else
                {
                    try
                    {
                        var strEvent = IsQrCodeVisible ? "bankid_qr_login_failed" : "bankid_login_failed";
                        FirebaseAnalyticsService.LogEvent("login", "method", strEvent);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex, GetType()?.Name);
                    }
                }
            }
            else
            {
                //User tried to login with BankID but the user was not found in our system
                //Show notice that user is not a customer with us
                var description = "Men vi vill gärna att du blir det!\n\nTeckna avtal med förnybar kraft på vår hemsida.";
                var popup = new StandardPopup("Du verkar inte vara kund hos oss.", description, "Stäng", "", "", true);
                var result = await Application.Current.MainPage?.ShowPopupAsync(popup);

                ShowLoginStartPage();

                FirebaseAnalyticsService.LogEvent("login", "method", "not_customer_login_failed");
            }
        }
        catch (LoginCancelledException _)
        {
            try
            {
                var strEvent = IsQrCodeVisible ? "bankid_qr_aborted" : "bankid_aborted";
                FirebaseAnalyticsService.LogEvent("login", "method", strEvent);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, GetType()?.Name);
            }

            if (!IsQrCodeVisible && !IsBankIdAppNotFoundVisible &&
                IsBankIdBusy) //Aborted by user, goback to login stage
            {
                LoopCanBeAborted = true;
                ShowLoginStartPage();
            }
        }
        catch (LoginFailedException lfex) when (lfex.ErrorCode.Equals(ErrorCodeType.ObjectNotFound))
        {
            //Ignore
        }
        catch (OperationCanceledException oex)
        {
            //Ignore
        }
        catch (Exception ex)
        {
            try
            {
                var strEvent = IsQrCodeVisible ? "bankid_qr_failed" : "bankid_failed";
                FirebaseAnalyticsService.LogEvent("login", "method", strEvent);
            }
            catch (Exception fex)
            {
                Logger.LogException(fex, GetType()?.Name);
            }

            LoopCanBeAborted = true;
            ShowLoginStartPage();

            ShowExceptionDialog(ex, true);
        }
        finally
        {
            // After a successful login the continue flag is still on, so this only fires when a
            // cancel has already cleared every panel.
            if (!IsQrCodeVisible &&
                !IsBankIdAppNotFoundVisible &&
                !IsBankIdBusy &&
                !IsContinueLoginBusy) //Aborted by user, goback to login stage
            {
                LoopCanBeAborted = true;
                ShowLoginStartPage();
            }

            BankIdCancelled = false;
        }
    }

    /// <summary>
    /// Shows the QR panel first so that InitializeLoginFlow takes the QR branch, then starts the
    /// order and the redraw timer.
    /// </summary>
    public ICommand DisplayQrCode => displayQrCode ??= new Command(async () =>
    {
        ShowQrCodeView();

        //Has to happen outside of BeginInvokeMainThread
        await UpdateQrCodeContinuously();
    });

    /// <summary>
    /// Unlike the busy panels, this clears IsBusy, so LoginCommand is not blocked while a QR code
    /// is showing.
    /// </summary>
    void ShowQrCodeView()
    {
        IsBankIdAppNotFoundVisible = false;
        IsBankIdBusy = false;
        IsContinueLoginBusy = false;
        IsBusy = false;
        IsQrCodeVisible = true;
        IsVersionVisible = false;
    }

    /// <summary>
    /// Start panel: all BankID flags off, IsBusy cleared and the version label shown; the exit and
    /// error paths of the login flows call it.
    /// </summary>
    void ShowLoginStartPage()
    {
        IsBankIdAppNotFoundVisible = false;
        IsBankIdBusy = false;
        IsContinueLoginBusy = false;
        IsBusy = false;
        IsQrCodeVisible = false;
        IsVersionVisible = true;
    }

    /// <summary>
    /// Holds IsBusy until ShowLoginStartPage, ShowQrCodeView or ShowBankIdNotFoundView clears it;
    /// LoginCommand is ignored meanwhile.
    /// </summary>
    void ShowBusyWaitingForBankIdView()
    {
        IsBusy = true;
        IsBankIdBusy = true;
        IsContinueLoginBusy = false;
        IsQrCodeVisible = false;
        IsBankIdAppNotFoundVisible = false;
        IsVersionVisible = false;
    }

    /// <summary>
    /// Shown during user selection and the final login; the finally blocks leave the view as it is
    /// while this flag is on.
    /// </summary>
    void ShowBusyWaitingForContinueLoginView()
    {
        IsBusy = true;
        IsBankIdBusy = false;
        IsContinueLoginBusy = true;
        IsQrCodeVisible = false;
        IsBankIdAppNotFoundVisible = false;
        IsVersionVisible = false;
    }

    /// <summary>
    /// Shown when the BankID app could not be opened; IsBusy is cleared so other commands are not
    /// blocked.
    /// </summary>
    void ShowBankIdNotFoundView()
    {
        IsBankIdAppNotFoundVisible = true;
        IsBankIdBusy = false;
        IsContinueLoginBusy = false;
        IsQrCodeVisible = false;
        IsBusy = false;
        IsVersionVisible = false;
    }

    /// <summary>
    /// Starts the order and a repeating dispatcher timer that redraws the QR code while the QR
    /// panel shows, stopping when the login becomes abortable or after 50 ticks.
    /// </summary>
    private async Task UpdateQrCodeContinuously()
    {
        // Posted rather than awaited, so the timer starts at once; that flow draws the first code.
        MainThread.BeginInvokeOnMainThread(() => InitializeLoginFlow());

        // Tick counter shared by the timer body and the callbacks it posts.
        var retryCount = 1;

        // With an interval of T, codes are redrawn during the first 30 ticks, the image is cleared
        // from tick 30 on and the order is cancelled at tick 50; a T of one second gives a limit
        // of about 50 seconds.
        Dispatcher.GetForCurrentThread().StartTimer(BankIdHelper.GetGenerateNewTimeSpan(), () =>
        {
            MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // Redraws only while the QR panel shows, so once the busy or start panel takes
                // over, ticks just count.
                if (IsQrCodeVisible && retryCount < 30)
                {
                    await InitializeLoginWithQrCodeFlow();

                    if (retryCount % 30 == 0)
                        await InitializeLoginWithQrCodeFlowStep2();
                }

                retryCount++;
            });

            // Checked on every tick, so a finished or cancelled login stops the timer at that
            // tick.
            if (LoopCanBeAborted) return false;

            // From 30 ticks on the image is cleared and not redrawn, so the panel shows no code
            // while the timer runs on to the limit.
            if (retryCount >= 30) QrCodeImage = null;

            // At the limit the cancel is started without awaiting, the start panel is shown and
            // the timer stops.
            if (retryCount >= 50)
            {
                try
                {
                    _ = _loginBankIdService.CancelBankIdRequest();
                }
                catch (OperationCanceledException ex)
                {
                }
                catch (Exception ex)
                {
                    throw;
                }

                ShowLoginStartPage();
                return false;
            }

            return true; //Use returned bool to decide if this method should be called again
        });
    }

    /// <summary>
    /// BankIdCancelled is set only if the cancel request succeeds, but the loop flag and the start
    /// panel are set in every case, which stops the polling loop and the QR timer on their next
    /// tick.
    /// </summary>
    public ICommand CancelBankIdCommand =>
        cancelBankIdCommand ??= new Command(async () =>
        {
            try
            {
                await _loginBankIdService.CancelBankIdRequest();
                
                // Mark as cancelled set this back to false when BankID loop aborts.
                BankIdCancelled = true;
            }
            catch (Exception)
            {
            }
            
            LoopCanBeAborted = true;
            ShowLoginStartPage();
        });

    /// <summary>
    /// One user is returned without a dialog and an empty list gives null; with several, a dialog
    /// lists each full name and user name, and the chosen text is matched back to a user.
    /// </summary>
    private async Task<SimpleUserDto?> SelectUserToLoginAsync(List<SimpleUserDto> userList)
    {
        SimpleUserDto? user = userList.FirstOrDefault();
        if (userList.Count > 1)
        {
            var res = await ShowSimpleDialogAsync(Strings.Gen_Login_As, Strings.Gen_Cancel, null,
                userList.Select(x => new DialogItem
                {
                    Icon = "user",
                    Text = DeviceInfo.Platform == DevicePlatform.Android
                        ? $"{x.UserFullname}{Environment.NewLine}({x.UserName})"
                        : $"{x.UserFullname} ({x.UserName})",
                    Id = DeviceInfo.Platform == DevicePlatform.Android
                        ? $"{x.UserFullname}{Environment.NewLine}({x.UserName})"
                        : $"{x.UserFullname} ({x.UserName})"
                }).ToArray());

            // An empty answer or the cancel label gives null, which callers handle as a cancel.
            if (string.IsNullOrEmpty(res) || res == Strings.Gen_Cancel)
            {
                return null;
            }
            // If no entry's text equals the answer, FirstOrDefault gives null and the caller
            // cancels.
            user = userList.FirstOrDefault(x => (DeviceInfo.Platform == DevicePlatform.Android
                ? $"{x.UserFullname}{Environment.NewLine}({x.UserName})"
                : $"{x.UserFullname} ({x.UserName})") == res);
        }
        return user;
    }

    /// <summary>
    /// Computed flag with no backing field; both setters below raise its change notice as well as
    /// their own.
    /// </summary>
    public bool IsBankIdOrContinueLoginBusy => IsBankIdBusy || IsContinueLoginBusy;

    public bool IsBankIdBusy
    {
        get => isBankIdBusy;
        set
        {
            if (isBankIdBusy == value)
                return;
            isBankIdBusy = value;

            OnPropertyChanged(nameof(IsBankIdOrContinueLoginBusy));
            OnPropertyChanged();
        }
    }

    public bool IsContinueLoginBusy
    {
        get => isContinueLoginBusy;
        set
        {
            if (isContinueLoginBusy == value)
                return;
            isContinueLoginBusy = value;

            OnPropertyChanged(nameof(IsBankIdOrContinueLoginBusy));
            OnPropertyChanged();
        }
    }

    public bool IsBankIdAppNotFoundVisible
    {
        get => isBankIdAppNotFoundVisible;
        set
        {
            if (isBankIdAppNotFoundVisible == value)
                return;
            isBankIdAppNotFoundVisible = value;
            OnPropertyChanged();
        }
    }

    public bool IsQrCodeVisible
    {
        get => isQrCodeVisible;
        set
        {
            if (isQrCodeVisible == value)
                return;
            isQrCodeVisible = value;
            OnPropertyChanged();
        }
    }

    public bool IsVersionVisible
    {
        get => isVersionVisible;
        set
        {
            if (isVersionVisible == value)
                return;
            isVersionVisible = value;
            OnPropertyChanged();
        }
    }

    public ImageSource QrCodeImage
    {
        get => qrCodeImage;
        set
        {
            if (Equals(qrCodeImage, value))
                return;
            qrCodeImage = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Created once in the constructor with its rule; LoginCommand reads and validates its Value.
    /// </summary>
    public ValidatableObject<string> Username
    {
        get => username;
        set
        {
            if (Equals(username, value))
                return;
            username = value;
            OnPropertyChanged();
        }
    }

    public ValidatableObject<string> Password
    {
        get => password;
        set
        {
            if (Equals(password, value))
                return;
            password = value;
            OnPropertyChanged();
        }
    }

    public bool RememberMe
    {
        get => rememberMe;
        set
        {
            if (rememberMe == value)
                return;
            rememberMe = value;
            OnPropertyChanged();
        }
    }

    public string Version
    {
        get => version;
        set
        {
            if (string.Equals(version, value, StringComparison.Ordinal))
                return;
            version = value;
            OnPropertyChanged();
        }
    }

    private bool LoopCanBeAborted
    {
        get => loopCanBeAborted;
        set
        {
            if (loopCanBeAborted == value)
                return;
            loopCanBeAborted = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Layout values set by OnInitialize from the display size; each setter raises a notice only
    /// when the value changes.
    /// </summary>
    public double TitleFontSize
    {
        get => titleFontSize;
        set
        {
            if (titleFontSize == value) return;
            titleFontSize = value;
            OnPropertyChanged(nameof(TitleFontSize));
        }
    }

    public double TextFontSize
    {
        get => textFontSize;
        set
        {
            if (textFontSize == value) return;
            textFontSize = value;
            OnPropertyChanged(nameof(TextFontSize));
        }
    }

    public double EllipseWidth
    {
        get => ellipseWidth;
        set
        {
            if (ellipseWidth == value) return;
            ellipseWidth = value;
            OnPropertyChanged(nameof(EllipseWidth));
        }
    }

    public double EllipseHeight
    {
        get => ellipseHeight;
        set
        {
            if (ellipseHeight == value) return;
            ellipseHeight = value;
            OnPropertyChanged(nameof(EllipseHeight));
        }
    }

    public double LogoTranslationY
    {
        get => logoTranslationY;
        set
        {
            if (logoTranslationY == value) return;
            logoTranslationY = value;
            OnPropertyChanged(nameof(LogoTranslationY));
        }
    }

    public Thickness BankIDLoginButtonPadding
    {
        get => bankIDLoginButtonPadding;
        set
        {
            // Thickness is compared by value, so setting an equal padding raises no notice.
            if (bankIDLoginButtonPadding == value) return;
            bankIDLoginButtonPadding = value;
            OnPropertyChanged(nameof(BankIDLoginButtonPadding));
        }
    }

    public Thickness LogoMargin
    {
        get => logoMargin;
        set
        {
            if (logoMargin == value) return;
            logoMargin = value;
            OnPropertyChanged(nameof(LogoMargin));
        }
    }

    /// <summary>
    /// Set by CancelBankIdCommand and cleared in the finally blocks of both completion methods; the
    /// private setter keeps outside code from changing it.
    /// </summary>
    private bool bankIdCancelled = false;
    public bool BankIdCancelled
    {
        get => bankIdCancelled;
        private set
        {
            if (bankIdCancelled == value)
                return;
            bankIdCancelled = value;
            OnPropertyChanged(nameof(BankIdCancelled));
        }
    }
}
