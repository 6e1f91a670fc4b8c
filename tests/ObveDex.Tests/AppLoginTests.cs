using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using ObveDex.Core;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Services;
using ObveDex.Maui;
using ObveDex.Maui.ViewModels;
using Phone;

namespace ObveDex.Tests;

/// <summary>Logging in from the login screen (password, BankID on this phone or on another device) and the next start,
/// through the app's own view models and services against the backend stand-in.</summary>
[Collection("Backend")]
public class AppLoginTests : IDisposable
{
    public AppLoginTests(BackendFixture backend) => AppJobs.Start();

    public void Dispose() => AppJobs.Settle();

    [Theory]
    [InlineData("anna.lindqvist", "Sommar2024", "//Login/LoginPage/Subscriptions", null)] // several facilities: choose one
    [InlineData("erik.j", "Vinter2024", "//HomeExternal/HomePageExternal", null)] // one facility outside the own grid
    [InlineData("anna.lindqvist", "fel", "//Login/LoginPage", "Felaktigt användarnamn eller lösenord.")]
    public async Task A_customer_logs_in_with_password_to_the_tabs_of_their_facilities(string username, string password, string location, string refusal)
    {
        var app = (Shell)AppPlatformSetup.MainPage;
        using var shell = new AppTestShell();
        var login = AppJobs.Get<LoginViewModel>();
        login.Username.Value = username;
        login.Password.Value = password;

        Assert.Equal(location, await shell.LocationAfter(() => login.LoginCommand.Execute(null)));

        if (refusal != null)
            Assert.Contains(AppPlatformSetup.Alerts, alert => alert.Title == "Kunde inte logga in" && alert.Message.StartsWith(refusal));
        // An electricity-contract customer's tabs have agreements in place of operating information.
        var external = app.Items.Single(item => item.Route == "HomeExternal");
        Assert.Equal(["Hem", "Användning", "Avtal", "Fakturor", "Konto"], external.Items.Select(tab => tab.Title));
    }

    [Fact]
    public async Task BankID_on_this_phone_opens_the_BankID_app_and_logs_in_as_the_chosen_user_after_a_cancelled_try()
    {
        using var shell = new AppTestShell();
        using var printing = new AppJobs.Printing();
        var login = AppJobs.Get<LoginViewModel>();
        login.LoginBankIdCommand.Execute(null);
        await AppJobs.Until(() => printing.Text.Contains("[launcher]")); // waiting for the BankID app
        login.CancelBankIdCommand.Execute(null);
        await AppJobs.Until(() => login.IsVersionVisible && !login.IsBankIdBusy);

        login.LoginBankIdCommand.Execute(null);
        var users = await AppJobs.Sheet();

        Assert.Equal(2, printing.Text.Split("[launcher] opens https://app.bankid.com/?autostarttoken=").Length - 1);
        Assert.Equal(3, users.Buttons.Count);
        Assert.Equal("//Login/LoginPage/Subscriptions", await shell.LocationAfter(() => users.Press(users.Buttons.First(button => button.StartsWith("Anna Lindqvist")))));
    }

    [Fact]
    public async Task BankID_on_another_device_shows_a_refreshed_QR_code_and_logs_in_as_the_chosen_user_after_a_cancelled_try()
    {
        using var shell = new AppTestShell();
        var login = AppJobs.Get<LoginViewModel>();
        login.DisplayQrCode.Execute(null);
        await AppJobs.Until(() => login.QrCodeImage != null);
        login.CancelBankIdCommand.Execute(null);
        await AppJobs.Until(() => login.IsVersionVisible && !login.IsQrCodeVisible);
        await Task.Delay(500);
        Assert.Empty(shell.Shell.Navigation.ModalStack); // no "not a customer" popup for a cancelled order

        login.DisplayQrCode.Execute(null);
        await AppJobs.Until(() => login.QrCodeImage != null);
        var first = login.QrCodeImage;
        await AppJobs.Until(() => login.QrCodeImage != first);
        var users = await AppJobs.Sheet();

        Assert.Equal("//HomeExternal/HomePageExternal", await shell.LocationAfter(() => users.Press(users.Buttons.First(button => button.StartsWith("Lindqvist Konsult AB")))));
    }

    [Theory]
    [InlineData(false)] // the stored token is renewed
    [InlineData(true)] // the server has forgotten it: the stored username and password log in again
    public async Task The_next_start_lets_the_customer_straight_in_with_the_stored_login(bool forgotten)
    {
        using var shell = new AppTestShell();
        await AppJobs.Get<ILoginService>().LoginAsync("anna.lindqvist", "Sommar2024");
        if (forgotten)
            await SecureRepository.Current.SaveAsync("Token", "okänd");

        Assert.Equal("//Login/LoginPage/Subscriptions", await shell.LocationAfter(AppJobs.Get<LoginViewModel>().OnInitialize));
    }

    [Theory]
    [InlineData(false)] // the session is renewed and the customer stays
    [InlineData(true)] // the session has ended on the server
    public async Task On_resume_a_BankID_session_is_renewed_or_ends_with_a_message(bool ended)
    {
        using var shell = new AppTestShell();
        var bankId = AppJobs.Get<ILoginBankIdService>();
        var order = await bankId.AutostartAuthBankIdAsync();
        await bankId.CheckAuthBankIdAsync(order.BankIdOrderRef);
        var users = (await bankId.CheckAuthBankIdAsync(order.BankIdOrderRef)).Users;
        await bankId.BankIdLoginAsync(users[0].UserId, order.BankIdOrderRef);
        AppJobs.Get<ISubscriptionService>().SetCurrentSubscription(null); // no facility chosen yet: no events to fetch
        if (ended)
            await SecureRepository.Current.SaveAsync("Token", "okänd");
        var expired = ("Tiden har gått ut", "Din sessions har gått ut. Var god försök om igen.");

        PhonePlatform.SleepAndResume();
        await AppJobs.Until(() => AppPlatformSetup.Alerts.Contains(expired), ended ? 10 : 2); // shown once logged out

        Assert.Equal(ended, AppPlatformSetup.Alerts.Contains(expired));
        Assert.Equal(ended, await SecureRepository.Current.LoadAsync<string>("Token") == null);
    }

    [Fact]
    public void The_forgotten_password_link_opens_in_the_browser()
    {
        using var printing = new AppJobs.Printing();

        AppJobs.Get<LoginViewModel>().ForgotPasswordCommand.Execute(null);

        Assert.Equal("[browser] opens https://minasidor.example/login?forgotPassword=1&appversion=1", printing.Text.Trim());
    }
}

/// <summary>The app's own services and view models, and waiting for what the app does in the background.</summary>
static class AppJobs
{
    /// <summary>Each test starts with no alert open, and with no view model of an earlier test following the facility.</summary>
    public static void Start()
    {
        Settle();
        AppPlatformSetup.CloseAlerts();
        typeof(SubscriptionService).GetField(nameof(SubscriptionService.CurrentSubscriptionChanged), BindingFlags.NonPublic | BindingFlags.Instance)!
            .SetValue(Get<ISubscriptionService>(), null);
    }

    /// <summary>Shown again after a test's shell, the app's shell makes its login page anew, which logs in with what is
    /// stored and goes on from there: waits until it is done.</summary>
    public static void Settle()
    {
        var shell = (Shell)AppPlatformSetup.MainPage;
        var login = (((IShellContentController)shell.Items[0].Items[0].Items[0]).Page as LoginPage)?.BindingContext as LoginViewModel;
        for (var waited = 0; waited < 10000 && login?.IsBusy == true; waited += 50)
            Thread.Sleep(50);
        AppPlatformSetup.WaitUntilQuiet();
    }

    public static T Get<T>()
    {
        AppPlatformSetup.Init();
        return IPlatformApplication.Current.Services.GetRequiredService<T>();
    }

    /// <summary>Waits until the condition holds, or the seconds have passed.</summary>
    public static async Task Until(Func<bool> condition, double seconds = 15)
    {
        for (var waited = 0; waited < seconds * 1000 && !condition(); waited += 50)
            await Task.Delay(50);
    }

    /// <summary>The action sheet the app opens (alerts have a message, action sheets none).</summary>
    public static async Task<PhonePlatform.Dialog> Sheet()
    {
        await Until(() => PhonePlatform.Dialogs.Any(dialog => dialog.Message == null));
        return PhonePlatform.Dialogs.Last(dialog => dialog.Message == null);
    }

    /// <summary>What the phone prints (the addresses its launcher and browser open) until disposed.</summary>
    public sealed class Printing : IDisposable
    {
        private readonly TextWriter console = Console.Out;
        private readonly StringWriter printed = new();

        public Printing() => Console.SetOut(printed);

        public string Text => printed.ToString();

        public void Dispose() => Console.SetOut(console);
    }
}
