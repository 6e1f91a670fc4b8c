/*
 * Holds one shared instance that carries the type and id from a notification launch and raises an
 * event asking listeners to open the operating-information page.
 */
using System;

namespace ObveDex.Maui
{
    public class NotificationLauncherService
    {
        static Lazy<NotificationLauncherService> implementation = new Lazy<NotificationLauncherService>(() => Create(), true);

        public static NotificationLauncherService Current
        {
            get
            {
                if (implementation?.Value == null)
                {
                    implementation = new Lazy<NotificationLauncherService>(() => Create(), true);
                }

                return implementation.Value;
            }
        }

        static NotificationLauncherService Create()
        {
            return new NotificationLauncherService();
        }

        public event EventHandler NavigateToOperatingInfoPageEvent;

        public void NavigateToOperatingInfoPage()
        {
            // The event args are null, and with no subscribers the request is dropped.
            NavigateToOperatingInfoPageEvent?.Invoke(this, null);
        }

        /// <summary>
        /// True only when both values are null or empty; one set value makes it non-empty.
        /// </summary>
        public bool IsEmpty => string.IsNullOrEmpty(LaunchType) && string.IsNullOrEmpty(LaunchId);

        public string LaunchType { get; set; }
        public string LaunchId { get; set; }
    }
}
