/*
 * The invoices job as the program joins itself: the app built by MauiProgram on the phone's platform, logged in
 * against the backend stand-in, its invoices page made by the app's services.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Maui;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Tests;

[Collection("Backend")]
public class InvoicesJobTests
{
    [Fact]
    public async Task A_customer_sees_the_facilitys_invoices_refreshes_them_and_opens_one_as_a_PDF()
    {
        await JobSession.LoginAsync("anna.lindqvist", "Sommar2024", "Villa Björkvägen");
        var viewModel = IPlatformApplication.Current.Services.GetRequiredService<InvoicesViewModel>();

        viewModel.RefreshInvoicesCommand.Execute(null);
        await JobSession.Until(() => !viewModel.IsRefreshingInvoices);

        var unpaid = Assert.Single(viewModel.ExpiredInvoices);
        Assert.Equal(("1 377,75", "51004670"), (unpaid.DisplayAmount.Replace('\u00a0', ' '), unpaid.OCR));
        Assert.Equal(["Kredit", "Betald", "Betald"], viewModel.PaidInvoices.Select(x => x.StatusTranslated));

        var shown = await JobSession.PhoneSays(() => viewModel.InvoiceSelectedCommand.Execute(viewModel.PaidInvoices[1]));

        var file = Assert.Single(shown).Replace("[launcher] opens the file ", "");
        Assert.EndsWith(Path.Combine("Invoices", "5100342.pdf"), file);
        Assert.StartsWith("%PDF", File.ReadAllText(file));
    }
}

/// <summary>The in-process app's session for the job tests: a customer logged in on one facility, and waiting on the app.</summary>
public static class JobSession
{
    public static async Task LoginAsync(string username, string password, string facility)
    {
        AppPlatformSetup.WaitUntilQuiet();
        var services = IPlatformApplication.Current.Services;
        Assert.True(await services.GetRequiredService<ILoginService>().LoginAsync(username, password));
        var subscriptions = services.GetRequiredService<ISubscriptionService>();
        subscriptions.SetCurrentSubscription((await subscriptions.GetSubscriptionsAsync()).Single(x => x.Name == facility));
        AppPlatformSetup.CloseAlerts();
    }

    public static async Task Until(Func<bool> done)
    {
        for (var i = 0; i < 250 && !done(); i++)
            await Task.Delay(20);
        Assert.True(done());
    }

    /// <summary>What the phone reports (the files and addresses it opens) while the app does what is started.</summary>
    public static async Task<List<string>> PhoneSays(Action start)
    {
        var said = new StringWriter();
        var console = Console.Out;
        Console.SetOut(said);
        try
        {
            start();
            await Until(() => said.ToString().Length > 0);
            await Task.Delay(100);
        }
        finally
        {
            Console.SetOut(console);
        }

        return said.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries).ToList();
    }
}
