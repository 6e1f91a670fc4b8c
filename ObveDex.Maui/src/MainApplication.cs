/*
 * Android application entry point. It builds the MAUI app through MauiProgram.CreateMauiApp.
 * StartActivity strips the LaunchAdjacent flag on API 24 (N) and later before passing the intent
 * to the base call. OnCreate and OnTerminate only call their base methods. The
 * activity-lifecycle-named methods have empty bodies, and nothing in this class registers them.
 */
using Android.Runtime;
using Microsoft.Maui;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Maps.Handlers;
using Microsoft.Maui.Storage;

namespace ObveDex.Maui;

[Application]
public class MainApplication : MauiApplication
{
    public MainApplication(IntPtr handle, JniHandleOwnership ownership)
        : base(handle, ownership)
    {
    }

    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();

    public override void OnCreate()
    {
        base.OnCreate();
    }

    public override void OnTerminate()
    {
        base.OnTerminate();
    }

    public override void StartActivity(Android.Content.Intent intent)
    {
        if ((int)Android.OS.Build.VERSION.SdkInt >= (int)Android.OS.BuildVersionCodes.N)
            intent.RemoveFlags(Android.Content.ActivityFlags.LaunchAdjacent);

        // Apparently Maui does not implement the Instance.StartActivity Method hence this call to the base's one
        base.StartActivity(intent);
    }

    public void OnActivityCreated(Android.App.Activity activity, Android.OS.Bundle savedInstanceState)
    {

    }

    public void OnActivityDestroyed(Android.App.Activity activity)
    {

    }

    public void OnActivityPaused(Android.App.Activity activity)
    {

    }

    public void OnActivityResumed(Android.App.Activity activity)
    {

    }

    public void OnActivitySaveInstanceState(Android.App.Activity activity, Android.OS.Bundle outState)
    {

    }

    public void OnActivityStarted(Android.App.Activity activity)
    {

    }

    public void OnActivityStopped(Android.App.Activity activity)
    {

    }
}
