// Stands in for CommunityToolkit.Maui's Toast: Show() writes the text on the console, the stand-in phone's screen.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration
    {
        Short,
        Long
    }

    /// <summary>
    /// The toolkit's IToast also has Dismiss, which this stub leaves out.
    /// </summary>
    public interface IToast
    {
        string Text { get; }

        ToastDuration Duration { get; }

        double TextSize { get; }

        Task Show(CancellationToken token = default);
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public class Toast : IToast
    {
        public string Text { get; private init; }

        public ToastDuration Duration { get; private init; }

        public double TextSize { get; private init; }

        public static IToast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14) =>
            new Toast { Text = message, Duration = duration, TextSize = textSize };

        public Task Show(CancellationToken token = default)
        {
            Console.WriteLine($"[toast] {Text}");
            return Task.CompletedTask;
        }
    }
}
