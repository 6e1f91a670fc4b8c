/*
 * Reports whether the user allows this app to show notifications, asking AndroidX's
 * NotificationManagerCompat for the application context and wrapping the answer in a completed
 * task.
 */
#if ANDROID
using AndroidX.Core.App;
using Application = Android.App.Application;
#endif
using Task = System.Threading.Tasks.Task;
using ObveDex.Core;

namespace ObveDex.Maui.Platform.Services
{
    public class NotificationHelperService : INotificationHelper
    {
        public Task<bool> IsNotificationsEnabled()
        {
#if ANDROID
            NotificationManagerCompat manager = NotificationManagerCompat.From(Application.Context);
            var res = manager.AreNotificationsEnabled();
            return Task.FromResult(res);
#else
            // The device can show the app's notifications when Firebase messaging can reach it (on iOS that asks the user).
            return Plugin.Firebase.CloudMessaging.CrossFirebaseCloudMessaging.Current.CheckIfValidAsync().ContinueWith(check => check.IsCompletedSuccessfully);
#endif
        }
    }
}
