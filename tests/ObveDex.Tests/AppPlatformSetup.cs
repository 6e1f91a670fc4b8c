/*
 * Test-side stand-in for what the phone gives the app's shared parts: a dispatcher and a main
 * thread that run work at once, the App with App.xaml's resources, the app's services through
 * IPlatformApplication (analytics recorded by a fake), and a main page with plain handlers whose
 * alerts are recorded (through a proxy over MAUI's internal alert manager) instead of shown.
 */
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using ObveDex.Core;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Services;
using ObveDex.Maui;

namespace ObveDex.Tests;

public static class AppPlatformSetup
{
    /// <summary>The alerts shown so far, as title and message; each is answered with its cancel button.</summary>
    public static List<(string Title, string Message)> Alerts { get; } = [];

    /// <summary>The exceptions handed to the app's logger.</summary>
    public static List<Exception> LoggedExceptions { get; } = [];

    public static ContentPage MainPage { get; }

    static AppPlatformSetup()
    {
        CorePlatformSetup.Init();
        DispatcherProvider.SetCurrent(new InlineDispatcherProvider());
        typeof(Microsoft.Maui.ApplicationModel.MainThread).GetMethod("SetCustomImplementation", BindingFlags.NonPublic | BindingFlags.Static)!
            .Invoke(null, [(Func<bool>)(() => true), (Action<Action>)(action => action())]);
        typeof(Microsoft.Maui.ApplicationModel.AppInfo).GetMethod("SetCurrent", BindingFlags.NonPublic | BindingFlags.Static)!
            .Invoke(null, [AppServiceFake<Microsoft.Maui.ApplicationModel.IAppInfo>.Create()]);

        var alertManager = typeof(Window).Assembly.GetType("Microsoft.Maui.Controls.Platform.IAlertManager")!;
        var proxy = typeof(DispatchProxy).GetMethod(nameof(DispatchProxy.Create), 2, [])!.MakeGenericMethod(alertManager, typeof(AlertRecorder)).Invoke(null, null)!;
        var services = new ServiceCollection()
            .AddSingleton(alertManager, proxy)
            .AddSingleton<ILoggerService, RecordingLogger>()
            .AddSingleton(AppServiceFake<ObveDex.Maui.Analytics.IFirebaseAnalyticsService>.Create())
            .AddSingleton<ISubscriptionService>(new SubscriptionService(new CorePlatformSetup.Topics(), null, CorePlatformSetup.Backend((_, _) => (System.Net.HttpStatusCode.OK, "[]"))))
            .BuildServiceProvider();

        var app = new App();
        typeof(App).GetMethod("InitializeComponent", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(app, null);
        Application.Current = app;
        IPlatformApplication.Current = new PlatformApplication(services, app);

        MainPage = new ContentPage();
        var window = new Window(MainPage);
        ((IApplication)app).OpenWindow(window);
        app.MainPage = MainPage;
        var context = new MauiContext(services);
        window.Handler = new PlainHandler<IWindow>(context);
        MainPage.Handler = new PlainViewHandler(context);
    }

    public static void Init() { }

    class PlatformApplication(IServiceProvider services, IApplication application) : IPlatformApplication
    {
        public IServiceProvider Services => services;
        public IApplication Application => application;
    }

    class PlainHandler<T>(IMauiContext context) : ElementHandler<T, object>(new PropertyMapper<T>()) where T : class, IElement
    {
        protected override object CreatePlatformElement() => new();

        public override void SetVirtualView(IElement view)
        {
            SetMauiContext(context);
            base.SetVirtualView(view);
        }
    }

    class PlainViewHandler(IMauiContext context) : ViewHandler<IView, object>(new PropertyMapper<IView>())
    {
        protected override object CreatePlatformView() => new();

        public override void SetVirtualView(IView view)
        {
            SetMauiContext(context);
            base.SetVirtualView(view);
        }
    }

    class RecordingLogger : ILoggerService
    {
        public void LogException(Exception ex, string className) => LoggedExceptions.Add(ex);
        public void LogEvent(string name, string className) { }
    }

    public class AlertRecorder : DispatchProxy
    {
        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            if (targetMethod?.Name == "RequestAlert")
            {
                var arguments = (AlertArguments)args[1];
                Alerts.Add((arguments.Title, arguments.Message));
                arguments.SetResult(false);
            }

            return null;
        }
    }

    class InlineDispatcherProvider : IDispatcherProvider
    {
        readonly InlineDispatcher dispatcher = new();
        public IDispatcher GetForCurrentThread() => dispatcher;
    }

    class InlineDispatcher : IDispatcher
    {
        public bool IsDispatchRequired => false;
        public bool Dispatch(Action action) { action(); return true; }
        public bool DispatchDelayed(TimeSpan delay, Action action) { Task.Delay(delay).ContinueWith(_ => action()); return true; }
        public IDispatcherTimer CreateTimer() => throw new NotSupportedException();
    }
}
