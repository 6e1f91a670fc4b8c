using ObveDex.Maui.ViewModels;

namespace ObveDex.Tests;

/// <summary>The server-disturbance banner and the page of messages it opens, from the backend stand-in.</summary>
[Collection("Backend")]
public class AppServerDisturbancesTests : IDisposable
{
    public AppServerDisturbancesTests(BackendFixture backend) => AppJobs.Start();

    public void Dispose() => AppJobs.Settle();

    [Fact]
    public async Task The_banner_names_the_first_message_and_its_page_lists_the_current_ones()
    {
        var login = AppJobs.Get<LoginViewModel>();
        var page = AppJobs.Get<ServerDisturbancesViewModel>();

        login.OnAppearing();
        page.OnAppearing();
        await AppJobs.Until(() => login.ServerDisturbancesText != null && page.Messages.Count > 0 && login.UnseenCount != null && page.UnseenCount != null);

        Assert.True(login.DoesServerDisturbancesExist);
        // Two current messages give the first one's title plus "(+1)", the count of the messages
        // after it.
        Assert.Equal("Planerat underhåll (+1)", login.ServerDisturbancesText);
        Assert.Equal(["Planerat underhåll", "Uppdatera appen"], page.Messages.Select(message => message.Title));
    }
}
