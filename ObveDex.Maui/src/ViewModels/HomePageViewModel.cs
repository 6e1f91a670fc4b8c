/*
 * Main part of the home page view model. It holds the services and the bindable collections,
 * subscribes to service change events in the constructor, and routes lifecycle callbacks,
 * refreshes and change events into LoadAllDataAsync with force set to true. LoadAllDataAsync
 * awaits its loaders one after another, then collects and orders the widgets, and loads events
 * only after the busy flag is cleared. Navigation commands share the IsCommandExecuting flag, so a
 * second tap while one command runs is ignored.
 */
using CommunityToolkit.Maui.Core.Extensions;
using MvvmHelpers;
using ObveDex.Core;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.AppItems.SmartControlItems;
using ObveDex.Core.Models.AppItems.SmartInsightsItems;
using ObveDex.Core.Models.Enums;
using ObveDex.Maui.Handlers;
using ObveDex.Maui.Helpers;
using System.Windows.Input;

namespace ObveDex.Maui.ViewModels
{
    public partial class HomePageViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing fields for lazily created commands, each built on first access through ??=.
        /// </summary>
        private ICommand refreshHomeScreenCommand;
        private ICommand openServerDisturbancesCommand;
        private ICommand openHomeProfileCommand;
        private ICommand openEventsCommand;
        private ICommand openSmartInsightsCommand;
        private ICommand openOperatingInfoCommand;
        private ICommand openPageCommand;
        private ICommand dragLeaveWidgetCommand;
        private ICommand dragOverWidgetCommand;
        private ICommand dragWidgetCommand;
        private ICommand dropWidgetCommand;
        private ICommand openSmartControlInfoCommand;
        private ICommand renewAgreementCommand;
        private ICommand openEditHomePageCommand;
        private ICommand closeOperatingMessageCommand;

        /// <summary>
        /// Null means "use the current year or month". UpdateSmartInsights reads these to choose
        /// the month the comparison widgets show.
        /// </summary>
        public int? ElConsumptionViewYear;
        public int? ElConsumptionViewMonth;
		private bool isCompareActive = false;
        private List<SpotHourItem> spotHourItems;
		public ObservableRangeCollection<DeviceItemViewModel> CurrentSmartControlDevices { get; } = new();
        private readonly IWeatherService _weatherService;
        private readonly ISpotPricesService _spotPricesService;
        private readonly IConsumptionService _consumptionService;
        private readonly IConsumptionElService _consumptionElService;
        private readonly IAgreementService _agreementService;
        private readonly IInvoiceService _invoiceService;
        private readonly ISmartControlService _smartControlService;
		private readonly ISmartInsightsService _smartInsightsService;
		private readonly IServerDisturbanceService _serverDisturbanceService;
        private readonly IHomePageService _homePageService;
        private readonly IAppSettingsService _appSettingsService;
		private readonly IOperatingInfoService _operatingInfoService;
		/// <summary>
		/// WidgetsTemp is cleared at the start of each load and filled by the loaders. Widgets is
		/// what HasWidgets is computed from after ordering.
		/// </summary>
		public ObservableRangeCollectionSuppressor<WidgetItemViewModel> Widgets { get; } = new();
        public ObservableRangeCollectionSuppressor<WidgetItemViewModel> WidgetsTemp { get; } = new();
        public ObservableRangeCollectionSuppressor<WidgetItemViewModel> InitWidgets { get; } = new();

        public ObservableRangeCollection<InvoiceItemViewModel> NewInvoices { get; } = new();
        public ObservableRangeCollection<InvoiceItemViewModel> ExpiredInvoices { get; } = new();
        public ObservableRangeCollection<InvoiceItemViewModel> PartlyPaidInvoices { get; } = new();
        public ObservableRangeCollection<InvoiceItemViewModel> PaidInvoices { get; } = new();
        public ObservableRangeCollection<AgreementItemViewModel> CurrentAgreements { get; } = new();
        
        /// <summary>
        /// Stores the services and subscribes to five change events. Each of them ends in a forced
        /// LoadAllDataAsync, and the subscription-change handler also runs extra steps.
        /// </summary>
        public HomePageViewModel(
            IOperatingInfoService operationInfoService,
            IWeatherService weatherService,
            ISpotPricesService spotPricesService,
            IConsumptionService consumptionService,
			IInvoiceService invoiceService,
            IAgreementService agreementService,
            ISmartControlService smartControlService,
			IServerDisturbanceService serverDisturbanceService,
			ISmartInsightsService smartInsightsService,
			IHomePageService homePageService,
            IAppSettingsService appSettingsService,
            IConsumptionElService consumptionElService)
        {
			_operatingInfoService = operationInfoService;
            _weatherService = weatherService;
            _spotPricesService = spotPricesService;
            _consumptionService = consumptionService;
            _consumptionElService = consumptionElService;
            _invoiceService = invoiceService;
            _agreementService = agreementService;
            _smartControlService = smartControlService;
			_smartInsightsService = smartInsightsService;
			_serverDisturbanceService = serverDisturbanceService;
			_homePageService = homePageService;
            _appSettingsService = appSettingsService;
            SubscriptionService.CurrentSubscriptionChanged += SubscriptionService_CurrentSubscriptionChanged;
            _homePageService.WidgetSettingsChanged += HomePageService_WidgetSettingsChanged;
            _smartControlService.SmartControlChanged += SmartControlService_SmartControlChanged;
			_smartInsightsService.SmartInsightsChanged += SmartInsightsService_SmartInsightsChanged;
			_homePageService.AllDataChanged += HomePageService_AllDataChanged;
			// Stays false until a load has read the agreements.
			HasHourAgreement = false;
        }
		
		/// <summary>
		/// Being async void, it cannot let exceptions reach a caller, so everything is caught and
		/// logged here.
		/// </summary>
		public override async void OnAppearing()
        {
            try
            {
				base.OnAppearing();
                SubscribeToNotifications();
                await UpdateServerDisturbancesUI();
                CalculateGreatingPhrase();
            }
            catch (Exception ex)
            {
                ex.Print();
                Logger.LogException(ex, GetType().ToString());
            }
        }

        protected override async void OnThirtyMinutesPassed()
        {
            try
            {
                // using Forced load to occur on subscription change and scheduled refresh
                base.OnThirtyMinutesPassed();
                // A forced reload, the same as on a subscription change.
                await LoadAllDataAsync(true);
            }
            catch (Exception ex)
            {
                ShowExceptionDialog(ex, true);
            }
		}

		public override void Disappearing()
		{
			try
			{
				base.Disappearing();
                // Pairs with SubscribeToNotifications in OnAppearing so that notifications are
                // handled only while the page is shown.
                UnsubscribeToNotifications();
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, GetType().ToString());
			}
		}

		public override async void OnInitialize()
		{
			try
			{
				base.OnInitialize();
                SetSkeletonMargin();
				var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
				// Width in device-independent units. For example, 1080 pixels at density 2.625
				// gives about 411.4, so the ellipse is 711.4 by 261.4.
				var screenResolution = mainDisplayInfo.Width / mainDisplayInfo.Density;
				EllipseWidth = screenResolution + 300;
				EllipseHeight = screenResolution - 150;
				// Margin thresholds: above 510 gives 15, above 410 gives 12, above 389 gives 8,
				// and anything else gives 3. The width of 411.4 from the example above gives 12.
				int widgetTopMargin = screenResolution > 510 ? 15 : screenResolution > 410 ? 12 : screenResolution > 389 ? 8 : 3;
				WidgetMargin = new Thickness(0, widgetTopMargin, 0, 0);
				HasElConsumption = true;

                //initial load is forced
                await LoadAllDataAsync(true);
			}
			catch (Exception ex)
			{
				ShowExceptionDialog(ex, true);
			}
		}
        
		//reacts on changes of home page settings from edit settings page
        private async void HomePageService_WidgetSettingsChanged(object sender, bool e)
        {
            try
            {
                //force is required;
                await LoadAllDataAsync(true);
            }
            catch (Exception ex)
            {
                ex.Print();
                Logger.LogException(ex, GetType().ToString());
            }
		}

		private async void SmartControlService_SmartControlChanged(object sender, DeviceItem e)
		{
			try
			{
				//forcing required if widget setings has changed
				await LoadAllDataAsync(true);
			}
			catch (Exception ex)
			{
				ex.Print();
				Logger.LogException(ex, GetType().ToString());
			}
		}

		private async void SmartInsightsService_SmartInsightsChanged(object sender, HomeProfileItem e)
        {
			try
			{
				//forcing required if widget setings has changed
				await LoadAllDataAsync(true);
			}
			catch (Exception ex)
			{
				ex.Print();
				Logger.LogException(ex, GetType().ToString());
			}
        }

		private async void HomePageService_AllDataChanged(object sender, DeviceItem e)
		{
			try
			{
				//forcing required if widget setings has changed
				await LoadAllDataAsync(true);
			}
			catch (Exception ex)
			{
				ex.Print();
				Logger.LogException(ex, GetType().ToString());
			}
		}

		private async Task SubscriptionService_CurrentSubscriptionChanged(object sender, SubscriptionItem e)
        {
            try
            {
				// Subscription-dependent properties are updated before the reload so that bindings
				// reflect the new subscription while the data loads.
				TriggerUpdateOfSubscriptionRelatedProperties();
				//forcing required if subscription has changed
				await LoadAllDataAsync(true);

                // When any subscription from the last sync is inactive, the settings page is
                // refreshed and the home page is reloaded once more.
                if (SubscriptionService.SubscriptionsFromLastSync.Any(x => x.IsInactiveSubscription))
                {
                    var vm = DependencyResolver.Resolve<SettingsViewModel>();
                    await vm.RefreshSettingsPage();
                    await RefreshHomePage();
                }
                
                // Runs last, after both reloads.
                await SetUnseenEventsCounter();
            }
            catch (Exception ex)
            {
				ex.Print();
				Logger.LogException(ex, GetType().ToString());
			}
		}

        private async Task ShowOnboarding()
        {
            try
            {
                var currentVersion = AppInfo.VersionString;
                var storedVersion = await this.ExecuteRequestWithTryCatch(() => _appSettingsService.GetAppVersion());
                // A version string that differs from the stored one is saved first, then
                // onboarding is shown, so onboarding appears once per app version.
                if (!currentVersion.Equals(storedVersion))
                {
                    await this.ExecuteRequestWithTryCatch(() => _appSettingsService.SetAppVersion(currentVersion));
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        // Moves to the tab-less route first, then pushes the onboarding page on
                        // top of it.
                        await Shell.Current.GoToAsync("///NoTabBar");
                        await Shell.Current.GoToAsync("OnboardingPage");
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, GetType().ToString());
            }
        }

        /// <summary>
        /// Loads everything the home page shows for the current facility: the greeting, the weather,
        /// the agreements (which decide HasHourAgreement), every widget that is not hidden (loading
        /// placeholders first, in the stored order), and the events. A forced load also asks the
        /// services to refresh their caches.
        /// </summary>
        private async Task LoadAllDataAsync(bool force)
        {
            var selectedSubscription = SubscriptionService.CurrentSubscription;
            // With no subscription, or the empty placeholder subscription, nothing loads and the
            // busy flag is never set.
            if (selectedSubscription == null || selectedSubscription == SubscriptionService.EmptySubscription)
                return;

            // The flag covers only widget loading. The finally block clears it even if a loader
            // throws, while events load afterwards outside it.
            IsBusyLoadingInitWidgets = true;
            try
            {
                await ShowOnboarding();
                CalculateGreatingPhrase();

                // A missing settings result becomes an empty list, so the Contains checks in the
                // loaders never see null.
                WidgetSettings = await ExecuteRequestWithTryCatch(() => _homePageService.GetWidgetSettings(selectedSubscription.GroupId), false) ?? new List<string>();
                SetServiceType(selectedSubscription);
                // Loading placeholders are created before WidgetsTemp is cleared and refilled by
                // the loaders below.
                await CreateLoadingWidgets(selectedSubscription);
                WidgetsTemp.Clear();

                await LoadWeatherData(selectedSubscription, false);
                await LoadAgreementDataAsync(selectedSubscription, force, false);
                // Must follow the agreement load and come before the spot-price fetch, which is
                // the next step.
                HasHourAgreement = CurrentAgreements.Any(x => x.CanShowSpotPrices);

                await FetchSpotHourPriceAsync(selectedSubscription, force, true);
                await FetchConsumptionData(selectedSubscription, false);
                await LoadInvoiceDataAsync(selectedSubscription, force, false);
                await UpdateSmartInsights(selectedSubscription, false);
                await FetchCompareElHourvariableWidgetData(selectedSubscription, false);
                await LoadSmartControlDataAsync(selectedSubscription, false);

                // Runs only after every loader has finished adding to WidgetsTemp, then the
                // widgets are ordered.
                GetSubscriptionWidgets(selectedSubscription);
                await OrderWidgets(selectedSubscription);
                HasWidgets = Widgets.Any();
            }
            finally
            {
                IsBusyLoadingInitWidgets = false;
            }

            // A failure here propagates to the caller, because it sits outside the try block.
            await LoadEventsData(force, false);
        }

        private async Task UpdateServerDisturbancesUI()
        {
            try
            {
                var serverDisturbances = await this.ExecuteRequestWithTryCatch(() => _serverDisturbanceService.GetDataAsync(AppInfo.VersionString));
                // A null result counts as no disturbances, and then the text is not requested.
                DoesServerDisturbancesExist = serverDisturbances?.Any() ?? false;

                if (DoesServerDisturbancesExist)
                {
                    ServerDisturbancesText = await this.ExecuteRequestWithTryCatch(() => _serverDisturbanceService.FirstTitleAndNumberOfItemsAsync(AppInfo.VersionString));
                }
            }
            catch (Exception ex)
            {
				Logger.LogException(ex, GetType().ToString());
            }
        }

		/// <summary>
		/// IsBusy and IsRefreshing are reset in finally, so the refresh indicator stops even when
		/// the load fails.
		/// </summary>
		public ICommand RefreshHomeScreenCommand => refreshHomeScreenCommand ??= new Command(async(object param) =>
			{
				try 
				{		
                    IsBusy = true;
                    IsRefreshing = true;
                    CalculateGreatingPhrase();
                    SetSkeletonMargin();

                    // using forced load indirectly to reinitialize all VM data collections.
                    await LoadAllDataAsync(true);
				} 
				catch (Exception ex) 
				{
					ex.Print();
					ShowExceptionDialog(ex, true);
				} 
				finally { IsBusy = false;
                          IsRefreshing = false;}
			});

		public ICommand OpenServerDisturbancesCommand => openServerDisturbancesCommand ??= new Command(async() =>
		{
			// Shared guard: while another navigation command is running, this tap is ignored.
			if (IsCommandExecuting)
				return;
			IsCommandExecuting = true;
			try
			{
				await MainThread.InvokeOnMainThreadAsync(async () =>
				{
					await Shell.Current.GoToAsync("ServerDisturbancesPage");
				});
			}
			finally { IsCommandExecuting = false; }
		});
		
		public ICommand OpenHomeProfileCommand => openHomeProfileCommand ??= new Command(async() =>
        {
			if (IsCommandExecuting)
				return;
			IsCommandExecuting = true;
			try
			{
				await MainThread.InvokeOnMainThreadAsync(async() =>
				{
					// On iOS the app first switches to the consumption tab and then pushes the
					// profile page. Other platforms use one combined route. External users get the
					// ConsumptionPageExternal tab in both cases.
					if (DeviceInfo.Platform == DevicePlatform.iOS)
					{
						if (await IsExternalUser())
						{
							await Shell.Current.GoToAsync("//ConsumptionPageExternal");
							await Shell.Current.GoToAsync("HomeProfilePage");
						}
						else
						{
							await Shell.Current.GoToAsync("//ConsumptionPage");
							await Shell.Current.GoToAsync("HomeProfilePage");
						}
					}
					else
					{
						if (await IsExternalUser())
						{
							await Shell.Current.GoToAsync("//ConsumptionPageExternal/HomeProfilePage");
						}
						else
						{
							await Shell.Current.GoToAsync("//ConsumptionPage/HomeProfilePage");
						}
					}
				});
			}
			finally { IsCommandExecuting = false; }
        });
	}
}
