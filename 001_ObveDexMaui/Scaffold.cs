/*
 * Build scaffold, not program code: stands in for the two members that the shared parts name before
 * their own files are in the build. SpotPricePage comes with issue 6 (BaseViewModel checks for it)
 * and App.Logout with App.xaml.cs in issue 9 (BaseViewModel logs out through it). Delete this file
 * when those come in.
 */
namespace ObveDex.Maui;

public partial class SpotPricePage { }

public partial class App
{
    public static Task Logout() => throw new NotImplementedException("App.xaml.cs is not in the build yet");
}

// AgreementsPage comes with issue 7 (HomePageViewModel checks for it).
public partial class AgreementsPage { }
