/*
 * Makes the ScrollView handler create CustomScrollView as the native view, so the scrollable flag
 * applies to every MAUI ScrollView using this handler.
 */
using Android.Content;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using AScrollView = global::Android.Widget.ScrollView;
using Android.Views;

namespace ObveDex.Maui.Platforms.Android
{
    public class CustomScrollViewHandler : ScrollViewHandler
    {
        protected override MauiScrollView CreatePlatformView()
        {
#pragma warning disable CS0618
            var _platformView = new CustomScrollView(new global::Android.Views.ContextThemeWrapper(MauiContext.Context, 2131821664), null, 2130904014) { ClipToOutline = true };
            // FillViewport stretches short content to the full visible height.
            _platformView.FillViewport = true;
            var _view = _platformView;
            return _view;
#pragma warning restore CS0618
        }
    }
}
