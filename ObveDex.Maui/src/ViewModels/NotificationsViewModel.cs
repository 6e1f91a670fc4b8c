/*
 * Loads the device-wide push permission and the stored operating-information notification setting
 * when the page appears, and exposes both as bindable flags with a derived switch color and help
 * text. Two commands save the setting for the "Driftinfo" topic through SaveNotificationValue.
 * That method caches the settings item, persists it through the notification service and rolls the
 * flag back when saving fails. IsBusy keeps the commands from overlapping. When push is off, the
 * on-command shows a popup offering to open the system settings instead of saving.
 */
using System.Windows.Input;
using CommunityToolkit.Maui.Views;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core;

using ObveDex.Maui.Controls.CustomPopups;
using ObveDex.Maui.Helpers;
using ObveDex.Maui.Resources;

namespace ObveDex.Maui.ViewModels;

public class NotificationsViewModel : BaseViewModel
{
    /// <summary>
    /// Command instances are created on first access of the matching property and reused after
    /// that.
    /// </summary>
    private ICommand? setOperatingInfoOffToogled;
    private ICommand? setOperatingInfoOnToogled;
    private readonly INotificationService _notificationService;
    private readonly INotificationHelper _notificationHelper;
    /// <summary>
    /// Settings item shared by OnAppearing and SaveNotificationValue; once loaded it is reused, so
    /// every later save sends back this same cached copy.
    /// </summary>
    private NotificationSettingItem? notificationSettingItem;
    private bool _isOperatingInformationEnabled = false;
    /// <summary>
    /// Starts true, so until OnAppearing finishes the help text reports the switch state rather
    /// than the disabled-push message.
    /// </summary>
    private bool _isPushEnabled = true;

    public NotificationsViewModel(INotificationService notificationService, INotificationHelper notificationHelper)
    {
        _notificationService = notificationService;
        _notificationHelper = notificationHelper;
    }

    public override async void OnAppearing()
    {
        try
        {
            base.OnAppearing();

            // IsGlobalNotificationEnabled turns its own failures into false, so a broken
            // permission check shows the disabled-push text instead of reaching the catch below.
            IsPushEnabled = await IsGlobalNotificationEnabled();

            notificationSettingItem = await _notificationService.GetNotificationValues();
            // A null result leaves the switch at its current value.
            if (notificationSettingItem != null)
            {
                IsOperatingInformationEnabled = notificationSettingItem.IsOperatingInfoOn;
            }
        }
        catch (Exception ex)
        {
            ShowExceptionDialog(ex, true);
        }
    }

    public ICommand SetOperatingInfoOffToogled => setOperatingInfoOffToogled ??=
        new Command(async param =>
        {
            // A second tap while a save runs is ignored; finally clears IsBusy even when the save
            // throws.
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;

                string operatingInfoTopic = "Driftinfo";

                // This path does not check push permission, so turning the setting off is saved
                // either way.
                await SaveNotificationValue(operatingInfoTopic, false);
            }
            catch (Exception ex)
            {
                ShowExceptionDialog(ex, true);
            }
            finally
            {
                IsBusy = false;
            }
        });
    public ICommand SetOperatingInfoOnToogled => setOperatingInfoOnToogled ??=
        new Command(async param =>
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;

                string operatingInfoTopic = "Driftinfo";

                // Permission is read again on every toggle, so a change made in system settings
                // after the page appeared is picked up.
                IsPushEnabled = await IsGlobalNotificationEnabled();
                if (IsPushEnabled)
                {
                    // Saves whatever the bound switch currently shows: if the binding already set
                    // it true, true is saved, otherwise false.
                    if (IsOperatingInformationEnabled)
                    {
                        await SaveNotificationValue(operatingInfoTopic, true);
                    }
                    else
                    {
                        await SaveNotificationValue(operatingInfoTopic, false);
                    }
                }
                else
                {
                    var popup = new StandardPopup(
                        "Tillåt notiser i inställningar.",
                        Strings.Notifications_Pushsetting_Disabled,
                        "Gå till inställningar",
                        "Avbryt");

                    // accepted is true only for a boxed true result; a false or null result, such
                    // as a cancel or dismissal, skips opening settings.
                    var accepted = await Application.Current?.MainPage?.ShowPopupAsync(popup);
                    if (accepted is true)
                    {
                        // Resolved from DependencyResolver at call time rather than injected
                        // through the constructor.
                        var settingsService = DependencyResolver.Resolve<ISettingsService>();
                        settingsService.OpenSettings();
                    }

                    // Need to set back this so a new change is fired when we change the setting
                    IsOperatingInformationEnabled = false;
                }
            }
            catch (Exception ex)
            {
                ShowExceptionDialog(ex, true);
            }
            finally
            {
                IsBusy = false;
            }
        });

    /// <summary>
    /// Returns the helper's answer; on an exception it logs and returns false, so callers treat an
    /// error like disabled push.
    /// </summary>
    private async Task<bool> IsGlobalNotificationEnabled()
    {
        try
        {
            var isPushEnabled = await _notificationHelper.IsNotificationsEnabled();
            return isPushEnabled;
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, GetType().ToString());
        }

        return false;
    }

    /// <summary>
    /// Loads the settings only when nothing is cached; if they are still null, nothing is saved and
    /// the flag is set to the opposite of the request, e.g. asking for true leaves the switch
    /// showing false.
    /// </summary>
    private async Task SaveNotificationValue(string topic, bool isEnabled)
    {
        notificationSettingItem ??= await _notificationService.GetNotificationValues();
        if (notificationSettingItem == null)
        {
            IsOperatingInformationEnabled = !isEnabled;
            return;
        }

        // The cached item is updated before saving so the service receives the new value; on
        // failure both the item and the flag are reset to !isEnabled, keeping cache and UI in
        // step.
        notificationSettingItem.IsOperatingInfoOn = isEnabled;

        var result = await _notificationService.SaveNotificationSettings(topic, isEnabled, notificationSettingItem);
        if (result)
        {
            IsOperatingInformationEnabled = isEnabled;
        }
        else
        {
            IsOperatingInformationEnabled = !isEnabled;
            notificationSettingItem.IsOperatingInfoOn = !isEnabled;
            // The failure is only logged, so the calling command's catch and error dialog are not
            // reached.
            Logger.LogException(new Exception("Kunde inte spara värdet för driftinfo push till " + isEnabled), GetType().ToString());
        }
    }

    public bool IsOperatingInformationEnabled
    {
        get
        {
            return _isOperatingInformationEnabled;
        }

        set
        {
            // An equal value returns early and raises no notifications at all.
            if (_isOperatingInformationEnabled == value)
                return;

            _isOperatingInformationEnabled = value;
            // SwitchColor and the help text are computed from this flag, so their notifications
            // are raised with it.
            OnPropertyChanged(nameof(SwitchColor));
            OnPropertyChanged(nameof(HelpTextOperatingNotificationSwitch));
            OnPropertyChanged(nameof(IsOperatingInformationEnabled));
        }
    }

    /// <summary>
    /// Color string picked from the flag alone; it refreshes through the notification raised in the
    /// IsOperatingInformationEnabled setter.
    /// </summary>
    public string SwitchColor => IsOperatingInformationEnabled ? "#702082" : "#F3F3F3";

    public bool IsPushEnabled
    {
        get
        {
            return _isPushEnabled;
        }

        set
        {
            if (_isPushEnabled == value)
                return;
            _isPushEnabled = value;

            OnPropertyChanged(nameof(HelpTextOperatingNotificationSwitch));
            OnPropertyChanged(nameof(IsPushEnabled));
        }
    }


    public string HelpTextOperatingNotificationSwitch
    {
        get
        {
            // Disabled push takes priority over the switch: with push false and the switch true,
            // the first message is still returned.
            if (!IsPushEnabled)
                return "Driftinfo. Notiser kan inte tas emot förrän globala inställningen är påslagen.";

            if (IsOperatingInformationEnabled)
                return "Driftinfo. Switch. Notiser för driftinfo är påslagen.";

            return "Driftinfo. Switch. Notiser för driftinfo är avslagen.";
        }
    }
}
