// Stands in for Plugin.Firebase's analytics: logged events are kept in a list, not sent.
using System.Collections.Concurrent;

namespace Plugin.Firebase.Analytics;

public interface IFirebaseAnalytics
{
    void LogEvent(string eventName, IDictionary<string, object> parameters);
}

public static class CrossFirebaseAnalytics
{
    public static IFirebaseAnalytics Current { get; } = new FirebaseAnalyticsImplementation();
}

public class FirebaseAnalyticsImplementation : IFirebaseAnalytics
{
    public ConcurrentQueue<(string Name, IDictionary<string, object> Parameters)> LoggedEvents { get; } = new();

    public void LogEvent(string eventName, IDictionary<string, object> parameters) => LoggedEvents.Enqueue((eventName, parameters));
}
