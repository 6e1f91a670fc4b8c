/*
 * What the core's tests run on: the stand-in phone's platform (stubs/Phone: Essentials such as
 * SecureStorage and FileSystem) over a temporary data folder, the app's SQLite database in it, and a
 * backend reached through the named "Backend" client of an IHttpClientFactory whose handler is a test
 * function; the app's logger and push-topic services do nothing.
 */
using System.Net;
using System.Text;
using Microsoft.Maui.Storage;
using ObveDex.Core;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.AppItems.SmartInsightsItems;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObveDex.Tests;

public static class CorePlatformSetup
{
    private static readonly string Folder = Directory.CreateTempSubdirectory("obvedex-tests").FullName;

    static CorePlatformSetup()
    {
        Environment.SetEnvironmentVariable("OBVEDEX_BACKEND_URL", "http://127.0.0.1:9");
        Phone.PhonePlatform.Init(Folder);
        DatabaseRepository.Current.Init(Path.Combine(FileSystem.AppDataDirectory, "ObveDexDB.db3"));
        DatabaseRepository.Current.CreateTablesAsync([typeof(SubscriptionItem), typeof(UserItem), typeof(ServiceItem), typeof(OperatingInfoItem),
            typeof(MonitorItem), typeof(MonitorTriggedItem), typeof(EnergyAdviceItem)]).Wait();
    }

    public static void Init() { }

    /// <summary>A client factory whose "Backend" client answers with backend(path, body).</summary>
    public static IHttpClientFactory Backend(Func<string, string, (HttpStatusCode, string)> backend) => new ClientFactory(new Handler(backend));

    public class Logger : ILoggerService
    {
        public void LogException(Exception ex, string className) { }
        public void LogEvent(string name, string className) { }
    }

    public class Topics : INotificationTopicsService
    {
        public Task SubscribeToTopicsAsync(bool isInternal, NotificationSettingItem userTopicSettings) => Task.CompletedTask;
        public Task UnsubscribeToTopicsAsync(IEnumerable<string> topics) => Task.CompletedTask;
        public Task<bool> SubscribeToTopicAsync(string topic) => Task.FromResult(true);
        public Task<bool> UnsubscribeToTopicAsync(string topic) => Task.FromResult(true);
    }

    private class ClientFactory(HttpMessageHandler handler) : IHttpClientFactory
    {
        public HttpClient CreateClient(string name) => new(handler, false);
    }

    private class Handler(Func<string, string, (HttpStatusCode, string)> backend) : HttpMessageHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var body = request.Content == null ? "" : await request.Content.ReadAsStringAsync(cancellationToken);
            var (status, answer) = backend(request.RequestUri!.AbsolutePath, body);
            return new HttpResponseMessage(status) { Content = new StringContent(answer, Encoding.UTF8, "application/json") };
        }
    }
}
