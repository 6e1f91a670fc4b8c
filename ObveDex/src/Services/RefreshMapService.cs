/*
 * Runs a repeating background loop that posts a callback to the UI thread every given number of
 * seconds until Stop is called. Start sets a shared flag and records a CancellationTokenSource in
 * a shared list. Stop cancels every recorded source, clears the list and clears the flag. An
 * exception thrown by the callback is logged on the main thread and does not end the loop.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ObveDex.Core;
using Xamarin.Forms;

namespace ObveDex.Services
{
    public static class RefreshMapService
    {
        /// <summary>
        /// Each Start adds one entry, so two Start calls without a Stop run two loops, each
        /// invoking its own action.
        /// </summary>
        private static readonly List<CancellationTokenSource> cancellationTokens = new List<CancellationTokenSource>();
        private static bool continueWithService;

        public static void Start(int seconds, Action action)
        {
            try
            {
                continueWithService = true;
                var cancellationToken = new CancellationTokenSource();
                cancellationTokens.Add(cancellationToken);
                Task.Run(async () =>
                {
                    try
                    {
                        while (continueWithService)
                        {
                            // The wait comes first, so with seconds = 30 the first call happens 30
                            // s after Start. Stop cancels this wait, and the resulting
                            // TaskCanceledException ends the loop.
                            await Task.Delay(TimeSpan.FromSeconds(seconds), cancellationToken.Token);
                            // Only queues the action and returns, so the next wait starts without
                            // waiting for the action to finish.
                            Device.BeginInvokeOnMainThread(() => {
                                try
                                {
                                    action?.Invoke();
                                }
                                catch (Exception ex)
                                {
                                    ComponentContainer.Current.Resolve<ILoggerService>().LogException(ex, "RefreshMapService", true);
                                }
                            });
                        }
                    }
                    catch (TaskCanceledException tce)
                    {
                        // This is how a loop normally ends after Stop.
                        tce.Print();
                    }
                    catch (Exception ex)
                    {
                        ComponentContainer.Current.Resolve<ILoggerService>().LogException(ex, "RefreshMapService", true);
                    }
                }, cancellationToken.Token);
            }
            catch (Exception ex)
            {
                ComponentContainer.Current.Resolve<ILoggerService>().LogException(ex, "RefreshMapService", true);
            }
        }

        public static void Stop()
        {
            foreach (var cts in cancellationTokens)
            {
                cts?.Cancel();
            }
            cancellationTokens.Clear();
            continueWithService = false;
        }
    }
}
