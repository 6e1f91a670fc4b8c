/*
 * The app as a customer meets it in the tests of the home, usage, graph, home-profile, advice and spot-price
 * jobs: started from MauiProgram.CreateMauiApp() (AppPlatformSetup), logged in through its own login service
 * against the backend stand-in, a facility chosen; its pages and view models come from its own services.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Maui.Controls.CustomPopups;

namespace ObveDex.Tests;

public static class AppSession
{
    static readonly Lazy<Phone.UiThread> ui = new(() =>
    {
        var thread = new Phone.UiThread();
        thread.Start();
        return thread;
    });

    /// <summary>Runs a test's steps as the phone runs the app's work: in turn on one UI thread, awaits coming back to it.</summary>
    public static Task OnUiThread(Func<Task> steps) => ui.Value.Invoke(steps);

    /// <summary>Logs in (the what's-new cards already seen) and chooses the facility.</summary>
    public static async Task<SubscriptionItem> LoginAsync(string facility = "Villa Björkvägen", string username = "anna.lindqvist", string password = "Sommar2024")
    {
        AppPlatformSetup.WaitUntilQuiet();
        Assert.True(await Get<ILoginService>().LoginAsync(username, password));
        await Get<IAppSettingsService>().SetAppVersion(AppInfo.VersionString);
        var chosen = (await Get<ISubscriptionService>().GetSubscriptionsAsync()).Single(x => x.Name == facility);
        Get<ISubscriptionService>().SetCurrentSubscription(chosen);
        return chosen;
    }

    public static T Get<T>() => IPlatformApplication.Current.Services.GetRequiredService<T>();

    /// <summary>Waits for what the app does after a touch, as a person waits for the screen.</summary>
    public static async Task Until(Func<bool> done)
    {
        for (var i = 0; i < 300 && !done(); i++)
            await Task.Delay(50);
        Assert.True(done(), "the screen did not settle");
    }

    /// <summary>The buttons of the popup once it opens.</summary>
    public static async Task<StandardPopupViewModel> PopupAsync()
    {
        await Until(() => CommunityToolkit.Maui.Views.Popup.Shown.LastOrDefault() is ContentPage { Content: StandardPopup });
        return (StandardPopupViewModel)((ContentPage)CommunityToolkit.Maui.Views.Popup.Shown.Last()).Content.BindingContext;
    }
}
