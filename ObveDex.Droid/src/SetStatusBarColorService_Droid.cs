/*
 * Switches the current activity's status bar between two themes. The dark variant clears the UI
 * flags so the icons are light, and the light variant sets LightStatusBar so the icons are dark.
 * Each variant also applies its own fixed colour. Both run on the main thread, only on API 23 or
 * later, and any exception is swallowed.
 */
using System;
using Android.OS;
using Android.Views;
using Plugin.CurrentActivity;
using ObveDex.Core.Interfaces.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ObveDex.Droid
{
    public class SetStatusBarColorService_Droid : ISetStatusBarColorService
    {
        public void SetDarkTheme()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // Below API 23 nothing changes and the existing bar is left as it is.
                    if ((int)Build.VERSION.SdkInt >= 23)
                    {
                        var window = GetCurrentWindow();

                        // Zero clears every system UI flag, including LightStatusBar, so the icons
                        // return to their default light appearance.
                        window.DecorView.SystemUiVisibility = 0;
                        window.SetStatusBarColor(Color.FromHex("#702082").ToAndroid());
                    }
                }
                catch (Exception) { }
            });
        }

        public void SetLightTheme()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if ((int)Build.VERSION.SdkInt >= 23)
                    {
                        var window = GetCurrentWindow();

                        window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LightStatusBar;
                        window.SetStatusBarColor(Color.FromHex("#F3F3F3").ToAndroid());
                    }
                }
                catch (Exception) { }
            });
        }

        /// <summary>
        /// SetStatusBarColor only takes effect once TranslucentStatus is cleared and
        /// DrawsSystemBarBackgrounds is set, so both themes call this before setting the colour.
        /// </summary>
        private Window GetCurrentWindow()
        {
            Window window = CrossCurrentActivity.Current.Activity.Window;
            window.ClearFlags(WindowManagerFlags.TranslucentStatus);

            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);

            return window;
        }
    }
}
