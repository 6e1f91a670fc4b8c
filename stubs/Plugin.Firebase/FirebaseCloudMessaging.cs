// Stands in for Plugin.Firebase's cloud messaging on a device with Google services whose user allows notifications: it
// issues the device one registration token and keeps the topic subscriptions in a list.
namespace Plugin.Firebase.CloudMessaging;

public interface IFirebaseCloudMessaging
{
    Task CheckIfValidAsync();

    Task<string> GetTokenAsync();

    Task SubscribeToTopicAsync(string topic);

    Task UnsubscribeFromTopicAsync(string topic);
}

public static class CrossFirebaseCloudMessaging
{
    public static IFirebaseCloudMessaging Current { get; } = new FirebaseCloudMessagingImplementation();
}

public class FirebaseCloudMessagingImplementation : IFirebaseCloudMessaging
{
    readonly List<string> subscribedTopics = new();
    readonly Lazy<string> token = new(() => Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(32)));

    // Set by the Android activity for the notifications it builds.
    public static string ChannelId { get; set; }

    public static int SmallIconRef { get; set; }

    public IReadOnlyList<string> SubscribedTopics
    {
        get
        {
            lock (subscribedTopics)
                return subscribedTopics.ToList();
        }
    }

    public Task CheckIfValidAsync() => Task.CompletedTask;

    public Task<string> GetTokenAsync() => Task.FromResult(token.Value);

    public Task SubscribeToTopicAsync(string topic)
    {
        lock (subscribedTopics)
        {
            if (!subscribedTopics.Contains(topic))
                subscribedTopics.Add(topic);
        }

        return Task.CompletedTask;
    }

    public Task UnsubscribeFromTopicAsync(string topic)
    {
        lock (subscribedTopics)
            subscribedTopics.Remove(topic);
        return Task.CompletedTask;
    }
}
