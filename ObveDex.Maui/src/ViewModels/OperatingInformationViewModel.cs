/*
 * Drives the operating information page, loading event data on initialization, on each appearance,
 * on a thirty-minute tick while shown, on the refresh command and when an operating-info message
 * arrives. Appearing sets IsOperatingInformationDisplayed and registers messenger handlers, and
 * Disappearing clears the flag and unregisters them, so the timer and resume handling act only
 * while the page is shown. Most reloads go through LoadOperatingItems, which is guarded by IsBusy
 * and then sets IsOperatingInformationVisible from the item list. The error-report, map and
 * refresh commands share one IsCommandExecuting flag, so only one of them runs at a time.
 */
using CommunityToolkit.Mvvm.Messaging;
using MvvmHelpers;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Services;
using ObveDex.Maui.Helpers;
using System.Windows.Input;

namespace ObveDex.Maui.ViewModels
{
    public class OperatingInformationViewModel : BaseViewModel
    {
        /// <summary>
        /// True until the first OnAppearing finishes loading. It decides whether pushes are
        /// cancelled and whether the load may show a connection alert.
        /// </summary>
        private bool isFirstLaunch = true;
        /// <summary>
        /// Backing field for IsCommandExecuting, shared by the error-report, map and refresh
        /// commands.
        /// </summary>
        private bool isCommandExecuting = false;
        public OperatingInformationViewModel(IOperatingInfoService operationInfoService, IGetErrorReportService errorReportService)
        {
            _operatingInfoService = operationInfoService;
            _errorReportService = errorReportService;
        }

        /// <summary>
        /// This is async void, so nothing can await it, and every failure has to be caught and
        /// logged here.
        /// </summary>
        public override async void OnAppearing()
        {
            try
            {

                base.OnAppearing();

                // On the first appearance pushes are left alone, and later appearances clear them.
                if (!isFirstLaunch)
                {
                    CancelAllPushNotifications();
                }

                IsOperatingInformationDisplayed = true;

                // Registration happens on every appearance and is matched by the unregistration in
                // Disappearing.
                SubscribeToNotifications();

                // The first appearance passes false, so no connection alert is shown, and later
                // ones pass true. isFirstLaunch flips only after the load returns.
                await LoadOperatingItems(!isFirstLaunch);
                isFirstLaunch = false;

            }
            catch (Exception ex)
            {
                Logger.LogException(ex, GetType()?.ToString());
            }

        }

        public override async void OnInitialize()
        {
            try
            {
                // Offline, no load happens here, but OnAppearing still loads through
                // LoadOperatingItems.
                if(NetStatusHelper.IsConnected)
                     await LoadEventInfoAsync(false, false, true, false);

                base.OnInitialize();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, GetType().ToString());
            }
        }
        
        protected override async void OnThirtyMinutesPassed()
        {
            try
            {
                // The timer reload runs only while the page is shown, as tracked by
                // IsOperatingInformationDisplayed.
                if(IsOperatingInformationDisplayed)
                    await LoadEventInfoAsync(false, false, true, false);

                base.OnThirtyMinutesPassed();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, GetType().ToString());
            }
        }
        
        public override void Disappearing()
        {
            // Cleared before unregistering so that timer ticks and resume handling stop acting for
            // a hidden page.
            IsOperatingInformationDisplayed = false;
            UnsubscribeToNotifications();
            base.Disappearing();
        }

        public void SubscribeToNotifications()
        {
            try
            {
                // The handler ignores the sender and the message content. It reloads through
                // LoadOperatingItems with its default alert setting, marshalled to the main thread
                // because the load updates bound properties.
                WeakReferenceMessenger.Default.Register<OperatingInfoNotificationMessage>(this, (s, m) =>
                {

                    Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await LoadOperatingItems();
                    });
                });
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, GetType().ToString());
            }

            // A separate try block means a failed first registration still lets the resume handler
            // register.
            try
            {
                WeakReferenceMessenger.Default.Register<AppResumedMessage>(this, (s, m) =>
                {

                    // Resuming while the page is shown clears pending pushes, matching what a
                    // later OnAppearing does.
                    if(IsOperatingInformationDisplayed)
                    {
                        Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(() =>
                        {
                            CancelAllPushNotifications();
                        });
                    }
                });
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, GetType().ToString());
            }
        }

        public void UnsubscribeToNotifications()
        {
            try
            {
                // Both message types are removed, so a hidden page no longer reloads or cancels
                // pushes.
                WeakReferenceMessenger.Default.Unregister<OperatingInfoNotificationMessage>(this);
                WeakReferenceMessenger.Default.Unregister<AppResumedMessage>(this);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, GetType().ToString());
            }
        }

        public void CancelAllPushNotifications()
        {
            try
            {
                // Resolved on each call. Any failure to resolve or cancel is only logged.
                DependencyResolver.Resolve<IPushCancel>().CancelPush();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, GetType().ToString());
            }
        }

       
        private ICommand errorReportingCommand;
        public ICommand ErrorReportingCommand
        {
            get
            {
                // Created once on first access and then reused. It returns at once if another
                // command sharing the flag is running.
                return errorReportingCommand ??= new Command(async () =>
                {
                    if (IsCommandExecuting) return;

                    IsCommandExecuting = true;
                    try
                    {
                        await Shell.Current.GoToAsync("ErrorReports");
                    }
                    finally
                    {
                        // Reset in finally so that a failed navigation does not leave every
                        // guarded command blocked.
                        IsCommandExecuting = false;
                    }
                });
            }
        }

        

        private ICommand openMapCommand;
        public ICommand OpenMapCommand
        {
            get
            {
                return openMapCommand ??= new Command(async () =>
                {
                    if (IsCommandExecuting) return;

                    IsCommandExecuting = true;
                    try
                    {

                    await Shell.Current.GoToAsync("Maps");
                    }
                    finally
                    {
                        IsCommandExecuting = false;
                    }
                });
            }
        }

        private ICommand operatingInfoIsOpenedCommand;
        public ICommand OperatingInfoIsOpenedCommand
        {
            get
            {
                // Each tap toggles an item open or closed, and BoxViewVisible is always set
                // opposite to IsOperatingInformationSelected. Parameters of any other type are
                // ignored.
                return operatingInfoIsOpenedCommand ??= new Command<object>((param) =>
                {
                    if (param is not OperatingInformationItemViewModel viewModel)
                        return;

                    if(viewModel.IsOperatingInformationSelected)
                    {
                        viewModel.IsOperatingInformationSelected = false;
                        viewModel.BoxViewVisible = true;
                    }
                    else
                    {
                        viewModel.IsOperatingInformationSelected = true;
                        viewModel.BoxViewVisible = false;
                    }

                    // Only the first opening of an unseen item reaches the service. For example,
                    // opening, closing and reopening an item calls MarkOperatingInfoAsSeen once.
                    if (!viewModel.IsUnseen)
                        return;

                    viewModel.IsUnseen = false;
                    _operatingInfoService.MarkOperatingInfoAsSeen(viewModel.Id);
                });

            }
        }

        /// <summary>
        /// Entry point for guarded reloads. A call made while IsBusy is already true returns at
        /// once without loading.
        /// </summary>
        private async Task LoadOperatingItems(bool showConnectionAlert = true)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                var loaded = await LoadEventInfoAsync(false, false, true, false, showConnectionAlert);
                // A null list and an empty list both give false.
                IsOperatingInformationVisible = OperatingInformationItemViewModels?.Any() ?? false;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, GetType().ToString());
            }
            finally
            {
                IsBusy = false;
            }
        }

        private ICommand refreshCommand;
        public ICommand RefreshCommand
        {
            get
            {
                // The parameter is expected as a string array. Only a first element exactly equal
                // to "True" shows alerts, so ["True"] gives true, while ["true"], an empty array,
                // null or any non-array gives false.
                return refreshCommand ??= new Command<object>(async (param) =>
                {
                    if (IsCommandExecuting) return;

                    IsCommandExecuting = true;
                    try
                    {

                        string[] args = param as string[];
                        bool showAlert = args?.FirstOrDefault() == "True";

                        IsRefreshing = true;

                        // Online, the load is called directly with true as its first argument,
                        // bypassing the IsBusy guard. Offline, it goes through LoadOperatingItems,
                        // which passes true for the alert.
                        if(NetStatusHelper.IsConnected)
                        {
                            await LoadEventInfoAsync(true, false, true, false, showAlert); 
                            IsOperatingInformationVisible = OperatingInformationItemViewModels?.Any() ?? false;
                        }
                        else
                        {
                            await LoadOperatingItems();
                        }
                        
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex, GetType().ToString());
                    }
                    finally
                    {
                        // Both flags are reset in finally so the refresh indicator and the command
                        // guard clear even after errors.
                        IsCommandExecuting = false;
                        IsRefreshing = false;
                    }

                });

            }
        }

        public bool IsCommandExecuting
        {
            get => isCommandExecuting;
            // The setter is private, so only the commands in this class toggle the guard.
            private set
            {
                if (isCommandExecuting == value) return;
                isCommandExecuting = value;
                OnPropertyChanged();
            }
        }

        private bool isRefreshing;
        public bool IsRefreshing
        {
            get => isRefreshing;
            set
            {
                if (isRefreshing == value) return;
                isRefreshing = value;
                OnPropertyChanged();
            }
        }

        private bool isOperatingInformationVisible;
        public bool IsOperatingInformationVisible
        {
            get => isOperatingInformationVisible;
            set
            {
                if (isOperatingInformationVisible == value) return;
                isOperatingInformationVisible = value;
                OnPropertyChanged();
            }
        }

        private bool isOperatingInformationDisplayed;
        public bool IsOperatingInformationDisplayed
        {
            get => isOperatingInformationDisplayed;
            set
            {
                if (isOperatingInformationDisplayed == value) return;
                isOperatingInformationDisplayed = value;
                OnPropertyChanged();
            }
        }

        private readonly IOperatingInfoService _operatingInfoService;
        private readonly IGetErrorReportService _errorReportService;
    }
}
