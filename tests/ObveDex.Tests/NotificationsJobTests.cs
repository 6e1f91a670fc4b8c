/*
 * Checks that the operating-information switch moves the device off and back onto the
 * android_driftinfo topic. The test starts after OnAppearing, with push and operating information
 * both on, and each round also checks that android_bevakning stays subscribed.
 */
using ObveDex.Maui.ViewModels;
using Plugin.Firebase.CloudMessaging;

namespace ObveDex.Tests;

/// <summary>Job: turn push notifications for operating information off and on.</summary>
[Collection("Logged-in app")]
public class NotificationsJobTests(LoggedInApp app)
{
    [Fact]
    public void The_operating_information_switch_unsubscribes_and_subscribes_its_topic()
    {
        // The cast exposes SubscribedTopics so the assertions can read it.
        var topics = (FirebaseCloudMessagingImplementation)CrossFirebaseCloudMessaging.Current;
        var notifications = app.Get<NotificationsViewModel>();
        app.Run(notifications.OnAppearing);
        Assert.True(notifications.IsPushEnabled && notifications.IsOperatingInformationEnabled);
        Assert.Contains("android_driftinfo", topics.SubscribedTopics);

        foreach (var on in new[] { false, true })
        {
            app.Run(() =>
            {
                notifications.IsOperatingInformationEnabled = on; // the switch
                notifications.SetOperatingInfoOnToogled.Execute(null);
            });

            Assert.Equal(on, notifications.IsOperatingInformationEnabled);
            Assert.Equal(on, topics.SubscribedTopics.Contains("android_driftinfo"));
            Assert.Contains("android_bevakning", topics.SubscribedTopics);
        }
    }
}
