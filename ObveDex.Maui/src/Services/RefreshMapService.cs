/*
 * Runs a caller-supplied action on the main thread over and over, once per interval, from a
 * background loop. Start makes one loop with its own cancellation source kept in a shared list,
 * and Stop cancels every loop started so far and clears the flag that keeps loops running.
 */
using ObveDex.Core;

namespace ObveDex.Maui.Services;

public static class RefreshMapService
{

    /// <summary>
    /// Holds one source per Start call, so Stop reaches every loop even after repeated starts.
    /// </summary>
    private static readonly List<CancellationTokenSource> cancellationTokens = new();
    private static bool continueWithService = false;

    public static void Start(int seconds, Action action)
    {
        // Retrieve it every X seconds.
        try
        {
            continueWithService = true;
            CancellationTokenSource cancellationToken = new();
            cancellationTokens.Add(cancellationToken);
            Task.Run(async () =>
            {
                try
                {
                    while (continueWithService)
                    {
                        // The first run comes only after a full interval, and cancelling here ends
                        // the wait with TaskCanceledException, caught below.
                        await Task.Delay(TimeSpan.FromSeconds(seconds), cancellationToken.Token);
                        // The action is posted, not awaited, so a slow action does not delay the
                        // next tick.
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            try
                            {
                                action?.Invoke();
                            }
                            catch (Exception ex)
                            {
                                Utils.Services.GetService<ILoggerService>().LogException(ex, nameof(RefreshMapService));
                            }
                        });
                    }
                }
                catch (TaskCanceledException tce) { tce.Print(); }
                catch (Exception ex) { Utils.Services.GetService<ILoggerService>().LogException(ex, nameof(RefreshMapService)); }
            }, cancellationToken.Token);
        }
        catch (Exception ex)
        {
            Utils.Services.GetService<ILoggerService>().LogException(ex, nameof(RefreshMapService));
        }
    }

    public static void Stop()
    {
        foreach (CancellationTokenSource cancellationToken in cancellationTokens){
            cancellationToken?.Cancel();
        }
        cancellationTokens.Clear();
        // Loops that are between waits see this flag and exit.
        continueWithService = false;
    }


}
