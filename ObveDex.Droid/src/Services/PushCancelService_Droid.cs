/*
 * Removes every notification this app has posted from the system tray through the notification
 * manager.
 */
using Android.App;
using ObveDex.Services;

namespace ObveDex.Droid.Services
{
    public class PushCancelService_Droid : IPushCancel
    {
        public void CancelPush()
        {
            var notificationManager = NotificationManager.FromContext(Application.Context);
            notificationManager.CancelAll();
        }
    }
}
