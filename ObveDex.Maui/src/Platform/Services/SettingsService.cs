/*
 * Detects whether the e-ID app is installed and opens the system app-details settings screen for a
 * fixed package.
 */
#if ANDROID
using Android.Content;
using Android.Content.PM;
#endif
using ObveDex.Core.Interfaces.Services;

namespace ObveDex.Maui.Platform.Services
{
    public class SettingsService : ISettingsService
    {
        public bool CanOpenBankId()
        {
#if ANDROID
            const string bankIdPackageName = "com.bankid.bus";

            try
            {
                // GetPackageInfo throws NameNotFoundException when the package is absent; any
                // other failure is also reported as not installed.
                Android.App.Application.Context.PackageManager.GetPackageInfo(bankIdPackageName, 0);
                return true;
            }
            catch (PackageManager.NameNotFoundException)
            {
                return false;
            }
            catch (System.Exception)
            {
                return false;
            }
#else
            return Launcher.Default.CanOpenAsync("bankid:///").GetAwaiter().GetResult();
#endif
        }

        public void OpenSettings()
        {
#if ANDROID
            try
            {
                Intent settingsIntent = new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings);
                // NewTask is required to start an activity from the application context rather
                // than from an activity; any failure is silently ignored.
                settingsIntent.AddFlags(ActivityFlags.NewTask);
                Android.Net.Uri uri = Android.Net.Uri.FromParts("package", "com.lannozas", null);
                settingsIntent.SetData(uri);
                Android.App.Application.Context.StartActivity(settingsIntent);
            }
            catch (System.Exception)
            {
            }
#else
            AppInfo.Current.ShowSettingsUI();
#endif
        }
    }

}
