// Stand-in for the phone that runs the app (the Android device that starts it through MainApplication): it does
// the platform's part (PhonePlatform), starts the app from MauiProgram.CreateMauiApp(), and lets a person use it
// by typing: it prints the screen after each command and takes the commands from the keyboard or piped in.
// Usage: dotnet run --project stubs/Phone [-- --data <folder>]   (the app's stored data lives in that folder)
using System.Text;
using Phone;

Console.OutputEncoding = Encoding.UTF8;
Console.InputEncoding = Encoding.UTF8;
PhonePlatform.Init(args.SkipWhile(arg => arg != "--data").Skip(1).FirstOrDefault() ?? Path.Combine(AppContext.BaseDirectory, "data"));
PhonePlatform.Run(ObveDex.Maui.MauiProgram.CreateMauiApp);
var ui = PhonePlatform.UiThread;
Console.WriteLine(Screen.Help);
Console.WriteLine(ui.Invoke(Screen.Show));
while (Console.ReadLine() is { } command && command.Trim() != "quit")
{
    if (Console.IsInputRedirected)
        Console.WriteLine($"> {command}");
    var answer = ui.Invoke(() => Screen.Run(command));
    if (answer != null)
        Console.WriteLine(answer);
    ui.WaitUntilSettled(PhonePlatform.Settle, () => PhonePlatform.Dialogs.Count > 0 || CommunityToolkit.Maui.Views.Popup.Shown.Count > 0);
    while (ui.Invoke(() => Screen.NextStep) is { } step)
    {
        ui.Invoke(() => { step(); return true; });
        ui.WaitUntilSettled(PhonePlatform.Settle, () => PhonePlatform.Dialogs.Count > 0 || CommunityToolkit.Maui.Views.Popup.Shown.Count > 0);
    }
    Console.WriteLine(ui.Invoke(Screen.Show));
}
