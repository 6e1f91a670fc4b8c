/*
 * Starts the backend stand-in (stubs/Backend, built through the project reference) on a free port of
 * 127.0.0.1, points the core's backend and outage-map settings at it, and registers the core's
 * services as MauiProgram does, with the named "Backend" client; the phone's parts come from
 * CorePlatformSetup, plus a local file folder and a PDF viewer that records what it opens.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Microsoft.Extensions.DependencyInjection;
using ObveDex.Core;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Services;

namespace ObveDex.Tests;

/// <summary>
/// Test classes marked [Collection("Backend")] share one BackendFixture, and xUnit does not run
/// them in parallel with each other.
/// </summary>
[CollectionDefinition("Backend")]
public class BackendCollection : ICollectionFixture<BackendFixture>;

public class BackendFixture : IDisposable
{
    private readonly Process process;
    public string Url { get; }
    public IServiceProvider Services { get; }
    /// <summary>
    /// Paths handed to the PDF viewer, in the order they were opened.
    /// </summary>
    public List<string> OpenedPdfs { get; } = [];
    public T Get<T>() => Services.GetRequiredService<T>();

    public BackendFixture()
    {
        CorePlatformSetup.Init();
        // Port 0 lets the system pick a free port; the listener is stopped so the backend can bind
        // it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
        listener.Stop();

        // The stand-in is built beside this assembly's configuration: tests/ObveDex.Tests/bin/<configuration>/<framework>/.
        var bin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
        var root = bin.Parent.Parent.Parent.Parent.Parent.FullName;
        var dll = Path.Combine(root, "stubs", "Backend", "bin", bin.Parent.Name, bin.Name, "Backend.dll");
        process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {Url}") { RedirectStandardOutput = true, RedirectStandardError = true });
        // Both streams are redirected and read asynchronously with empty handlers, so the
        // backend's output is drained and never fills a pipe.
        process.OutputDataReceived += (_, _) => { };
        process.ErrorDataReceived += (_, _) => { };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        using var probe = new HttpClient();
        for (var tries = 0; ; tries++)
        {
            // Retries every 200 ms; the exception is only rethrown after 100 tries (about 20 s) or
            // once the backend process has exited.
            try { probe.GetAsync($"{Url}/setting/operatinginfo").Result.EnsureSuccessStatusCode(); break; }
            catch (Exception) when (tries < 100 && !process.HasExited) { Thread.Sleep(200); }
        }

        Environment.SetEnvironmentVariable("OBVEDEX_BACKEND_URL", Url);
        Environment.SetEnvironmentVariable("OBVEDEX_OUTAGEMAP_URL", Url);

        var services = new ServiceCollection();
        // The named "Backend" client waits up to 75 seconds and accepts JSON or any type.
        services.AddHttpClient("Backend", c =>
            {
                c.Timeout = TimeSpan.FromSeconds(75);
                c.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                c.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("*/*"));
            })
            .ConfigurePrimaryHttpMessageHandler(() => new SocketsHttpHandler
            {
                MaxConnectionsPerServer = 2,
                PooledConnectionLifetime = TimeSpan.FromSeconds(90),
                PooledConnectionIdleTimeout = TimeSpan.FromSeconds(30),
            });
        services.AddSingleton<ILoggerService, CorePlatformSetup.Logger>();
        services.AddSingleton<INotificationTopicsService, CorePlatformSetup.Topics>();
        // Files live in a "files" folder under the app data directory.
        services.AddSingleton<ILocalFileSystemService>(new LocalFiles(Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, "files")));
        services.AddSingleton<IOpenPdfService>(new PdfViewer(OpenedPdfs));
        // The core's services are registered as singletons, each one created once for the
        // fixture's lifetime.
        services.AddSingleton<ILoginService, LoginService>();
        services.AddSingleton<ILoginBankIdService, LoginBankIdService>();
        services.AddSingleton<ILogoutService, LogoutService>();
        services.AddSingleton<IConsumptionService, ConsumptionService>();
        services.AddSingleton<ISubscriptionService, SubscriptionService>();
        services.AddSingleton<IConsumptionElService, ConsumptionElService>();
        services.AddSingleton<IConsumptionFvService, ConsumptionFvService>();
        services.AddSingleton<IProductionService, ProductionService>();
        services.AddSingleton<IInvoiceService, InvoiceService>();
        services.AddSingleton<IAgreementService, AgreementService>();
        services.AddSingleton<IOfferService, OfferService>();
        services.AddSingleton<ISignService, SignService>();
        services.AddSingleton<IGetErrorReportService, GetErrorReportService>();
        services.AddSingleton<ISendErrorReportService, SendErrorReportService>();
        services.AddSingleton<IOperatingInfoService, OperatingInfoService>();
        services.AddSingleton<IMapService, MapService>();
        services.AddSingleton<ISettingService, SettingService>();
        services.AddSingleton<IRefreshDstService, RefreshDstService>();
        services.AddSingleton<IGetNotificationTopicsService, GetNotificationTopicsService>();
        services.AddSingleton<ISmartControlService, SmartControlService>();
        services.AddSingleton<ISmartInsightsService, SmartInsightsService>();
        services.AddSingleton<IMonitorService, MonitorService>();
        services.AddSingleton<INotificationService, NotificationService>();
        services.AddSingleton<ISpotPricesService, SpotPricesService>();
        services.AddSingleton<IWeatherService, WeatherService>();
        services.AddSingleton<IServerDisturbanceService, ServerDisturbancesService>();
        Services = services.BuildServiceProvider();
    }

    public void Dispose()
    {
        // The backend is killed and awaited, so its port is free when the fixture is disposed.
        process.Kill();
        process.WaitForExit();
        process.Dispose();
    }

    /// <summary>The app's local files under one folder; only what the invoice download uses.</summary>
    private class LocalFiles(string folder) : ILocalFileSystemService
    {
        public string LocalStorage => folder;
        /// <summary>
        /// Every path is the folder followed by the given parts, in order.
        /// </summary>
        public string GetLocalPath(params string[] paths) => Path.Combine([folder, .. paths]);
        public bool Exists(params string[] paths) => Path.Exists(GetLocalPath(paths));
        public string CreateFolder(params string[] paths) => Directory.CreateDirectory(GetLocalPath(paths)).FullName;
        /// <summary>
        /// Writes the bytes to the combined path and returns that same path.
        /// </summary>
        public string SaveFile(byte[] data, params string[] paths) { File.WriteAllBytes(GetLocalPath(paths), data); return GetLocalPath(paths); }
        public byte[] ReadFile(params string[] paths) => File.ReadAllBytes(GetLocalPath(paths));
        /// <summary>
        /// Members the invoice download does not use throw NotSupportedException.
        /// </summary>
        public string CreateFile(params string[] paths) => throw new NotSupportedException();
        public FileStream GetFileStream(params string[] paths) => throw new NotSupportedException();
        public IEnumerable<string> GetFiles(params string[] paths) => throw new NotSupportedException();
        public bool Delete(params string[] paths) => throw new NotSupportedException();
        public bool Move(string sourcePath, string destinationPath) => throw new NotSupportedException();
        public string WriteText(string text, bool append, params string[] paths) => throw new NotSupportedException();
        public string ReadText(params string[] paths) => throw new NotSupportedException();
        public Stream GetStreamFromAssets(string path) => throw new NotSupportedException();
    }

    private class PdfViewer(List<string> opened) : IOpenPdfService
    {
        /// <summary>
        /// Records the combined path instead of opening anything; the context is ignored.
        /// </summary>
        public Task View(PDFOpenContext context, params string[] paths) { opened.Add(Path.Combine(paths)); return Task.CompletedTask; }
    }
}
