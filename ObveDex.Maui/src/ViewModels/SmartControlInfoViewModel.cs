/*
 * Backs a smart-control info screen. On appearing it loads the smart-control connection status for
 * the current subscription's services. It also exposes four commands that either navigate within
 * the Shell or open a web page in the browser. All four commands share one IsCommandExecuting
 * flag, so a tap on any of them is ignored while another command's async work is still running.
 * The add-device command branches on the loaded status, so the status should be loaded before that
 * command is used.
 */
using CommunityToolkit.Maui.Views;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.Enums;
using ObveDex.Maui.Controls.CustomPopups;
using System.Diagnostics;
using System.Windows.Input;

namespace ObveDex.Maui.ViewModels
{
    public class SmartControlInfoViewModel : BaseViewModel
    {
        readonly ISmartControlService _smartControlService;
        public SmartControlInfoViewModel(ISmartControlService smartControlService)
        {
            _smartControlService = smartControlService;
        }

        /// <summary>
        /// This is async void because it overrides a void lifecycle method. The caller cannot
        /// observe exceptions from it, so the local try/catch is the only place load failures get
        /// handled.
        /// </summary>
        public override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                await GetSmartControlStatus(true);
            }
            catch (Exception ex)
            {
                ShowExceptionDialog(ex, true);
            }
        }

        ICommand openAddDeviceCommand;
        ICommand openEventsCommand;
        ICommand readMoreOnLannozaCommand;
        ICommand openSupportedDevicesCommand;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SIConnectStatusType smartControlStatus;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isCommandExecuting = false;

        /// <summary>
        /// The result goes through the SmartControlStatus setter, which raises a change
        /// notification only when the value actually differs.
        /// </summary>
        public async Task GetSmartControlStatus(bool showConnectionAlert = true)
        {
            SmartControlStatus = await ExecuteRequestWithTryCatch(() => _smartControlService.GetServiceConnectStatusAsync(SubscriptionService.CurrentSubscription.Services), showConnectionAlert, false);
        }

        /// <summary>
        /// The command is built on first access and cached in its field, so bindings always get the
        /// same instance.
        /// </summary>
        public ICommand OpenAddDeviceCommand => openAddDeviceCommand ?? (openAddDeviceCommand = new Command(async () =>
        {
            // This check-then-set runs on the thread that invokes the command. It blocks re-entry
            // into this command and into every other command on this view model until the finally
            // clears the flag.
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;

            try
            {
                // Only the NotApproved status triggers the consent popup. Every other status
                // navigates straight to the add-device page.
                if (SmartControlStatus.Equals(SIConnectStatusType.NotApproved))
                {
                    var popup = new StandardPopup("Godkännande av särskilda villkor", "Genom att ansluta dina enheter samtycker du till att nödvändiga personuppgifter delas med tredje part, i syfte att styra din elförbrukning.\n\nSärskilda avtalsvillkor vid försäljning av el till konsument, punkt 6.4 tillämpas även på dessa personuppgifter.", "Jag godkänner villkoren", "Avbryt");
                    var accepted = await Microsoft.Maui.Controls.Application.Current.MainPage?.ShowPopupAsync(popup);

                    // A null popup result returns without action. A false result (the decline
                    // button) skips the inner block, so nothing happens.
                    if (accepted is null) return;   //do nothing
                    if ((bool)accepted)
                    {
                        try
                        {
                            var isSaved = await ExecuteRequestWithTryCatch(() => _smartControlService.SetServiceConsentviceAsync(SubscriptionService.CurrentSubscription.Services, true), true);

                            // Both an explicit false and a null result from the consent request
                            // count as failure, and navigation is skipped.
                            if (isSaved is false || isSaved is null)
                            {
                                ShowAlert("Något gick fel, var vänlig att testa igen senare.", "Kunde inte godkänna villkor");
                                return;
                            }

                            // This wraps Shell navigation so it runs on the UI thread, whichever
                            // thread the command resumes on after the earlier awaits.
                            await MainThread.InvokeOnMainThreadAsync(async () =>
                            {
                                await Shell.Current.GoToAsync("AddDevicePage");
                            });

                        }
                        catch (Exception ex)
                        {
                            // A failure here is logged and shown with the same alert as a failed
                            // save. The exception does not escape, and the outer finally still
                            // clears the flag.
                            Logger.LogException(ex, GetType().ToString());
                            ShowAlert("Något gick fel, var vänlig att testa igen senare.", "Kunde inte godkänna villkor");
                        }
                    }
                }
                else
                {
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await Shell.Current.GoToAsync("AddDevicePage");
                    });
                }
            }
            finally
            {
                // Because the flag is cleared in a finally block, early returns and exceptions
                // both release it. Otherwise all four commands would stay disabled.
                IsCommandExecuting = false;
            }
        }));

        public ICommand OpenEventsCommand => openEventsCommand ?? (openEventsCommand = new Command(async () =>
        {
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;

            try
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Shell.Current.GoToAsync("Events");
                });
            }
            finally
            {
                IsCommandExecuting = false;
            }
        }));

        /// <summary>
        /// Open the web page for smart control information
        /// </summary>
        public ICommand ReadMoreOnLannozaCommand => readMoreOnLannozaCommand ?? (readMoreOnLannozaCommand = new Command(async () =>
        {
            // This uses the same shared guard, so opening the browser page also blocks the other
            // commands until the call completes.
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;

            try
            {
                await Microsoft.Maui.ApplicationModel.Browser.OpenAsync("https://www.energy-provider.example/privat/elavtal/smart-styrning/");
            }
            finally
            {
                IsCommandExecuting = false;
            }
        }));

        public ICommand OpenSupportedDevicesCommand => openSupportedDevicesCommand ?? (openSupportedDevicesCommand = new Command(async () =>
        {
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;

            try
            {
                await Microsoft.Maui.ApplicationModel.Browser.OpenAsync("https://www.energy-provider.example/smartstyrning/enheter/?simple=true");
            }
            finally
            {
                IsCommandExecuting = false;
            }
        }));

        public SIConnectStatusType SmartControlStatus { get => smartControlStatus;
            private set
            {
                // The equality check stops redundant PropertyChanged events when the status is
                // reloaded with the same value.
                if (smartControlStatus == value) return;
                smartControlStatus = value;
                OnPropertyChanged(nameof(SmartControlStatus));
            }
        }

        public bool IsCommandExecuting { get => isCommandExecuting;
            private set
            {
                // The early return means bindings are notified only on real transitions between
                // busy and idle.
                if (isCommandExecuting == value) return;
                isCommandExecuting = value;
                OnPropertyChanged(nameof(IsCommandExecuting));
            }
        }
    }
}
