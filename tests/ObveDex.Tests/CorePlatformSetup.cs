/*
 * Test-side stand-in for what the phone gives the core: MAUI Essentials' SecureStorage and
 * FileSystem (which throw on plain net10.0 until given an implementation through their internal
 * setters), a temporary SQLite database, and a backend reached through the named "Backend" client
 * of an IHttpClientFactory whose handler is a test function; the app's logger and push-topic
 * services do nothing.
 */
using System.Net;
using System.Reflection;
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
        typeof(SecureStorage).GetMethod("SetDefault", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, [new MemorySecureStorage()]);
        typeof(FileSystem).GetMethod("SetCurrent", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, [new FolderFileSystem()]);
        DatabaseRepository.Current.Init(Path.Combine(Folder, "ObveDexDB.db3"));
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

    private class MemorySecureStorage : ISecureStorage
    {
        private readonly Dictionary<string, string> values = [];
        public Task<string> GetAsync(string key) => Task.FromResult(values.GetValueOrDefault(key));
        public Task SetAsync(string key, string value) { values[key] = value; return Task.CompletedTask; }
        public bool Remove(string key) => values.Remove(key);
        public void RemoveAll() => values.Clear();
    }

    private class FolderFileSystem : IFileSystem
    {
        public string CacheDirectory => Folder;
        public string AppDataDirectory => Folder;
        public Task<Stream> OpenAppPackageFileAsync(string filename) => throw new FileNotFoundException(filename);
        public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(false);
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
