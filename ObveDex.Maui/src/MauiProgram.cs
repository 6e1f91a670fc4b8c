using CommunityToolkit.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.LifecycleEvents;

using Microsoft.Maui.Controls.Maps;

using Plugin.Firebase.Analytics;
using Plugin.Firebase.CloudMessaging;
using ObveDex.Core;
using ObveDex.Core.Services;
using ObveDex.Maui.Handlers;
using ObveDex.Maui.Platform.Services;
using ObveDex.Maui.Analytics;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;
using ObveDex.Core.Interfaces.Services;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using ObveDex.Maui.Controls;
using ObveDex.Maui.Controls.Charts;
using SkiaSharp.Views.Maui.Controls.Hosting;


#if ANDROID
using Plugin.Firebase.Core.Platforms.Android;
using ObveDex.Maui.Platforms.Android;
using Android.Content;
using Controls = Android.Views;
#elif IOS
using ObveDex.Maui.Platforms;
#endif

namespace ObveDex.Maui;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .UseMauiCommunityToolkit()
            .UseSkiaSharp()
            .UseMauiMaps()
            .RegisterFirebaseServices()
            .RegisterServices()
            .RegisterViewModels()
            .RegisterViews()
            .ConfigureFonts(fonts =>
            {
                fonts.AddFont("FontAwesome6Pro-Regular.otf", "FontAwesome6Pro");
                fonts.AddFont("FontAwesome6Pro-Solid.otf", "FontAwesome6Pro-Solid");
                fonts.AddFont("SKSans-Regular.otf", "SKSansRegular");
                fonts.AddFont("SKSans-Bold.otf", "SKSansBold");
                fonts.AddFont("SKSans-Black.otf", "SKSansBlack");
                fonts.AddFont("BelvoRio-Regular.otf", "BelvoRioRegular");
                fonts.AddFont("BelvoRio-Black.otf", "BelvoRioBlack");
            });
#if ANDROID
        builder.ConfigureMauiHandlers(handlers =>
        {
            handlers.AddHandler(typeof(AppShell), typeof(CustomShellRenderer));
            handlers.AddHandler(typeof(BorderlessEntry), typeof(BorderlessEntryHandler));
            handlers.AddHandler(typeof(CustomMap), typeof(CustomMapHandler));
            handlers.AddHandler(typeof(BaseChart), typeof(OldGraphBaseChartSKCanvasHandler));
        });
#endif

        InitAppCenter();

        return builder.Build();
    }

    private static MauiAppBuilder RegisterFirebaseServices(this MauiAppBuilder builder)
    {
#if ANDROID
        builder.ConfigureLifecycleEvents(events =>
        {
            events.AddAndroid(android => android.OnCreate((activity, _) =>
            {
                CrossFirebase.Initialize(activity);
                FirebaseAnalyticsImplementation.Initialize(activity);
            }));
        });
#endif

        builder.Services.AddSingleton<IFirebaseCloudMessaging>(_ => CrossFirebaseCloudMessaging.Current);
        builder.Services.AddSingleton<IFirebaseAnalytics>(_ => CrossFirebaseAnalytics.Current);
        
        return builder;
    }

    public static MauiAppBuilder RegisterServices(this MauiAppBuilder mauiAppBuilder)
    {
        mauiAppBuilder.Services.AddHttpClient();
        mauiAppBuilder.Services.AddHttpClient("Backend", c =>
            {
                c.Timeout = TimeSpan.FromSeconds(75);
                c.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                c.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("*/*"));
                c.BaseAddress = new Uri("https://backend.example/YOUR_SERVICE_ID");
            })
            .ConfigurePrimaryHttpMessageHandler(() => new SocketsHttpHandler
            {
                MaxConnectionsPerServer = 2,
                PooledConnectionLifetime = TimeSpan.FromSeconds(90),
                PooledConnectionIdleTimeout = TimeSpan.FromSeconds(30),
            });

        mauiAppBuilder.Services.AddSingleton<INetworkStatusService, NetworkStatusService>();
        mauiAppBuilder.Services.AddSingleton<ILoggerService, LoggerService>();
        mauiAppBuilder.Services.AddSingleton<ILoginService, LoginService>();
        mauiAppBuilder.Services.AddSingleton<ILoginBankIdService, LoginBankIdService>();
        mauiAppBuilder.Services.AddSingleton<ILogoutService, LogoutService>();
        mauiAppBuilder.Services.AddSingleton<IConsumptionService, ConsumptionService>();
        mauiAppBuilder.Services.AddSingleton<ISubscriptionService, SubscriptionService>();
        mauiAppBuilder.Services.AddSingleton<IConsumptionElService, ConsumptionElService>();
        mauiAppBuilder.Services.AddSingleton<IConsumptionFvService, ConsumptionFvService>();
        mauiAppBuilder.Services.AddSingleton<IProductionService, ProductionService>();
        mauiAppBuilder.Services.AddSingleton<IInvoiceService, InvoiceService>();
        mauiAppBuilder.Services.AddSingleton<IAgreementService, AgreementService>();
        mauiAppBuilder.Services.AddSingleton<IHomePageService, HomePageService>();
        mauiAppBuilder.Services.AddSingleton<IAppSettingsService, AppSettingsService>();
        mauiAppBuilder.Services.AddSingleton<IOfferService, OfferService>();
        mauiAppBuilder.Services.AddSingleton<ISignService, SignService>();
        mauiAppBuilder.Services.AddSingleton<IGetErrorReportService, GetErrorReportService>();
        mauiAppBuilder.Services.AddSingleton<ISendErrorReportService, SendErrorReportService>();
        mauiAppBuilder.Services.AddSingleton<IOperatingInfoService, OperatingInfoService>();
        mauiAppBuilder.Services.AddSingleton<IMapService, MapService>();
        mauiAppBuilder.Services.AddSingleton<ISettingService, SettingService>();
        mauiAppBuilder.Services.AddSingleton<IRefreshDstService, RefreshDstService>();
        mauiAppBuilder.Services.AddSingleton<IGetNotificationTopicsService, GetNotificationTopicsService>();
        mauiAppBuilder.Services.AddSingleton<ISmartControlService, SmartControlService>();
        mauiAppBuilder.Services.AddSingleton<ISmartInsightsService, SmartInsightsService>();
        mauiAppBuilder.Services.AddSingleton<IMonitorService, MonitorService>();
        mauiAppBuilder.Services.AddSingleton<INotificationService, NotificationService>();
        mauiAppBuilder.Services.AddSingleton<ISpotPricesService, SpotPricesService>();
        mauiAppBuilder.Services.AddSingleton<IWeatherService, WeatherService>();
        mauiAppBuilder.Services.AddSingleton<IEventService, EventService>();
        mauiAppBuilder.Services.AddSingleton<IServerDisturbanceService, ServerDisturbancesService>();

        mauiAppBuilder.Services.AddSingleton<ILocalFileSystemService, LocalFileSystemService>();
        mauiAppBuilder.Services.AddSingleton<ILocalizeService, LocalizeService>();
        mauiAppBuilder.Services.AddSingleton<ILocalFileSystemService, LocalFileSystemService>();

        mauiAppBuilder.Services.AddSingleton<IOpenPdfService, OpenPdfService>();
        mauiAppBuilder.Services.AddSingleton<IDialogService, DialogService>();
        mauiAppBuilder.Services.AddSingleton<ISetStatusBarColorService, SetStatusBarColorService>();
        mauiAppBuilder.Services.AddSingleton<ISettingsService, SettingsService>();
        mauiAppBuilder.Services.AddSingleton<IFirebaseAnalyticsService, FirebaseAnalyticsService>();
        mauiAppBuilder.Services.AddSingleton<INotificationTopicsService, NotificationTopicsService>();
        mauiAppBuilder.Services.AddSingleton<IPushCancel, PushCancelService>();
        mauiAppBuilder.Services.AddSingleton<INotificationHelper, NotificationHelperService>();
        return mauiAppBuilder;
    }




    public static MauiAppBuilder RegisterViewModels(this MauiAppBuilder mauiAppBuilder)
    {
        mauiAppBuilder.Services.AddTransient<LoginViewModel>();
        mauiAppBuilder.Services.AddTransient<ServicesViewModel>();
        mauiAppBuilder.Services.AddTransient<GraphSettingsViewModel>();
        mauiAppBuilder.Services.AddTransient<AgreementsViewModel>();
        mauiAppBuilder.Services.AddTransient<InvoicesViewModel>();
        mauiAppBuilder.Services.AddTransient<SettingsViewModel>();
        mauiAppBuilder.Services.AddTransient<AgreementProposalsViewModel>();
        mauiAppBuilder.Services.AddTransient<AgreementSubscribeViewModel>();
        mauiAppBuilder.Services.AddTransient<AgreementMikroprodViewModel>();
        mauiAppBuilder.Services.AddTransient<AgreementMikroSubscribeViewModel>();
        mauiAppBuilder.Services.AddTransient<OperatingInformationViewModel>();
        mauiAppBuilder.Services.AddTransient<ErrorReportViewModel>();
        mauiAppBuilder.Services.AddTransient<MapViewModel>();
        mauiAppBuilder.Services.AddTransient<MapPositionPickerViewModel>();
        mauiAppBuilder.Services.AddTransient<MonitorViewModel>();
        mauiAppBuilder.Services.AddTransient<NotificationsViewModel>();
        mauiAppBuilder.Services.AddTransient<SpotPriceViewModel>();
        mauiAppBuilder.Services.AddTransient<SubscriptionsViewModel>();
        mauiAppBuilder.Services.AddTransient<HomePageViewModel>();
        mauiAppBuilder.Services.AddTransient<EventViewModel>();
        mauiAppBuilder.Services.AddTransient<MeasuredValueViewModel>();
        mauiAppBuilder.Services.AddTransient<SmartControlViewModel>();
        mauiAppBuilder.Services.AddTransient<AddDeviceViewModel>();
        mauiAppBuilder.Services.AddTransient<AddDeviceModelViewModel>();
        mauiAppBuilder.Services.AddTransient<DeviceConfirmationViewModel>();
        mauiAppBuilder.Services.AddTransient<SmartControlInfoViewModel>();
        mauiAppBuilder.Services.AddTransient<ServerDisturbancesViewModel>();
        mauiAppBuilder.Services.AddTransient<ConsumptionViewModel>();
        mauiAppBuilder.Services.AddTransient<EnergyAdvisorViewModel>();
        mauiAppBuilder.Services.AddTransient<HomeProfileViewModel>();
        mauiAppBuilder.Services.AddTransient<EditHomePageViewModel>();
        mauiAppBuilder.Services.AddTransient<OnboardingViewModel>();
        mauiAppBuilder.Services.AddTransient<MoreAboutHourPricePageViewModel>();

        return mauiAppBuilder;
    }




    public static MauiAppBuilder RegisterViews(this MauiAppBuilder mauiAppBuilder)
    {
        mauiAppBuilder.Services.AddTransient<LoginPage>();
        mauiAppBuilder.Services.AddTransient<ServicesPage>();
        mauiAppBuilder.Services.AddTransient<GraphSettingsPage>();
        mauiAppBuilder.Services.AddTransient<AgreementsPage>();
        mauiAppBuilder.Services.AddTransient<InvoicesPage>();
        mauiAppBuilder.Services.AddTransient<AgreementProposalsPage>();
        mauiAppBuilder.Services.AddTransient<SettingsPage>();
        mauiAppBuilder.Services.AddTransient<AgreementSubscribePage>();
        mauiAppBuilder.Services.AddTransient<OperatingInformationPage>();
        mauiAppBuilder.Services.AddTransient<ErrorReportPage>();
        mauiAppBuilder.Services.AddTransient<MapPage>();
        mauiAppBuilder.Services.AddTransient<MapPositionPickerPage>();
        mauiAppBuilder.Services.AddTransient<MonitorPage>();
        mauiAppBuilder.Services.AddTransient<NotificationsPage>();
        mauiAppBuilder.Services.AddTransient<SpotPricePage>();
        mauiAppBuilder.Services.AddTransient<SubscriptionsPage>();
        mauiAppBuilder.Services.AddTransient<HomePage>();
        mauiAppBuilder.Services.AddTransient<EventPage>();
        mauiAppBuilder.Services.AddTransient<AgreementMikroprodPage>();
        mauiAppBuilder.Services.AddTransient<AgreementMikroSubscribePage>();
        mauiAppBuilder.Services.AddTransient<MeasuredValuePage>();
        mauiAppBuilder.Services.AddTransient<SmartControlPage>();
        mauiAppBuilder.Services.AddTransient<AddDevicePage>();
        mauiAppBuilder.Services.AddTransient<AddDeviceModelPage>();
        mauiAppBuilder.Services.AddTransient<DeviceConfirmationPage>();
        mauiAppBuilder.Services.AddTransient<SmartControlInfoPage>();
        mauiAppBuilder.Services.AddTransient<ServerDisturbancesPage>();
        mauiAppBuilder.Services.AddTransient<ConsumptionPage>();
        mauiAppBuilder.Services.AddTransient<HomeProfilePage>();
        mauiAppBuilder.Services.AddTransient<EditHomePage>();
        mauiAppBuilder.Services.AddTransient<OnboardingPage>();
        mauiAppBuilder.Services.AddTransient<EnergyAdvisorPage>();
        mauiAppBuilder.Services.AddTransient<MoreAboutHourPricePage>();

        return mauiAppBuilder;
    }

    public static void InitAppCenter()
    {
        AppCenter.Start("ios=YOUR_APP_CENTER_IOS_KEY;android=YOUR_APP_CENTER_ANDROID_KEY", typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Crashes));
        Microsoft.AppCenter.Analytics.Analytics.TrackEvent("AppCenter Initialized");
    }


}
