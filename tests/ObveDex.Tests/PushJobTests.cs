/*
 * Tests push notification handling on the shared logged-in app. The first test stores what a
 * tapped notification leaves in Preferences and sends the matching messenger message, then expects
 * navigation to the internal home and a switch of the current facility. The second test fetches
 * the Firebase token and expects the backend to delete that token's device info, which shows that
 * login registered it. Each test's cleanup restores the state later tests rely on.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Storage;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models;
using ObveDex.Core.Services;
using ObveDex.Maui.ViewModels;
using Plugin.Firebase.CloudMessaging;

namespace ObveDex.Tests;

/// <summary>Job: push notifications. The Android host (MainActivity, the Firebase messaging service) is not built here:
/// what it hands the app (the tapped notification's extras and message, the device token) is given as it gives it.</summary>
[Collection("Logged-in app")]
public class PushJobTests(LoggedInApp app)
{
    /// <summary>
    /// Each row starts on the facility the notification does not point to, so the switch to the
    /// after facility can only come from handling the message.
    /// </summary>
    [Theory]
    [InlineData(PushMessageType.Bevakning, "735999100000023456", "Villa Björkvägen", "Sommarstuga Kusten")]
    [InlineData(PushMessageType.Driftmeddelanden, "31", "Sommarstuga Kusten", "Villa Björkvägen")]
    public void A_tapped_notification_leads_to_the_home_page_of_its_facility(PushMessageType type, string id, string before, string after)
    {
        app.Facility(before);
        using var shell = new AppTestShell();
        var reached = new List<string>();
        // Collecting every location, not only the last, lets the assertion find the home page even
        // when it is not the final stop.
        shell.Shell.Navigated += (_, e) => reached.Add(e.Current.Location.OriginalString);
        var login = app.Get<LoginViewModel>();
        login.SubscribeToNotifications();
        try
        {
            // As MainActivity.HandleIntent does with a tapped notification.
            Preferences.Set("messageId", id);
            Preferences.Set("messageType", type.ToString());
            Preferences.Set("notificationTapped", true);
            app.Run(() =>
            {
                if (type == PushMessageType.Bevakning)
                    WeakReferenceMessenger.Default.Send(new MonitorNotificationMessage(id));
                else
                    WeakReferenceMessenger.Default.Send(new OperatingInfoNotificationMessage(id));
            });

            Assert.Contains("//HomeInternal/HomePage", reached);
            Assert.Equal(after, app.Get<ISubscriptionService>().CurrentSubscription.Name);
        }
        finally
        {
            // Undoes the subscription, the facility and the stored keys so later tests in the
            // collection start from Villa Björkvägen with no tapped notification.
            login.UnsubscribeToNotifications();
            app.Facility("Villa Björkvägen");
            foreach (var key in new[] { "messageId", "messageType", "notificationTapped" })
                Preferences.Remove(key);
        }
    }

    [Fact]
    public async Task The_device_token_is_registered_with_the_backend_at_login()
    {
        var token = await CrossFirebaseCloudMessaging.Current.GetTokenAsync();

        Assert.True(await app.Get<IGetNotificationTopicsService>().DeleteDeviceInfo(token));
    }
}
