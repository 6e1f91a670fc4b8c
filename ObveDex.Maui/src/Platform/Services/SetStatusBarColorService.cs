/*
 * Offers dark and light status-bar theme calls that each queue work on the main thread, check for
 * API level 23 or higher and swallow any exception.
 */
#if ANDROID
using Android.OS;
#endif
using ObveDex.Core.Interfaces.Services;

namespace ObveDex.Maui.Platform.Services
{
    public class SetStatusBarColorService : ISetStatusBarColorService
    {
        public void SetDarkTheme()
        {
            // BeginInvokeOnMainThread returns at once; the lambda runs later on the UI thread, so
            // callers cannot observe when it finishes.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
#if ANDROID
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.M) // Api level 23
                    {

                    }
#endif
                }
                catch (System.Exception)
                {
                }
            });
        }

        public void SetLightTheme()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {

#if ANDROID
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.M) // Api level 23
                    {

                    }
#endif
                }
                catch (System.Exception)
                {
                }
            });
        }
    }
}
