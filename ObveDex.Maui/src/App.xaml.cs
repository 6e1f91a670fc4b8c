using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Maps;
using Microsoft.Maui.Maps.Handlers;
using ObveDex.Core;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.Enums;
using ObveDex.Core.Services;
using ObveDex.Maui.Controls;
using ObveDex.Maui.Helpers;
using Strings = ObveDex.Maui.Resources.Strings;

namespace ObveDex.Maui
{
    public partial class App : Microsoft.Maui.Controls.Application
    {
        private readonly IEventService eventService;

        public App(IEventService eventService)
        {
            InitializeComponent();
            Initialize();
            SetMainPage();

            WeakReferenceMessenger.Default.Register<LogoutMessage>(this, async (r, m) =>
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    // Log the user out
                    await Logout();
                    await Current.MainPage?.DisplayAlert(
                        Strings.BankID_Session_Expired_Title,
                        Strings.BankID_Session_Expired_Message, "OK");
                });
            });

            MapPinHandler.Mapper.AppendToMapping("MyCustomPinHandler", (handler, view) =>
      {
#if ANDROID
          if (view is CustomPin)
          {
              MapHelper.SetMarkerOptionIcon(handler.PlatformView, (view as CustomPin)?.PinType);
          }
#endif
      });

            MapHandler.Mapper.AppendToMapping("MyCustomMapHandler", (handler, view) =>
      {
          if (view is CustomMap)
          {
              MapHelper.CustomPins = (view as CustomMap)?.CustomPins;
          }
      });

            Microsoft.Maui.Handlers.DatePickerHandler.Mapper.AppendToMapping("CustomDatePickerCustomization", (handler, view) =>
            {
                if (view is CustomDatePicker_Droid customPicker)
                {
#if ANDROID
                    handler.PlatformView.BackgroundTintList =
                    Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.Transparent);

#endif
                }
            });

            this.eventService = eventService;
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Renew DST tokens when the user opens the app
            _ = Task.Run(async () =>
            {
                var loginMethod = (await DatabaseRepository.Current.LoadAllAsync<Core.Models.AppItems.UserItem>())?.FirstOrDefault()?.LoginMethod;
                if (loginMethod == LoginMethod.BankId)
                {
                    var refreshDstService = DependencyResolver.Resolve<IRefreshDstService>();
                    _ = await refreshDstService.TryRenewAsync();
                }
            });

            WeakReferenceMessenger.Default.Send(new Core.Services.AppResumedMessage("App resumed"));
            eventService.SyncEvents();
        }

        private void Initialize()
        {
            DatabaseRepository.Current.Init(DependencyResolver.Resolve<ILocalFileSystemService>().GetLocalPath("ObveDexDB.db3"));

            CreateTables();
        }

        private static void SetMainPage()
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                var shell = new AppShell();
                Current.MainPage = shell;
                await shell.GoToAsync("//Login");
            });
        }

        public static async Task Logout()
        {
            await DependencyResolver.Resolve<ILogoutService>().LogoutAsync();

            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                if (Current.MainPage is AppShell shell)
                {
                    await shell.ResetTabsToRootAsync();
                    await Shell.Current.GoToAsync("//Login");
                }
            });
        }

        public static void CreateTables()
        {
            var dbRepository = DatabaseRepository.Current;

            var types = new List<Type>();

            types.Add(typeof(Core.Models.AppItems.SubscriptionItem));
            types.Add(typeof(Core.Models.AppItems.UserItem));
            types.Add(typeof(Core.Models.AppItems.ServiceItem));
            types.Add(typeof(Core.Models.AppItems.OperatingInfoItem));
            types.Add(typeof(Core.Models.AppItems.MonitorItem));
            types.Add(typeof(Core.Models.AppItems.MonitorTriggedItem));
            types.Add(typeof(Core.Models.AppItems.SmartInsightsItems.EnergyAdviceItem));

            dbRepository.CreateTablesAsync(types).ConfigureAwait(false);
        }
    }
}
