/*
 * Build scaffold, not program code: stands in for the member that the shared parts name before its
 * own file is in the build: App.Logout comes with App.xaml.cs in issue 9 (BaseViewModel logs out
 * through it). Delete this file when it comes in.
 */
namespace ObveDex.Maui;

public partial class App
{
    public static Task Logout() => throw new NotImplementedException("App.xaml.cs is not in the build yet");
}
