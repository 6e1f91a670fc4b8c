/*
 * Tests the settings view model's account commands against the running app. Each link command must
 * print exactly one browser line opening an https address. The log-out command must send a
 * ClearLoginForm message, empty the stored subscriptions and drop the stored token. Each test
 * begins and ends through AppJobs, so it starts with no open alert and after the previous test's
 * background work has settled.
 */
using CommunityToolkit.Mvvm.Messaging;
using ObveDex.Core;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Services;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Tests;

/// <summary>The account tab: its links out of the app, and logging out.</summary>
[Collection("Backend")]
public class AppAccountTests : IDisposable
{
    public AppAccountTests(BackendFixture backend) => AppJobs.Start();

    public void Dispose() => AppJobs.Settle();

    [Fact]
    public void The_account_links_open_their_pages_in_the_browser()
    {
        var settings = AppJobs.Get<SettingsViewModel>();
        var links = new[]
        {
            settings.OpenMyPagesCommand, settings.ContactCustomerServiceCommand, settings.OpenForumCommand, settings.OpenFacebookCommand,
            settings.OpenInstagramCommand, settings.OpenTwitterCommand, settings.OpenLinkedInCommand, settings.OpenYoutubeCommand,
            settings.ReadTermsCommand, settings.ReadPrivacyPolicyCommand, settings.AccessibilityCommand
        };
        string printed;

        // Console output is captured only while the commands run; leaving the block puts the
        // earlier writer back.
        using (var printing = new AppJobs.Printing())
        {
            foreach (var link in links)
                link.Execute(null);
            printed = printing.Text;
        }

        // Each opened address is one printed line, so 11 commands must give 11 non-empty trimmed
        // lines; a command that prints nothing or prints twice breaks the count.
        var opened = printed.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(line => line.Trim()).ToList();
        Assert.Equal(links.Length, opened.Count);
        Assert.All(opened, line => Assert.StartsWith("[browser] opens https://", line));
        Assert.Contains("[browser] opens https://minasidor.brightgrid.example/login/", opened);
        Assert.Contains("[browser] opens https://www.facebook.com/brightgrid", opened);
    }

    [Fact]
    public async Task Logging_out_from_the_account_tab_clears_the_form_and_the_stored_login()
    {
        using var shell = new AppTestShell();
        await AppJobs.Get<ILoginService>().LoginAsync("anna.lindqvist", "Sommar2024");
        var cleared = false;
        // This test is the recipient, and it is unregistered afterwards so a later test's message
        // can't reach it.
        WeakReferenceMessenger.Default.Register<ClearLoginForm>(this, (_, _) => cleared = true);

        AppJobs.Get<SettingsViewModel>().LogOutCommand.Execute(null);
        // Logging out finishes in the background, so this polls for up to 15 seconds for both the
        // message and an empty subscription table.
        await AppJobs.Until(() => cleared && DatabaseRepository.Current.LoadAllAsync<SubscriptionItem>().Result.Count == 0);

        WeakReferenceMessenger.Default.Unregister<ClearLoginForm>(this);
        Assert.True(cleared);
        // With the token gone, logging in as the last user must fail.
        Assert.Null(await SecureRepository.Current.LoadAsync<string>("Token"));
        Assert.False(await AppJobs.Get<ILoginService>().LoginLastUserAsync()); // the next start stays on the login screen
    }
}
