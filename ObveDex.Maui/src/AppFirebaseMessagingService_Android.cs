/*
 * Two Firebase messaging services. The first sends each new registration token to a resolved
 * IGetNotificationTopicsService, along with the Android device type and the device model. The
 * second checks stored subscriptions before handling anything. It continues only when at least one
 * subscription has IsLocalNetArea set, or when the stored list is empty. Accepted messages become
 * a PushMessage, are filtered by the stored NotificationSettings, and are posted as a notification
 * plus a group summary. Tapping the notification opens MainActivity with type, id and groupheader
 * extras, which MainActivity reads back. Database and storage loads are awaited synchronously on
 * the calling thread.
 */
using Android.Content;
using Firebase.Messaging;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models;
using ObveDex.Core.Models.AppItems;
using DeviceType = ObveDex.Core.Models.Enums.DeviceType;
using ObveDex.Maui.Helpers;
using static Android.OS.Bundle;
using Application = Android.App.Application;
using AndroidX.Core.App;
using ObveDex.Core;
using System.Text.Json;

namespace ObveDex.Maui;

[Service(Enabled = true, Exported = false, DirectBootAware = true)]
[IntentFilter(["com.google.firebase.INSTANCE_ID_EVENT"])]
public class AppFirebaseIIDService_Droid : FirebaseMessagingService
{
    public override void OnNewToken(string p0)
    {
        base.OnNewToken(p0);
        SendTokenToBackend(p0);
    }

    private void SendTokenToBackend(string token)
    {
        DependencyResolver.Resolve<IGetNotificationTopicsService>().SendDeviceInfo(token, DeviceType.Android, DeviceInfo.Model);
    }
}

[Service(Enabled = true, Exported = true, DirectBootAware = true)]
[IntentFilter(["com.google.firebase.MESSAGING_EVENT"])]
public class AppFirebaseMessagingService_Droid : FirebaseMessagingService
{
    int messageId = 0;

    /// <summary>
    /// When the subscription check fails, base.HandleIntent is skipped, so the base class never
    /// dispatches this intent and OnMessageReceived is not reached for it.
    /// </summary>
    public override void HandleIntent(Android.Content.Intent intent)
    {
        var subscriptions = GetSubscriptions().GetAwaiter().GetResult();

        // A null list fails both comparisons and blocks the message; an empty list passes through
        // the second comparison.
        if(subscriptions?.Any(x => x.IsLocalNetArea) == true 
            || subscriptions?.Any() == false)
        {
            base.HandleIntent(intent);
        }
    }

    public override void OnMessageReceived(RemoteMessage message)
    {
        base.OnMessageReceived(message);
        // The same check is repeated after the base call. This load sits outside the try below, so
        // its exceptions are not caught there.
        List<SubscriptionItem>? subscriptions = GetSubscriptions().GetAwaiter().GetResult();

        if (subscriptions?.Any(x => x.IsLocalNetArea) == true
            || subscriptions?.Any() == false)
        {
            try
            {
                NotificationSettingItem? settings = GetNotificationSettings().GetAwaiter().GetResult();
                var pushMessage = PushMessage.GetPushMessage(message.Data, message.From);

                if (pushMessage is not null)
                {
                    // A null settings object, or a flag that is not false, allows the
                    // notification. For example, with no stored NotificationSettings, every
                    // Driftmeddelanden message is shown. Message types other than the two checked
                    // here produce no notification.
                    if ((pushMessage.MessageType.Equals(PushMessageType.Driftmeddelanden.ToString()) && settings?.IsOperatingInfoOn != false))
                    {
                        // Only send notification when the user has not selected the block setting
                        SendNotification(pushMessage);
                    }
                    else if ((pushMessage.MessageType.Equals(PushMessageType.Bevakning.ToString()) && settings?.IsMonitorOn != false))
                    {
                        // Only send notification when the user has not selected the block setting
                        SendNotification(pushMessage);
                    }
                    settings = null;
                    pushMessage = null;
                }
            }
            catch (Exception ex)
            {
                // Parse, settings-load and notification failures are printed and swallowed, so one
                // bad message does not escape this handler.
                ex.Print();
            }
        }
    }

    private async Task<List<SubscriptionItem>?> GetSubscriptions()
    {
        var subscriptions = await DatabaseRepository.Current.LoadAllAsync<SubscriptionItem>();
        // A null result from the repository stays null, and the callers' check then rejects the
        // message.
        return subscriptions?.ToList();
    }

    private async Task<NotificationSettingItem?> GetNotificationSettings()
    {
        var settings = await StorageRepository.Current.LoadAsync<NotificationSettingItem>("NotificationSettings");
        return settings;
    }

    private void SendNotification(PushMessage message)
    {
        // The random value becomes the PendingIntent request code, so each notification's tap
        // intent is distinct from earlier ones.
        messageId = new Random().Next();

        var intent = new Intent(Application.Context, typeof(MainActivity));

        intent.PutExtra("type", message.MessageType);
        intent.PutExtra("id", message.Id);
        intent.PutExtra("groupheader", message.GroupHeader);

        // On API 31 (S) and later, a mutability flag must be given, so Immutable is added; earlier
        // versions get OneShot only.
        var pendingIntentFlags = ((int)Android.OS.Build.VERSION.SdkInt >= (int)Android.OS.BuildVersionCodes.S)
            ? (Android.App.PendingIntentFlags.OneShot | Android.App.PendingIntentFlags.Immutable)
            : Android.App.PendingIntentFlags.OneShot;
        var pendingIntent = Android.App.PendingIntent.GetActivity(Application.Context, messageId, intent, pendingIntentFlags);

        var notificationManager = Android.App.NotificationManager.FromContext(Application.Context);

        // The expanded text is Subtitle alone when Message is blank; otherwise it is Subtitle, a
        // newline, then Message. The collapsed text stays Subtitle.
        var messageString = string.IsNullOrWhiteSpace(message.Message) ? message.Subtitle : message.Subtitle + "\n" + message.Message;

        // The channel id is the message type, which matches the channels that MainActivity creates
        // for Driftmeddelanden and Bevakning.
        var notificationBuilder = new NotificationCompat.Builder(Application.Context, message.MessageType)
            .SetContentIntent(pendingIntent)
            .SetContentTitle(message.Title)
            .SetContentText(message.Subtitle)
            .SetSubText(message.GroupHeader)
            .SetBadgeIconType(NotificationCompat.BadgeIconSmall)
            .SetDefaults(NotificationCompat.DefaultSound | NotificationCompat.DefaultVibrate)
            .SetAutoCancel(true)
            .SetPriority(NotificationCompat.PriorityDefault)
            .SetGroup(message.GroupHeader)
            .SetStyle(new NotificationCompat.BigTextStyle().BigText(messageString));

        // The group summary has no content intent, so only the individual notification opens the
        // app with extras.
        var groupNotificationBuilder = new NotificationCompat.Builder(Application.Context, message.MessageType)
            .SetContentTitle(message.Title)
            .SetContentText(message.Subtitle)
            .SetSubText(message.GroupHeader)
            .SetAutoCancel(true)
            .SetPriority(NotificationCompat.PriorityDefault)
            .SetGroup(message.GroupHeader)
            .SetGroupSummary(true);

        notificationBuilder.SetSmallIcon(Resource.Drawable.notification_icon);
        groupNotificationBuilder.SetSmallIcon(Resource.Drawable.notification_icon);

        Random rnd = new Random();
        // A random id from 3 to 999999998 gives each individual notification its own slot, so it
        // does not replace earlier ones.
        int notificationId = rnd.Next(3, 999999999);

        int pushId;

        // For Bevakning, a numeric Id such as "42" becomes 42, and a non-numeric Id falls back to
        // messageId. Other types use the integer value of PushMessageType.
        if (message.MessageType.Equals("Bevakning"))
        {
            if (!int.TryParse(message.Id, out pushId))
                pushId = messageId;
        }
        else
        {
            pushId = (int)message.PushMessageType;
        }

        notificationManager.Notify(notificationId, notificationBuilder.Build());
        // The summary is keyed by GroupHeader as tag and pushId, so a later message with the same
        // pair replaces the summary instead of adding another.
        notificationManager.Notify(message.GroupHeader, pushId, groupNotificationBuilder.Build());
    }
}
