/*
 * Shared base for the app's view models: it resolves services lazily, wraps async requests in one
 * error-handling policy, and loads three event lists (energy advice, triggered monitors, operating
 * information) that feed an unseen-count badge. OnAppearing drives the refresh. It calls the
 * OnThirtyMinutesPassed hook when more than thirty minutes have passed since the last appearance,
 * then runs SetUnseenEventsCounter. That method calls LoadEventInfoAsync, which calls the
 * individual loaders. Each loader sends its service calls through ExecuteRequestWithTryCatch,
 * which turns failures into alerts, log entries and crash reports and returns a default value.
 * Subscription-related properties read through the shared ISubscriptionService and raise change
 * notifications so bound views refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmHelpers;
using Newtonsoft.Json;
using ObveDex.Core;
using ObveDex.Core.Exceptions;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.Enums;
using ObveDex.Maui.Analytics;
using ObveDex.Maui.Helpers;
using ObveDex.Maui.Resources;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.AppCenter.Crashes;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.AppItems.SmartInsightsItems;
using ObveDex.Core.Services;


namespace ObveDex.Maui.ViewModels
{
    public class BaseViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        /// <summary>
        /// A different service instance re-raises notifications for every property derived from it,
        /// because those properties read through the service rather than caching values. Assigning
        /// the same instance does nothing.
        /// </summary>
        internal ISubscriptionService SubscriptionService
        {
            get => subscriptionService;
            set
            {
                if (Equals(subscriptionService, value)) return;
                subscriptionService = value;
                OnPropertyChanged(nameof(SelectedSubscription));
                OnPropertyChanged(nameof(ElAreaCode));
                OnPropertyChanged(nameof(SubscriptionName));
                OnPropertyChanged(nameof(CanChangeSubscription));
                OnPropertyChanged(nameof(IsInactiveSubscription));
                OnPropertyChanged(nameof(SubscriptionService));
            }
        }
        /// <summary>
        /// Holds the last value given to the SelectedSubscription setter. The getter of that
        /// property reads the service instead, so this field only carries a value from the equality
        /// check to SetCurrentSubscription.
        /// </summary>
        SubscriptionItem selectedSubscription = new SubscriptionItem();

        /// <summary>
        /// Time of the previous OnAppearing, or of construction. It is compared with now to decide
        /// whether OnThirtyMinutesPassed runs.
        /// </summary>
        DateTime _lastVisitTime;
        ICommand popModalCommand;
        ICommand popCommand;
        /// <summary>
        /// Backing fields for the lazily resolved service properties further down. Each stays null
        /// until its property is first read.
        /// </summary>
        INetworkStatusService netStatusHelper;
        ILoggerService loggerHelper;
        IDialogService dialogService;
        IFirebaseAnalyticsService firebaseAnalyticsService;
        INavigation navigation;
        bool isBusy;
        /// <summary>
        /// Badge text. It is null until the first count, then either a positive number as text or
        /// an empty string.
        /// </summary>
        string _unseenCount;

        public BaseViewModel()
        {
            // Assigning through the property setter raises the subscription-related change
            // notifications once at construction.
            this.SubscriptionService = DependencyResolver.Resolve<ISubscriptionService>();
            // Starting the clock at construction means an OnAppearing within thirty minutes of
            // creating the view model does not fire OnThirtyMinutesPassed.
            _lastVisitTime = DateTime.Now;
        }

        /// <summary>
        /// Is used to run any initialize stuff, this method is called from BasePage.
        /// </summary>
        public virtual void OnInitialize()
        {
        }

        /// <summary>
        /// Hook for subclasses, called from OnAppearing when more than thirty minutes have passed
        /// since the previous appearance. The base implementation does nothing.
        /// </summary>
        protected virtual void OnThirtyMinutesPassed()
        {
        }

        /// <summary>
        /// Declared async void, so callers cannot await the refresh. Any exception escaping
        /// SetUnseenEventsCounter is raised on the synchronization context rather than returned to
        /// the caller.
        /// </summary>
        public virtual async void OnAppearing()
        {
            var difference = DateTime.Now - _lastVisitTime;

            // The comparison is strictly greater. With the last visit at 10:00, an appearance at
            // exactly 10:30 gives 30.0 minutes and does not fire the hook, while 10:30:01 does.
            if (difference.TotalMinutes > 30)
            {
                OnThirtyMinutesPassed();
            }

            // The timestamp is updated before the awaited refresh, so the interval is measured
            // between appearances and not from the end of the load.
            _lastVisitTime = DateTime.Now;

            // Reloads the event lists and recomputes the badge on every appearance.
            await SetUnseenEventsCounter();
        }

        public virtual void Disappearing()
        {
        }

        /// <summary>
        /// Runs an async request and returns its result. On any exception it returns
        /// default(TResult), which is null for reference types, so callers see that value instead
        /// of an exception.
        /// </summary>
        protected async Task<TResult> ExecuteRequestWithTryCatch<TResult>(Func<Task<TResult>> actionToExecute, bool showAlert = true, bool handleTimeout = false)
        {
            try
            {
                // Awaiting inside the try is what routes asynchronous failures of the request into
                // the catch blocks below.
                return await actionToExecute();
            }
            catch (BaseException ex) when (ex.ErrorCode == ErrorCodeType.DSTException)
            {
                // logout, showing error message.
                await App.Logout();

                // A DSTException signs the user out first, then records a Logout event and shows
                // the error. Because this filtered catch handles it, the general catch and its
                // crash reporting are not reached for this exception.
                Logger.LogEvent("Logout", GetType().Name);

                ShowExceptionDialog(ex);

                return default(TResult);
            }
            catch (Exception exception)
            {
                // With showAlert set, ShowExceptionDialog handles both logging and the message.
                // Without it the exception is only logged, except for a BaseException marked not
                // to log or carrying the Cancelled code.
                if (showAlert)
                {
                    ShowExceptionDialog(exception);
                }
                else if (!(exception is BaseException baseException && (!baseException.LogException || baseException.ErrorCode.Equals(ErrorCodeType.Cancelled))))
                {
                    Logger.LogException(exception, GetType()?.Name);
                }

                // Connection-not-found, timeout and task-cancellation errors are kept out of crash
                // reporting. Other exceptions are reported when crash reporting is enabled, tagged
                // with the concrete view model's type name.
                if (await Crashes.IsEnabledAsync() && !(exception is ConnectionNotFoundException || exception is TimeoutException || exception is TaskCanceledException))
                {
                    Crashes.TrackError(exception, new Dictionary<string, string>
                    {
                        { "Class", GetType()?.Name }
                    });
                }

                return default(TResult);
            }
        }

        /// <summary>
        /// Same policy as the generic overload, for requests with no result. Failures are absorbed
        /// here, so the awaiting caller continues normally either way.
        /// </summary>
        protected async Task ExecuteRequestWithTryCatch(Func<Task> actionToExecute, bool showAlert = true, bool handleTimeout = false)
        {
            try
            {
                await actionToExecute();
            }
            catch (BaseException ex) when (ex.ErrorCode == ErrorCodeType.DSTException)
            {
                // logout, showing error message.
                await App.Logout();

                Logger.LogEvent("Logout", GetType().Name);

                ShowExceptionDialog(ex);
            }
            catch (Exception exception)
            {
                if (showAlert)
                {
                    ShowExceptionDialog(exception);
                }
                else if (!(exception is BaseException baseException && (!baseException.LogException || baseException.ErrorCode.Equals(ErrorCodeType.Cancelled))))
                {
                    Logger.LogException(exception, GetType()?.Name);
                }

                if (await Crashes.IsEnabledAsync() && !(exception is ConnectionNotFoundException || exception is TimeoutException || exception is TaskCanceledException))
                {
                    Crashes.TrackError(exception, new Dictionary<string, string>
                    {
                        { "Class", GetType()?.Name }
                    });
                }
            }
        }

        /// <summary>
        /// Any argument that is null, empty or whitespace falls back to the localized no-network
        /// text.
        /// </summary>
        protected void ShowNoNetworkError(string message = null, string title = null)
        {
            if (string.IsNullOrWhiteSpace(title))
            {
                title = Resources.Strings.Gen_Err_NoNetworkTitle;
            }

            if (string.IsNullOrWhiteSpace(message))
            {
                message = Resources.Strings.Gen_Err_NoNetworkMessage;
            }

            ShowAlert(message, title);
        }

        protected void ShowNoSubscriptionsError()
        {
            ShowAlert(Resources.Strings.Gen_Err_NoSubscriptionMessage, Resources.Strings.Gen_Err_NoSubscriptionTitle);
        }

        /// <summary>
        /// The DisplayAlert task is not awaited, and when there is no main page the
        /// null-conditional call shows nothing.
        /// </summary>
        protected void ShowAlert(string message, string title, string okText = "OK")
        {
            Application.Current.MainPage?.DisplayAlert(title, message, okText);
        }

        /// <summary>
        /// Null ok and cancel labels fall back to localized yes and no. When MainPage is null this
        /// returns null instead of a task.
        /// </summary>
        protected Task<bool> ShowConfirmAsync(string message, string title, string ok = null, string cancel = null)
        {
            ok = ok ?? Resources.Strings.Gen_Yes;
            cancel = cancel ?? Resources.Strings.Gen_No;

            return Application.Current.MainPage?.DisplayAlert(title, message, ok, cancel);
        }

        /// <summary>
        /// Same as ShowConfirmAsync, with the agreement accept label and a cancel label as
        /// defaults.
        /// </summary>
        protected Task<bool> ShowAgreementAsync(string message, string title, string ok = null, string cancel = null)
        {
            ok = ok ?? Resources.Strings.Popup_Aggrement_Yes;
            cancel = cancel ?? Resources.Strings.Gen_Cancel;

            return Application.Current.MainPage?.DisplayAlert(title, message, ok, cancel);
        }

        /// <summary>
        /// Returns the tapped button text from the platform action sheet, or null instead of a task
        /// when there is no main page.
        /// </summary>
        protected Task<string> ShowActionSheetAsync(string title, string cancel, string destruction, params string[] buttons)
        {
            return Application.Current.MainPage?.DisplayActionSheet(title, cancel, destruction, buttons);
        }

        /// <summary>
        /// Delegates to the dialog service with the title, items and cancelable flag. Callers match
        /// the returned string against the Id of the DialogItem they built.
        /// </summary>
        protected Task<string> ShowSimpleDialogAsync(string title, string cancel, string destruction, DialogItem[] items, bool isCancelable = true)
        {
            return DialogService.ShowSimpleDialog(title, items, isCancelable);
        }

        /// <summary>
        /// Maps an exception to a user-facing alert by its runtime type, checked in order so the
        /// first matching branch wins. Logging is decided before that and does not depend on the
        /// branch taken.
        /// </summary>
        protected void ShowExceptionDialog(Exception exception, bool showDialogOnRegularException = true)
        {
            // Logging is on by default and is switched off for a BaseException that opts out of
            // logging or carries the Cancelled error code.
            bool shouldLogException = true;

            BaseException baseException = exception as BaseException;
            if (baseException != null)
            {
                if (baseException.LogException == false)
                {
                    shouldLogException = false;
                }

                if (baseException.ErrorCode.Equals(ErrorCodeType.Cancelled))
                {
                    shouldLogException = false;
                }
            }

            if (shouldLogException)
            {
                Logger.LogException(exception, GetType()?.Name);
            }

            // No-network failures get the same texts as ShowNoNetworkError's defaults.
            if (exception is ConnectionNotFoundException)
            {
                ShowAlert(Resources.Strings.Gen_Err_NoNetworkMessage, Resources.Strings.Gen_Err_NoNetworkTitle);
            }
            else if (exception is LoginCancelledException)
            {
                // Should not be displayed.
            }
            else if (exception is LoginFailedException loginFailedException)
            {
                // A failed login shows an alert only when the exception asks for one.
                if (loginFailedException.ShowExceptionDialog)
                {
                    string title = Resources.Strings.Gen_Err_Title;
                    string message = Resources.Strings.Gen_Err_Message;
                    // The custom title and message replace the generic texts only when the
                    // exception requests it.
                    if (loginFailedException.ShowCustomErrorMessage)
                    {
                        title = loginFailedException.Title;
                        message = loginFailedException.Message;
                    }

                    ShowAlert(message, title);
                }
            }
            else if (exception is SignCancelledException)
            {
                // Should not be displayed.
            }
            else if (exception is SignFailedException signFailedException)
            {
                if (signFailedException.ShowExceptionDialog)
                {
                    string title = Resources.Strings.Gen_Error_Sign;
                    string message = Resources.Strings.Gen_Err_Message;
                    if (signFailedException.ShowCustomErrorMessage)
                    {
                        title = signFailedException.Title;
                        message = signFailedException.Message;
                    }

                    // The sign-specific error code overrides the message, even a custom one, while
                    // the title is kept.
                    switch (signFailedException.ErrorCode)
                    {
                        case ErrorCodeType.SignPersonnrNotValidOnCustomer:
                            message = Resources.Strings.BankID_Sign_Not_Valid_Personno_On_Customer;
                            break;
                    }

                    ShowAlert(message, title);
                }
            }
            else if (exception is SessionExpiredException)
            {
                // Session has expired
            }
            else if (exception is RequestException requestException && requestException.ErrorCode.Equals(ErrorCodeType.Cancelled))
            {
                // Usually meant for errors but we don't want any messages when user simply cancel(task or operation)
            }
            else if (exception is TimeoutException)
            {
                // A timeout occurred
            }
            else if (exception is OperationCanceledException)
            {
                // Operation has been cancelled
            }
            else if (exception is TaskCanceledException)
            {
                // Task has been cancelled
            }
            else if (exception is ServerCommunicationException ||
                     exception is JsonReaderException)
            {
                // JSON read failures are presented the same way as server communication errors.
                ShowAlert(Resources.Strings.Gen_Err_Server_Message, Resources.Strings.Gen_Err_Server_Title);
            }
            else if (exception is ServerCommunicationGeneralException)
            {
                // General server failures share the server title but use their own message.
                ShowAlert(Resources.Strings.Gen_Err_Server_Gen_Message, Resources.Strings.Gen_Err_Server_Title);
            }
            else if (exception is InvoiceNotFoundException)
            {
                ShowAlert(Resources.Strings.Gen_Pdf_Fail_Message, Resources.Strings.Gen_Pdf_Fail_Title);
            }
            else if (exception is SmartControlCannotBeSavedException)
            {
                ShowAlert(Resources.Strings.Gen_Err_Save_Smart_Control, Resources.Strings.Gen_Err_Save_Smart_Control_Title);
            }
            else if (exception is SmartControlServerNotRespondingException)
            {
                ShowAlert(Resources.Strings.Gen_Err_Server_SmartControl_Not_Respond, Resources.Strings.Gen_Err_Server_SmartControl_Not_Respond_Title);
            }
            else if (exception is SmartInsightsServerNotRespondingException)
            {
                ShowAlert(Resources.Strings.Gen_Err_Server_SmartInsights_Not_Respond, Resources.Strings.Gen_Err_Server_SmartInsights_Not_Respond_Title);
            }
            else
            {
                // An exception type not matched above gets the generic error alert unless the
                // caller passed false.
                if (showDialogOnRegularException)
                {
                    ShowAlert(Resources.Strings.Gen_Err_Message, Resources.Strings.Gen_Err_Title);
                }
            }
        }

        /// <summary>
        /// Returns false when there is no current subscription, or when cancellation, session
        /// expiry or another exception escapes the loaders. Otherwise it returns true, even if a
        /// loader cleared its list after a handled error.
        /// </summary>
        protected async Task<bool> LoadEventInfoAsync(bool requestForCacheRefresh = false, bool loadMonitors = true, bool loadOperatingInfos = true, bool loadEnergyAdvices = true, bool showConnectionAlert = true)
        {
            try
            {
                // The subscription list is fetched first, and the current subscription is then
                // read from the service.
                List<SubscriptionItem> currentSubList = await this.SubscriptionService.GetSubscriptionsAsync();
                SubscriptionItem currentSub = this.SubscriptionService.CurrentSubscription;

                // A reference comparison against the service's shared empty instance identifies
                // the no-subscription case.
                if (currentSub == ObveDex.Core.Services.SubscriptionService.EmptySubscription) // No subscription
                {
                    return false;
                }

                if (loadEnergyAdvices)
                {
                    await LoadEnergyAdvices(showConnectionAlert, currentSub);
                    // After the first loader runs, the flag is turned off, so later calls in this
                    // method pass false and cannot show another connection alert.
                    showConnectionAlert = false;
                }

                // Monitors and operating information load only when at least one subscription is
                // in the local net area. Otherwise both lists are emptied, so old items no longer
                // count toward the badge.
                if (currentSubList?.Any(x => x.IsLocalNetArea) == true)
                {
                    if (loadMonitors)
                    {
                        await LoadMonitorsAsync(requestForCacheRefresh, showConnectionAlert, currentSub);
                        showConnectionAlert = false;
                    }

                    if (loadOperatingInfos)
                    {
                        await LoadOperatingInfosAsync(requestForCacheRefresh, showConnectionAlert);
                        showConnectionAlert = false;
                    }
                }
                else
                {
                    OperatingInformationItemViewModels?.Clear();
                    MonitorTriggedViewItemViewModels?.Clear();
                }

                return true;
            }
            catch (RequestException requestException) when (requestException.ErrorCode.Equals(ErrorCodeType.Cancelled))
            {
                // Task has been cancelled
                return false;
            }
            catch (SessionExpiredException)
            {
                // Task has been cancelled in response of 401
                return false;
            }
            catch (Exception ex)
            {
                // Other failures are logged and reported as false. The cancellation and
                // session-expiry catches above return false without logging.
                Logger.LogException(ex, GetType().ToString());

                return false;
            }
        }

        /// <summary>
        /// Syncs energy advice for the current subscription, reads the advice, and replaces the
        /// list with the mapped view models.
        /// </summary>
        private async Task LoadEnergyAdvices(bool showConnectionAlert, SubscriptionItem currentSub)
        {
            try
            {
                var smartInsightsService = DependencyResolver.Resolve<ISmartInsightsService>();
                // The subscription number comes from the first El-type service. If there is none,
                // FirstOrDefault yields null and null is passed to the sync.
                await ExecuteRequestWithTryCatch(() => smartInsightsService.SyncEnergyAdviceItemsAsync(currentSub?.Services.FirstOrDefault(x => x.ServiceType.Equals(ServiceType.El))?.SubscriptionNr), showConnectionAlert);
                // Only the sync call can raise the connection alert. The read that follows passes
                // false.
                showConnectionAlert = false;

                var advices = await ExecuteRequestWithTryCatch(() => smartInsightsService.GetEnergyAdvisorAsync(SubscriptionService.CurrentSubscription.Services), showConnectionAlert);

                var adviceList = new List<EnergyAdvisorItemViewModel>(advices.Select(advice => EnergyAdvisorExtensions.ToEnergyAdviceItemViewModel(advice)));

                // ReplaceRange swaps the whole content with a single collection-change
                // notification rather than one per item.
                EnergyAdviceItemViewModels.ReplaceRange(adviceList);
            }
            catch (SmartInsightsErrorException)
            {
                // A smart-insights error only empties the list and is not rethrown, so the other
                // loaders still run.
                EnergyAdviceItemViewModels?.Clear();
            }
            catch (RequestException requestException) when (requestException.ErrorCode.Equals(ErrorCodeType.Cancelled))
            {
                // Task has been cancelled
                EnergyAdviceItemViewModels?.Clear();
                // Cancellation is rethrown after clearing so LoadEventInfoAsync stops and returns
                // false.
                throw;
            }
            catch (SessionExpiredException)
            {
                // Task has been cancelled in response of 401
                EnergyAdviceItemViewModels?.Clear();
                // Session expiry is treated like cancellation: the list is cleared and the
                // exception rethrown.
                throw;
            }
            catch (Exception ex)
            {
                EnergyAdviceItemViewModels?.Clear();
                // Any other failure empties the list and is logged, and loading continues with the
                // next loader.
                Logger.LogException(ex, GetType().ToString());
            }
        }

        /// <summary>
        /// Reads triggered monitor items and keeps those whose SubscriptionName equals the current
        /// subscription's DisplayName, newest NotificationDate first.
        /// </summary>
        async Task LoadMonitorsAsync(bool requestForCacheRefresh, bool showConnectionAlert, SubscriptionItem currentSub)
        {
            try
            {
                var monitorService = DependencyResolver.Resolve<IMonitorService>();

                var monitorItems = await ExecuteRequestWithTryCatch(async () =>
                {
                    // The service cache is synced only when a refresh is requested. Otherwise the
                    // read uses what the service already holds.
                    if (requestForCacheRefresh) await monitorService.SyncMonitorTriggedItemsAsync();
                    return await monitorService.GetAllMonitorTriggedItemsAsync();
                }, showConnectionAlert);
                // A second read, without a sync, decides whether any item matches the current
                // subscription. The filtering below uses the first result.
                var allMonitorItems = await ExecuteRequestWithTryCatch(() => monitorService.GetAllMonitorTriggedItemsAsync(), showConnectionAlert);

                // The comparison with true treats a null result from a failed request as no match,
                // so the list is cleared.
                if (allMonitorItems?.Any(x => x.SubscriptionName.Equals(currentSub?.DisplayName)) == true)
                {
                    var items = monitorItems.Where(x => x.SubscriptionName.Equals(currentSub?.DisplayName)).OrderByDescending(x => x.NotificationDate);

                    // Each item is mapped by MonitorViewItemsHelper, keeping the date order set
                    // above.
                    var monitorItemViewModels = new List<MonitorTriggedViewItemViewModel>(items.Select(item => MonitorViewItemsHelper.MapMonitorTriggedViewItemViewModel(item)));
                    MonitorTriggedViewItemViewModels.ReplaceRange(monitorItemViewModels);
                }
                else
                {
                    MonitorTriggedViewItemViewModels.Clear();
                }
            }
            catch (RequestException requestException) when (requestException.ErrorCode.Equals(ErrorCodeType.Cancelled))
            {
                // Task has been cancelled
                MonitorTriggedViewItemViewModels?.Clear();
                throw;
            }
            catch (SessionExpiredException)
            {
                // Task has been cancelled in response of 401
                MonitorTriggedViewItemViewModels?.Clear();
                throw;
            }
            catch (Exception ex)
            {
                MonitorTriggedViewItemViewModels?.Clear();
                Logger.LogException(ex, GetType().ToString());
            }
        }

        /// <summary>
        /// Optionally syncs, then reads operating information and projects each item into a view
        /// model with display-ready texts.
        /// </summary>
        async Task LoadOperatingInfosAsync(bool requestForCacheRefresh, bool showConnectionAlert)
        {
            try
            {
                var infoService = DependencyResolver.Resolve<IOperatingInfoService>();
                var items = await ExecuteRequestWithTryCatch(async () =>
                {
                    if (requestForCacheRefresh) await infoService.SyncOperatingInfoAsync();
                    return await infoService.GetAllOperatingInfoAsync();
                }, showConnectionAlert);
                // This LINQ query is deferred and runs when ReplaceRange enumerates it. StartTime
                // joins the year-month-day date and 24-hour time with " kl. ". EndTime is the
                // server text with "klockan" shortened to "kl.". IsUnseen is the inverse of
                // IsSeen.
                var getProjectedItems = items.Select(x => new OperatingInformationItemViewModel
                {
                    Id = x.Id,
                    Title = x.Title,
                    Description = x.Comments,
                    Created = x.Created,
                    StartTime = x.DisturbanceStartTime.ToString("yyyy-MM-dd") + " kl. " + x.DisturbanceStartTime.ToString("HH:mm"),
                    EndTime = x.DisturbanceFinished.Replace("klockan", "kl."),
                    IsUnseen = !x.IsSeen
                });

                // The collection is first replaced with an empty list, then with the projected
                // items.
                OperatingInformationItemViewModels.ReplaceRange(new List<OperatingInformationItemViewModel>());
                OperatingInformationItemViewModels.ReplaceRange(getProjectedItems);
            }
            catch (RequestException requestException) when (requestException.ErrorCode.Equals(ErrorCodeType.Cancelled))
            {
                // Task has been cancelled
                OperatingInformationItemViewModels?.Clear();
                throw;
            }
            catch (SessionExpiredException)
            {
                // Task has been cancelled in response of 401
                OperatingInformationItemViewModels?.Clear();
                throw;
            }
            catch (Exception ex)
            {
                OperatingInformationItemViewModels?.Clear();
                Logger.LogException(ex, GetType().ToString());
            }
        }

        /// <summary>
        /// Loads all three lists, then counts their unseen items into the badge text.
        /// </summary>
        public async Task SetUnseenEventsCounter()
        {
            await LoadEventInfoAsync(loadEnergyAdvices: true);

            // Each count is an int? because of the null-conditional call. If any list is null, the
            // sum is null, null > 0 is false, and the badge becomes empty.
            var operatingItemCount = OperatingInformationItemViewModels?.Count(x => x.IsUnseen);
            var monitorItemCount = MonitorTriggedViewItemViewModels?.Count(x => x.IsUnseen);
            var energyAdviceItemCount = EnergyAdviceItemViewModels?.Count(x => x.IsUnseen);

            var unseenCount = (operatingItemCount + monitorItemCount) + energyAdviceItemCount;

            // For example, 2 unseen operating items, 0 monitors and 1 advice give "3". A total of
            // 0 gives an empty string.
            UnseenCount = unseenCount > 0 ? unseenCount.ToString() : "";
        }

        /// <summary>
        /// Reads directly from the subscription service. The setter compares against that value,
        /// passes a non-null choice to the service, and notifies the derived properties and itself.
        /// </summary>
        public SubscriptionItem SelectedSubscription
        {
            get => this.SubscriptionService.CurrentSubscription;
            set
            {
                if (Equals(SelectedSubscription, value)) return;

                selectedSubscription = value;

                OnPropertyChanged(nameof(ElAreaCode));
                OnPropertyChanged(nameof(SubscriptionName));

                // A null value is kept in the field but not sent to the service, so the getter
                // keeps returning the service's current subscription.
                if (selectedSubscription != null)
                {
                    SubscriptionService.SetCurrentSubscription(selectedSubscription);
                }

                OnPropertyChanged(nameof(SelectedSubscription));
            }
        }
        /// <summary>
        /// Null when there is no selected subscription.
        /// </summary>
        public string ElAreaCode => SelectedSubscription?.ElAreaCode;

        public string SubscriptionName => SelectedSubscription?.Name;

        /// <summary>
        /// Created on first access and then cached. It pops the top modal page from the Shell
        /// navigation stack, not from the Navigation property.
        /// </summary>
        public ICommand PopModalCommand => popModalCommand ?? (popModalCommand = new Command(async () =>
        {
            await Shell.Current.Navigation.PopModalAsync();
        }));

        /// <summary>
        /// Same caching as PopModalCommand, for a normal back navigation on the Shell stack.
        /// </summary>
        public ICommand PopCommand => popCommand ?? (popCommand = new Command(async () =>
        {
            await Shell.Current.Navigation.PopAsync();
        }));

        /// <summary>
        /// Each service is resolved on first read and then reused for the life of the view model.
        /// </summary>
        protected INetworkStatusService NetStatusHelper => netStatusHelper ?? (netStatusHelper = DependencyResolver.Resolve<INetworkStatusService>());

        protected ILoggerService Logger => loggerHelper ?? (loggerHelper = DependencyResolver.Resolve<ILoggerService>());

        protected IDialogService DialogService => dialogService ?? (dialogService = DependencyResolver.Resolve<IDialogService>());

        protected IFirebaseAnalyticsService FirebaseAnalyticsService => firebaseAnalyticsService ?? (firebaseAnalyticsService = DependencyResolver.Resolve<IFirebaseAnalyticsService>());

        /// <summary>
        /// The setter replaces the whole collection and notifies. The loaders instead change the
        /// existing instance through ReplaceRange and Clear, so bindings keep the same collection.
        /// </summary>
        public ObservableRangeCollection<OperatingInformationItemViewModel> OperatingInformationItemViewModels
        {
            get => operatingInformationItemViewModels;
            set
            {
                if (Equals(operatingInformationItemViewModels, value)) return;
                operatingInformationItemViewModels = value;
                OnPropertyChanged(nameof(OperatingInformationItemViewModels));
            }
        }
        /// <summary>
        /// Starts empty, so counts and clears have a collection to work on before the first load.
        /// </summary>
        ObservableRangeCollection<OperatingInformationItemViewModel> operatingInformationItemViewModels = new ObservableRangeCollection<OperatingInformationItemViewModel>();

        public ObservableRangeCollection<MonitorTriggedViewItemViewModel> MonitorTriggedViewItemViewModels
        {
            get => monitorTriggedViewItemViewModels;
            set
            {
                if (Equals(monitorTriggedViewItemViewModels, value)) return;
                monitorTriggedViewItemViewModels = value;
                OnPropertyChanged(nameof(MonitorTriggedViewItemViewModels));
            }
        }
        ObservableRangeCollection<MonitorTriggedViewItemViewModel> monitorTriggedViewItemViewModels = new ObservableRangeCollection<MonitorTriggedViewItemViewModel>();

        public ObservableRangeCollection<EnergyAdvisorItemViewModel> EnergyAdviceItemViewModels
        {
            get => energyAdviceItemViewModels;
            set
            {
                if (Equals(energyAdviceItemViewModels, value)) return;
                energyAdviceItemViewModels = value;
                OnPropertyChanged(nameof(EnergyAdviceItemViewModels));
            }
        }
        ObservableRangeCollection<EnergyAdvisorItemViewModel> energyAdviceItemViewModels = new ObservableRangeCollection<EnergyAdvisorItemViewModel>();
        /// <summary>
        /// Stored and notified for bindings and subclasses. The pop commands above use Shell
        /// navigation instead.
        /// </summary>
        public INavigation Navigation
        {
            get { return navigation; }
            set
            {
                if (Equals(navigation, value)) return;
                navigation = value;
                OnPropertyChanged(nameof(Navigation));
            }
        }

        /// <summary>
        /// IsNotBusy is notified together with IsBusy so bindings to either property stay in step.
        /// </summary>
        public bool IsBusy
        {
            get => isBusy;
            set
            {
                if (isBusy == value) return;

                isBusy = value;
                OnPropertyChanged(nameof(IsNotBusy));
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        /// <summary>
        /// An ordinal comparison skips notifications when the text is unchanged. A change also
        /// notifies BadgePadding, because the padding depends on the count.
        /// </summary>
        public string UnseenCount
        {
            get { return _unseenCount; }
            set
            {
                if (string.Equals(_unseenCount, value, StringComparison.Ordinal)) return;
                _unseenCount = value;
                OnPropertyChanged(nameof(BadgePadding));
                OnPropertyChanged(nameof(UnseenCount));
            }
        }

        /// <summary>
        /// Chooses the padding per platform and is recomputed whenever UnseenCount changes.
        /// </summary>
        public Thickness BadgePadding
        {
            get
            {
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    return CalculateIOSBadgePadding();
                }
                else
                {
                    return CalculateAndroidBadgePadding();
                }
            }
        }

        /// <summary>
        /// A count of 10 or more gets taller vertical padding. For example, "12" gives 1,4,1,4
        /// (left, top, right, bottom), while "9", an empty string or non-numeric text gives 1 on
        /// all sides.
        /// </summary>
        public Thickness CalculateIOSBadgePadding()
        {
            if (int.TryParse(UnseenCount, out var result) && result >= 10)
            {
                return new Thickness(1, 4, 1, 4);
            }
            else
            {
                return new Thickness(1);
            }
        }

        /// <summary>
        /// On Android, "12" gives 1,8,1,8, while counts below ten, empty or non-numeric text give 3
        /// on all sides.
        /// </summary>
        public Thickness CalculateAndroidBadgePadding()
        {
            if (int.TryParse(UnseenCount, out var result) && result >= 10)
            {
                return new Thickness(1, 8, 1, 8);
            }
            else
            {
                return new Thickness(3);
            }
        }

        public bool IsNotBusy => !IsBusy;

        /// <summary>
        /// True only when the last sync returned more than one subscription. A null list yields
        /// null, which compares as false.
        /// </summary>
        public bool CanChangeSubscription => this.SubscriptionService.SubscriptionsFromLastSync?.Count > 1;

        /// <summary>
        /// The short-circuit stops the empty subscription instance from being checked for its
        /// inactive flag.
        /// </summary>
        public bool IsInactiveSubscription => this.SubscriptionService.CurrentSubscription != ObveDex.Core.Services.SubscriptionService.EmptySubscription && this.SubscriptionService.CurrentSubscription.IsInactiveSubscription;

        ISubscriptionService subscriptionService;

        /// <summary>
        /// Refreshes the name, switch availability and inactive flag after the service's state
        /// changes, without replacing the service.
        /// </summary>
        internal void TriggerUpdateOfSubscriptionRelatedProperties()
        {
            OnPropertyChanged(nameof(SubscriptionName));
            OnPropertyChanged(nameof(CanChangeSubscription));
            OnPropertyChanged(nameof(IsInactiveSubscription));
        }

        /// <summary>
        /// Cached command. It loads the subscriptions, returns unless switching is possible, then
        /// shows a picker and sets the chosen subscription on the service.
        /// </summary>
        public ICommand SubscriptionSelectedCommand => subscriptionSelectedCommand ?? (subscriptionSelectedCommand = new Command(async param =>
        {
            var subs = await this.SubscriptionService.GetSubscriptionsAsync();

            // The check runs after the subscriptions have been fetched.
            if (!CanChangeSubscription) return;

            // Show Action sheet containing the list of available subscriptions
            if (Shell.Current.CurrentPage is SpotPricePage ||
                param as bool? == true)
            {
                // On the spot price page, or when the parameter is true, inactive subscriptions
                // are left out of the choices.
                var res = await ShowSimpleDialogAsync(Resources.Strings.Gen_Select_Subscription, Resources.Strings.Gen_Cancel, null,
                                                                     subs.Where(x => !x.IsInactiveSubscription).Select(x => new DialogItem() { Icon = "home", Text = x.DisplayName, Id = x.GroupId }).ToArray(),
                                                                     true);

                // An empty result or the cancel text means nothing was chosen, so the current
                // subscription stays.
                if (string.IsNullOrEmpty(res) || res == Resources.Strings.Gen_Cancel)
                {
                    return;
                }

                // GroupId is used as the dialog item Id, so the returned Id maps back to a
                // subscription. If GroupIds repeat, the first match wins.
                var item = subs.FirstOrDefault(x => x.GroupId == res);

                this.SubscriptionService.SetCurrentSubscription(item);
            }
            else
            {
                // Elsewhere, every subscription is offered, including inactive ones.
                var res = await ShowSimpleDialogAsync(Resources.Strings.Gen_Select_Subscription, Resources.Strings.Gen_Cancel, null,
                                                                     subs.Select(x => new DialogItem() { Icon = "home", Text = x.DisplayName, Id = x.GroupId }).ToArray(),
                                                                     true);

                if (string.IsNullOrEmpty(res) || res == Resources.Strings.Gen_Cancel)
                {
                    return;
                }

                // Same lookup by GroupId as in the filtered branch.
                var item = subs.FirstOrDefault(x => x.GroupId == res);

                this.SubscriptionService.SetCurrentSubscription(item);
            }
        }));
        /// <summary>
        /// Backing field for the lazily created SubscriptionSelectedCommand.
        /// </summary>
        ICommand subscriptionSelectedCommand;
    }
}
