// Stands in for App Center: Start records the services it starts, Analytics and Crashes keep what they are given in lists.
using System.Collections.Concurrent;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        static readonly ConcurrentDictionary<Type, bool> startedServices = new();

        public static void Start(string appSecret, params Type[] services)
        {
            foreach (var service in services)
                startedServices[service] = true;
        }

        internal static bool IsStarted(Type service) => startedServices.ContainsKey(service);
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static ConcurrentQueue<(string Name, IDictionary<string, string> Properties)> TrackedEvents { get; } = new();

        public static void TrackEvent(string name, IDictionary<string, string> properties = null) => TrackedEvents.Enqueue((name, properties));
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static ConcurrentQueue<(Exception Exception, IDictionary<string, string> Properties)> TrackedErrors { get; } = new();

        // Crash reporting is on once App Center was started with it.
        public static Task<bool> IsEnabledAsync() => Task.FromResult(AppCenter.IsStarted(typeof(Crashes)));

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null) => TrackedErrors.Enqueue((exception, properties));
    }
}
