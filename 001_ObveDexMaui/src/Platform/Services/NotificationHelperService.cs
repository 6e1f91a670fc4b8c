/*
 * Reports whether the user allows this app to show notifications, asking AndroidX's
 * NotificationManagerCompat for the application context and wrapping the answer in a completed
 * task.
 */
using AndroidX.Core.App;
using Task = System.Threading.Tasks.Task;
using Application = Android.App.Application;
using ObveDex.Core;

namespace ObveDex.Maui.Platform.Services
{
    public class NotificationHelperService : INotificationHelper
    {
        public Task<bool> IsNotificationsEnabled()
        {
            NotificationManagerCompat manager = NotificationManagerCompat.From(Application.Context);
            var res = manager.AreNotificationsEnabled();
            return Task.FromResult(res);
        }
    }
}
