/*
 * Registers the Android implementations of the shared service interfaces in
 * ComponentContainer.Current. Initialize runs the core Bootstrapper registrations first and then
 * this class's own list. The localize and notification-topics services are registered with false,
 * and the other six with true.
 */
using ObveDex.Analytics;
using ObveDex.Core;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Droid.Services.Analytics;

namespace ObveDex.Droid
{
    public class Bootstrapper_Droid
    {
        public static void Initialize()
        {
            // The shared registrations run before the Android-specific ones, so every platform
            // registration below is added after them.
            Bootstrapper.RegisterTypes();

            RegisterTypes();
        }

        private static void RegisterTypes()
        {
            // LocalizeService_Droid
            ComponentContainer.Current.Register<ILocalizeService, LocalizeService_Droid>(false);

            // LocalFileSystemService_Droid
            ComponentContainer.Current.Register<ILocalFileSystemService, LocalFileSystemService_Droid>(true);

            // OpenPdfService_Droid
            ComponentContainer.Current.Register<IOpenPdfService, OpenPdfService_Droid>(true);

            // DialogService_Droid
            ComponentContainer.Current.Register<IDialogService, DialogService_Droid>(true);

            // SetStatusBarColorService_Droid
            ComponentContainer.Current.Register<ISetStatusBarColorService, SetStatusBarColorService_Droid>(true);

            // SettingsService_Droid
            ComponentContainer.Current.Register<ISettingsService, SettingsService_Droid>(true);

            // FirebaseAnalyticsService
            ComponentContainer.Current.Register<IFirebaseAnalyticsService, FirebaseAnalyticsService>(true);

            // NotificationTopicsService_Droid
            ComponentContainer.Current.Register<INotificationTopicsService, NotificationTopicsService_Droid>(false);
        }
    }
}
