/*
 * Removes every notification this app has posted, using the system NotificationManager for the
 * application context.
 */
using ObveDex.Core.Interfaces.Services;

namespace ObveDex.Maui.Platform.Services
{
    public class PushCancelService : IPushCancel
    {
        public PushCancelService()
        {

        }

        public void CancelPush()
        {
#if ANDROID
            Android.App.NotificationManager notificationManager = Android.App.NotificationManager.FromContext(Android.App.Application.Context);
            notificationManager.CancelAll();
#endif
        }

    }
}
