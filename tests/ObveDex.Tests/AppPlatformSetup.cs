/*
 * The app as the view-model tests meet it: started once from MauiProgram.CreateMauiApp() through the
 * stand-in phone's platform (stubs/Phone) in this process, without the phone's UI thread (work runs at
 * once on the caller's thread); the alerts the app shows stay open on the phone until closed here.
 */
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using ObveDex.Maui;
using Phone;

namespace ObveDex.Tests;

public static class AppPlatformSetup
{
    static AppPlatformSetup()
    {
        CorePlatformSetup.Init();
        PhonePlatform.UiThread.Invoke(() => PhonePlatform.Start(MauiProgram.CreateMauiApp));
        PhonePlatform.UiThread.WaitUntilSettled(PhonePlatform.Settle);
        CloseAlerts();
    }

    public static void Init() { }

    /// <summary>The window's page: the app's shell.</summary>
    public static Page MainPage => PhonePlatform.Window.Page;

    /// <summary>The alerts open on the phone, as title and message.</summary>
    public static List<(string Title, string Message)> Alerts => PhonePlatform.Dialogs.Select(dialog => (dialog.Title, dialog.Message)).ToList();

    public static void CloseAlerts()
    {
        foreach (var dialog in PhonePlatform.Dialogs)
            dialog.Dismiss();
    }

    /// <summary>The exceptions handed to the app's logger, which reports each to App Center with its message.</summary>
    public static List<Exception> LoggedExceptions => Crashes.TrackedErrors.Where(error => error.Properties?.ContainsKey("message") == true).Select(error => error.Exception).ToList();
}
