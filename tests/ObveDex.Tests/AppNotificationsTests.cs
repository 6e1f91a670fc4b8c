/*
 * Checks that the operating-information push switch keeps its new value only if the notification
 * service reports the save as done. The fake service answers the settings query with a shared
 * settings item and every other call with the theory's save result. The assertions then compare
 * the switch and that settings item, which move together: both on when the save succeeds, both off
 * when it fails.
 */
using ObveDex.Core;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Tests;

/// <summary>Turning push for operating information on and off.</summary>
public class AppNotificationsTests
{
    [Theory]
    [InlineData(true, true)]
    [InlineData(false, false)]
    public void The_switch_stays_on_only_when_the_setting_is_saved(bool saved, bool on)
    {
        AppPlatformSetup.Init();
        var settings = new NotificationSettingItem { IsOperatingInfoOn = false };
        // Any call other than GetNotificationValues gets `saved` back, so the save's answer alone
        // decides which way the theory goes.
        var vm = new NotificationsViewModel(AppServiceFake<INotificationService>.Create((method, _) =>
            method == nameof(INotificationService.GetNotificationValues) ? settings : saved, out var service),
            AppServiceFake<INotificationHelper>.Create((_, _) => true));
        vm.OnAppearing();

        vm.IsOperatingInformationEnabled = true;
        vm.SetOperatingInfoOnToogled.Execute(null);

        Assert.Equal((on, on), (vm.IsOperatingInformationEnabled, settings.IsOperatingInfoOn));
        // Whatever the save result, the last recorded call carries the topic "Driftinfo" and the
        // value true the switch was set to.
        Assert.Equal(("Driftinfo", true), ((string)service.Calls.Last().Args[0], (bool)service.Calls.Last().Args[1]));
    }
}
