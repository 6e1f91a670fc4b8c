/*
 * The app as the view-model tests meet it: started once from MauiProgram.CreateMauiApp() through the
 * stand-in phone's platform (stubs/Phone) in this process, without the phone's UI thread (work runs at
 * once on the caller's thread); the alerts the app shows stay open on the phone until closed here.
 */
using System.Diagnostics;
using System.Diagnostics.Metrics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using ObveDex.Maui;
using Phone;

namespace ObveDex.Tests;

public static class AppPlatformSetup
{
    static readonly MeterListener requests = new();
    static long inFlight;

    static AppPlatformSetup()
    {
        requests.InstrumentPublished = (instrument, listener) =>
        {
            if (instrument is { Meter.Name: "System.Net.Http", Name: "http.client.active_requests" })
                listener.EnableMeasurementEvents(instrument);
        };
        requests.SetMeasurementEventCallback<long>((_, change, _, _) => Interlocked.Add(ref inFlight, change));
        requests.Start();
        CorePlatformSetup.Init();
        PhonePlatform.UiThread.Invoke(() => PhonePlatform.Start(MauiProgram.CreateMauiApp));
        PhonePlatform.UiThread.WaitUntilSettled(PhonePlatform.Settle);
        CloseAlerts();
    }

    public static void Init() { }

    /// <summary>Waits until no request of this process has been in flight for a moment: what an earlier test set going
    /// (the loads that follow a facility or a login) is done before the next test starts.</summary>
    public static void WaitUntilQuiet()
    {
        var quiet = Stopwatch.StartNew();
        for (var waited = Stopwatch.StartNew(); waited.Elapsed < PhonePlatform.Settle && quiet.ElapsedMilliseconds < 300; Thread.Sleep(10))
            if (Interlocked.Read(ref inFlight) > 0)
                quiet.Restart();
    }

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
