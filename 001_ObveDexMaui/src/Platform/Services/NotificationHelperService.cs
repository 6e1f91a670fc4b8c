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
            return Permissions.CheckStatusAsync<Permissions.PostNotifications>().ContinueWith(status => status.Result == PermissionStatus.Granted);
#endif
        }
    }
}
