using System.Diagnostics;

namespace ObveDex.Tests;

/// <summary>The program as a person uses it: the stand-in phone (stubs/Phone, its own process, commands piped in)
/// starts the app from MauiProgram.CreateMauiApp() against the backend stand-in.</summary>
[Collection("Backend")]
public class AppStartTests(BackendFixture backend)
{
    [Fact]
    public void The_program_starts_on_the_login_screen()
    {
        var screen = Phone(backend);

        Assert.StartsWith("== LoginPage", screen);
        Assert.Contains("[Logga in med användarnamn]", screen);
    }

    [Fact]
    public void A_customer_logs_in_with_username_and_password_and_sees_the_home_screen()
    {
        var screen = Phone(backend, "tap Logga in med användarnamn", "type Användarnamn anna.lindqvist", "type Lösenord Sommar2024", "tap Logga in",
            "tap Villa Björkvägen", "swipe", "swipe", "swipe", "swipe", "tap Klar");

        Assert.StartsWith("== HomePage", screen);
        Assert.Contains("Tabs: [Hem]", screen);
    }

    // Runs the phone with fresh data against the backend, types the commands and returns the last screen it shows.
    internal static string Phone(BackendFixture backend, params string[] commands)
    {
        var bin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
        var root = bin.Parent.Parent.Parent.Parent.Parent.FullName;
        var dll = Path.Combine(root, "stubs", "Phone", "bin", bin.Parent.Name, bin.Name, "Phone.dll");
        var data = Directory.CreateTempSubdirectory("obvedex-phone").FullName;
        var start = new ProcessStartInfo("dotnet", $"\"{dll}\" --data \"{data}\"") { RedirectStandardInput = true, RedirectStandardOutput = true };
        start.Environment["OBVEDEX_BACKEND_URL"] = backend.Url;
        start.Environment["OBVEDEX_OUTAGEMAP_URL"] = backend.Url;
        using var phone = Process.Start(start);
        foreach (var command in commands.Append("quit"))
            phone.StandardInput.WriteLine(command);
        phone.StandardInput.Close();
        var output = phone.StandardOutput.ReadToEndAsync();
        Assert.True(phone.WaitForExit(TimeSpan.FromMinutes(2)), "the phone did not finish");
        return output.Result[output.Result.LastIndexOf("== ", StringComparison.Ordinal)..].Trim();
    }
}
