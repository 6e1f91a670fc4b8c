/*
 * The app of AppPlatformSetup (MauiProgram.CreateMauiApp on the stand-in phone's platform, in this process) against a
 * backend stand-in of its own (BackendFixture), with anna.lindqvist logged in through the app's login service and her
 * villa the current facility, what is new in this version seen. The phone's UI thread runs the app's work in turn while
 * these tests run, as on the phone. The app's cached monitors and alerts are cleared before and after; she logs out after,
 * and the view models these tests made stop listening to the app's services.
 */
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using CommunityToolkit.Maui.Views;
using ObveDex.Core;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using Phone;

namespace ObveDex.Tests;

[CollectionDefinition("Logged-in app")]
public class LoggedInAppCollection : ICollectionFixture<LoggedInApp>;

public sealed class LoggedInApp : IDisposable
{
    public BackendFixture Backend { get; } = new();

    readonly bool startsUiThread = !PhonePlatform.UiThread.IsRunning;

    public LoggedInApp()
    {
        AppPlatformSetup.WaitUntilQuiet();
        if (startsUiThread)
            PhonePlatform.UiThread.Start();
        ClearCachedMonitors();
        Assert.True(Task.Run(() => Get<ILoginService>().LoginAsync("anna.lindqvist", "Sommar2024")).Result);
        Task.Run(() => Get<IAppSettingsService>().SetAppVersion(AppInfo.VersionString)).Wait(); // what is new was seen
        Facility("Villa Björkvägen");
    }

    readonly List<object> made = [];

    public T Get<T>()
    {
        var service = IPlatformApplication.Current.Services.GetRequiredService<T>();
        if (service is ObveDex.Maui.ViewModels.BaseViewModel)
            made.Add(service);
        return service;
    }

    /// <summary>Makes the facility of that name the current one, as the facility picker does, and waits until the pages'
    /// view models have loaded it (closing what they report).</summary>
    public SubscriptionItem Facility(string name)
    {
        var facility = Task.Run(() => Get<ISubscriptionService>().GetSubscriptionsAsync()).Result.Single(x => x.Name == name);
        Run(() => Get<ISubscriptionService>().SetCurrentSubscription(facility));
        AppPlatformSetup.CloseAlerts();
        return facility;
    }

    /// <summary>Does what a touch does, on the phone's UI thread, and waits until the app has settled or asks the
    /// person (a new alert or a popup is open), and its requests are done.</summary>
    public void Run(Action touch)
    {
        var alerts = PhonePlatform.Dialogs.Count;
        PhonePlatform.UiThread.Invoke(() => { touch(); return true; });
        PhonePlatform.UiThread.WaitUntilSettled(PhonePlatform.Settle, () => PhonePlatform.Dialogs.Count > alerts || CommunityToolkit.Maui.Views.Popup.Shown.Count > 0);
        AppPlatformSetup.WaitUntilQuiet(); // loads that a facility's change starts run as tasks, beside the UI thread's work
    }

    /// <summary>The popup the app shows on top.</summary>
    public T Popup<T>() where T : Popup => (T)((ContentPage)CommunityToolkit.Maui.Views.Popup.Shown.Last()).Content;

    /// <summary>Answers the popup on top, as its buttons do.</summary>
    public void Answer<T>(bool accept) where T : Popup
    {
        var popup = Popup<T>();
        Run(() => popup.Close(accept));
    }

    /// <summary>What the phone prints (the browser, launcher and dialler) while the touch runs.</summary>
    public string Printed(Action touch)
    {
        var console = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try { Run(touch); }
        finally { Console.SetOut(console); }
        return printed.ToString();
    }

    static void ClearCachedMonitors()
    {
        DatabaseRepository.Current.ClearAsync<MonitorItem>().Wait();
        DatabaseRepository.Current.ClearAsync<MonitorTriggedItem>().Wait();
    }

    public void Dispose()
    {
        foreach (var service in new object[] { Get<ISubscriptionService>(), Get<ISmartControlService>(), Get<IHomePageService>(), Get<ISmartInsightsService>() })
            foreach (var field in service.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(field => typeof(Delegate).IsAssignableFrom(field.FieldType)))
                if (field.GetValue(service) is Delegate handlers)
                    field.SetValue(service, Delegate.Combine(handlers.GetInvocationList().Where(handler => !made.Contains(handler.Target)).ToArray()));
        AppPlatformSetup.CloseAlerts();
        AppPlatformSetup.WaitUntilQuiet();
        Task.Run(() => Get<ILogoutService>().LogoutAsync()).Wait();
        ClearCachedMonitors();
        if (startsUiThread)
            PhonePlatform.UiThread.Stop();
        Backend.Dispose();
    }
}
