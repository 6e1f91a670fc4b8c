/*
 * Drives a page that shows hourly electricity spot prices for yesterday, today and tomorrow, as a
 * list of hours, a chart, and highlighted highest, lowest and current hours. OnAppearing and
 * RefreshCommand call LoadNordPoolSpotPricesAsync. That method fetches every hour item for an
 * area, and SortSpotItemsByDay splits them into three day lists. SetSelectedSpotDay and
 * SetSelectedDaySpotHourItems then narrow SpotHourItems to the chosen day and rebuild the view
 * collections and chart series. The day tabs come from SetSelectableSpotDays, which must run
 * before any load that has no selected day. Most commands share the IsCommandExecuting flag so
 * only one runs at a time, while refresh and the initial load use their own busy flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using MvvmHelpers;
using ObveDex.Core.Models.Enums;
using ObveDex.Maui.Controls.Charts;
using ObveDex.Core;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Maui.Helpers;

namespace ObveDex.Maui.ViewModels
{
    [QueryProperty(nameof(SpotHourItems), nameof(SpotHourItems))]
    [QueryProperty(nameof(ElAreaCode), nameof(ElAreaCode))]
    public partial class SpotPriceViewModel : BaseViewModel
    {
        #region Commands

        /// <summary>
        /// Created on the first read of MaxValuePressedCommand and reused for every later read, so
        /// bindings always get the same command instance.
        /// </summary>
        private ICommand maxValuePressedCommand;
        public event MaxValuePressedEventHandler MaxValuePressed;
        /// <summary>
        /// Raises MaxValuePressed with this view model as sender. A tap is dropped while another
        /// gated command is still marked running, and finally clears the gate even if a handler
        /// throws.
        /// </summary>
        public ICommand MaxValuePressedCommand => maxValuePressedCommand ??= new Command(async () =>
        {
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;
            try { MaxValuePressed?.Invoke(this); } finally { IsCommandExecuting = false; }
        });

        private ICommand minValuePressedCommand;
        public event MinValuePressedEventHandler MinValuePressed;
        /// <summary>
        /// Same pattern as MaxValuePressedCommand, raising MinValuePressed instead.
        /// </summary>
        public ICommand MinValuePressedCommand => minValuePressedCommand ??= new Command(async () =>
        {
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;
            try { MinValuePressed?.Invoke(this); } finally { IsCommandExecuting = false; }
        });

        private ICommand changeSpotDayCommand;
        public event ChangeSpotDayEventHandler ChangeSpotDayPressed;
        /// <summary>
        /// Takes the tapped day item as the command parameter; anything that is not a
        /// SpotDayViewItem is ignored without touching the gate.
        /// </summary>
        public ICommand ChangeSpotDayCommand => changeSpotDayCommand ??= new Command((param) =>
        {
            if(param is SpotDayViewItem item && param != null)
            {
                if (IsCommandExecuting)
                {
                    return;
                }
                IsCommandExecuting = true;
                // The day is applied before the event is raised, so handlers of
                // ChangeSpotDayPressed already see the new SelectedSpotDay, SelectedDate and hour
                // lists.
                SetSelectedSpotDay(item);
                try { ChangeSpotDayPressed?.Invoke(this); } finally { IsCommandExecuting = false; }
            }
        });

        private bool isBusyRefreshing;
        /// <summary>
        /// Bound to the pull-to-refresh state. RefreshCommand sets only this flag and does not
        /// check IsBusy or IsCommandExecuting.
        /// </summary>
        public bool IsBusyRefreshing
        {
            get => isBusyRefreshing;
            set
            {
                if (isBusyRefreshing == value) return;
                isBusyRefreshing = value;
                OnPropertyChanged(nameof(IsBusyRefreshing));
            }
        }

        private ICommand refreshCommand;
        /// <summary>
        /// Queues the reload on the main thread and returns at once; the true argument makes
        /// LoadNordPoolSpotPricesAsync sync prices from the service before reading them. Errors are
        /// printed and logged, not rethrown, and IsBusyRefreshing is cleared in every case.
        /// </summary>
        public ICommand RefreshCommand => refreshCommand ??= new Command(() =>
        {
            MainThread.BeginInvokeOnMainThread(async () => {
                try
                {
                    IsBusyRefreshing = true;
                    await LoadNordPoolSpotPricesAsync(true);
                }
                catch (Exception ex)
                {
                    ex.Print();
                    Logger.LogException(ex, GetType().ToString());
                }
                finally { IsBusyRefreshing = false; }
            });
        });

        private ICommand renewAgreementCommand;
        public ICommand RenewAgreementCommand => renewAgreementCommand ??= new Command(async () =>
        {
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;
            try
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    // The target depends on SelectedSubscription.IsLocalNetArea: subscriptions
                    // without it go to the top-level agreements route, the others to the
                    // agreements page under settings.
                    if (!SelectedSubscription.IsLocalNetArea)
                    {
                        await Shell.Current.GoToAsync("//AgreementsPage");
                    }
                    else
                    {
                        // On iOS the settings root is opened first and the internal page is pushed
                        // in a second step; other platforms use one combined route.
                        if (DeviceInfo.Platform == DevicePlatform.iOS)
                        {
                            await Shell.Current.GoToAsync("//SettingsPage");
                            await Shell.Current.GoToAsync("AgreementsPageInternal");
                        }
                        else
                        {
                            await Shell.Current.GoToAsync("//SettingsPage/AgreementsPageInternal");
                        }
                    }
                });
            }
            finally { IsCommandExecuting = false; }
        });

        private ICommand openMoreCommand;
        public ICommand OpenMoreCommand => openMoreCommand ??= new Command(async () =>
        {
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;
            try
            {
                // The analytics event is logged only after OpenAsync returns without throwing.
                await Browser.OpenAsync(MoreLink, BrowserLaunchMode.SystemPreferred);
                FirebaseAnalyticsService.LogEvent("link_open", "link_target", "timpriser_merinfo");
            }
            finally { IsCommandExecuting = false; }
        });

        private bool isCommandExecuting;
        /// <summary>
        /// Shared gate for the tap commands above. The private setter also raises a change for
        /// ChangeSpotDayCommand so bindings re-read that command.
        /// </summary>
        public bool IsCommandExecuting
        {
            get => isCommandExecuting;
            private set
            {
                if (isCommandExecuting == value) return;
                isCommandExecuting = value;
                OnPropertyChanged(nameof(ChangeSpotDayCommand));
                OnPropertyChanged(nameof(IsCommandExecuting));
            }
        }

        #endregion

        #region UI Props

        /// <summary>
        /// This and the two font sizes below are set once in OnInitialize from the display width.
        /// </summary>
        private double _unitFontSize;
        public double UnitFontSize
        {
            get => _unitFontSize;
            set
            {
                if (_unitFontSize == value) return;
                _unitFontSize = value;
                OnPropertyChanged(nameof(UnitFontSize));
            }
        }

        private double _fontSize;
        public double FontSize
        {
            get => _fontSize;
            set
            {
                if (_fontSize == value) return;
                _fontSize = value;
                OnPropertyChanged(nameof(FontSize));
            }
        }

        private double _textFontSize;
        public double TextFontSize
        {
            get => _textFontSize;
            set
            {
                if (_textFontSize == value) return;
                _textFontSize = value;
                OnPropertyChanged(nameof(TextFontSize));
            }
        }

        /// <summary>
        /// Holds the two chart series built by SetGraphValues; its contents are replaced while the
        /// collection instance stays the same.
        /// </summary>
        private ObservableRangeCollection<ChartItem> chartItems = new ObservableRangeCollection<ChartItem>();
        public ObservableRangeCollection<ChartItem> ChartItems
        {
            get => chartItems;
            private set
            {
                if (Equals(chartItems, value)) return;
                chartItems = value;
                OnPropertyChanged(nameof(ChangeSpotDayCommand));
                OnPropertyChanged(nameof(ChartItems));
            }
        }

        /// <summary>
        /// Set by Shell navigation through the QueryProperty attribute and by
        /// LoadNordPoolSpotPricesAsync with every fetched hour. SetSelectedDaySpotHourItems then
        /// overwrites it with the chosen day's list, so after a selection it holds one day only.
        /// </summary>
        private List<SpotHourItem> spotHourItems;
        public List<SpotHourItem> SpotHourItems
        {
            get => spotHourItems;
            set
            {
                if (Equals(spotHourItems, value)) return;
                spotHourItems = value;
                OnPropertyChanged(nameof(ChangeSpotDayCommand));
                OnPropertyChanged(nameof(SpotHourItems));
            }
        }

        private string _elAreaCode;

        /// <summary>
        /// When set, it takes precedence over the subscription's area code in
        /// LoadNordPoolSpotPricesAsync.
        /// </summary>
        public string ElAreaCode
        {
            get => _elAreaCode;
            set
            {
                if (string.Equals(_elAreaCode, value, StringComparison.Ordinal)) return;
                _elAreaCode = value;
                OnPropertyChanged(nameof(ElAreaCode));
            }
        }

        private SpotHourViewItem _highestValueItem;
        public SpotHourViewItem HighestValueItem
        {
            get => _highestValueItem;
            set
            {
                if (Equals(_highestValueItem, value)) return;
                _highestValueItem = value;
                OnPropertyChanged(nameof(HighestValueItem));
            }
        }

        private SpotHourViewItem _lowestValueItem;
        public SpotHourViewItem LowestValueItem
        {
            get => _lowestValueItem;
            set
            {
                if (Equals(_lowestValueItem, value)) return;
                _lowestValueItem = value;
                OnPropertyChanged(nameof(LowestValueItem));
            }
        }

        private SpotHourViewItem _currentItem;
        /// <summary>
        /// Describes the hour of the chosen day whose clock hour matches the current hour.
        /// </summary>
        public SpotHourViewItem CurrentItem
        {
            get => _currentItem;
            set
            {
                if (Equals(_currentItem, value)) return;
                _currentItem = value;
                OnPropertyChanged(nameof(CurrentItem));
            }
        }

        private SpotDayViewItem selectedSpotDay;
        public SpotDayViewItem SelectedSpotDay
        {
            get => selectedSpotDay;
            set
            {
                if (Equals(selectedSpotDay, value)) return;
                selectedSpotDay = value;
                OnPropertyChanged(nameof(ChangeSpotDayCommand));
                OnPropertyChanged(nameof(SelectedSpotDay));
            }
        }

        /// <summary>
        /// Starts at today's date. SetSelectedSpotDay moves it one day back or forward, and
        /// SetSelectedDaySpotHourItems compares it with today to pick the list.
        /// </summary>
        DateTime selectedDate = DateTime.Now.Date;
        public DateTime SelectedDate
        {
            get => selectedDate;
            set
            {
                if (DateTime.Equals(selectedDate, value)) return;
                selectedDate = value;
                OnPropertyChanged(nameof(ChangeSpotDayCommand));
                OnPropertyChanged(nameof(SelectedDate));
            }
        }

        private bool hasHourAgreement = false;
        public bool HasHourAgreement
        {
            get => hasHourAgreement;
            set
            {
                if (hasHourAgreement == value) return;
                hasHourAgreement = value;
                OnPropertyChanged(nameof(HasHourAgreement));
            }
        }

        private double averageSpotPrice;
        public double AverageSpotPrice
        {
            get => averageSpotPrice;
            set
            {
                if (averageSpotPrice == value) return;
                // The equality check runs on the raw value while the stored value is rounded to
                // one decimal, e.g. an average of 43.27 is stored and shown as 43.3.
                averageSpotPrice = Math.Round(value, 1);
                OnPropertyChanged(nameof(AverageSpotPrice));
            }
        }

        private bool tomorrowPricesAvailable = false;
        /// <summary>
        /// Set to true by SortSpotItemsByDay when tomorrow's list has items; SetSelectedSpotDay and
        /// SetSelectedDaySpotHourItems use it to choose between the hour list and the waiting
        /// animation.
        /// </summary>
        public bool TomorrowPricesAvailable
        {
            get => tomorrowPricesAvailable;
            set
            {
                if (tomorrowPricesAvailable == value) return;
                tomorrowPricesAvailable = value;
                OnPropertyChanged(nameof(ChangeSpotDayCommand));
                OnPropertyChanged(nameof(TomorrowPricesAvailable));
            }
        }

        bool showCoffeLottie = false;
        /// <summary>
        /// Shown instead of the hour list when tomorrow is selected and its prices are not yet
        /// available.
        /// </summary>
        public bool ShowCoffeLottie
        {
            get => showCoffeLottie;
            set
            {
                if (showCoffeLottie == value) return;
                showCoffeLottie = value;
                OnPropertyChanged(nameof(ShowCoffeLottie));
            }
        }

        private bool showEmptyState = false;
        public bool ShowEmptyState
        {
            get => showEmptyState;
            set
            {
                if (showEmptyState == value) return;
                showEmptyState = value;
                OnPropertyChanged(nameof(ShowEmptyState));
            }
        }

        private string emptyStateText;
        public string EmptyStateText
        {
            get => emptyStateText;
            set
            {
                if (string.Equals(emptyStateText, value, StringComparison.Ordinal)) return;
                emptyStateText = value;
                OnPropertyChanged(nameof(EmptyStateText));
            }
        }

        /// <summary>
        /// Public face of the private todaySpotHourItems property, which owns the backing field.
        /// Each assignment runs both setters, so change notifications for this name fire from both.
        /// </summary>
        public List<SpotHourItem> TodaySpotHourItems
        {
            get => todaySpotHourItems;
            set
            {
                if (Equals(TodaySpotHourItems, value)) return;
                todaySpotHourItems = value;
                OnPropertyChanged(nameof(ChangeSpotDayCommand));
                OnPropertyChanged(nameof(TodaySpotHourItems));
            }
        }
        private List<SpotHourItem> _todaySpotHourItems;
        private List<SpotHourItem> todaySpotHourItems
        {
            get => _todaySpotHourItems;
            set
            {
                if (Equals(_todaySpotHourItems, value)) return;
                _todaySpotHourItems = value;
                OnPropertyChanged(nameof(TodaySpotHourItems));
                OnPropertyChanged(nameof(ChangeSpotDayCommand));
                OnPropertyChanged(nameof(todaySpotHourItems));
            }
        }

        /// <summary>
        /// Same two-layer pattern as TodaySpotHourItems, holding the previous day's hours.
        /// </summary>
        public List<SpotHourItem> YesterdaySpotHourItems
        {
            get => yesterdaySpotHourItems;
            set
            {
                if (Equals(YesterdaySpotHourItems, value)) return;
                yesterdaySpotHourItems = value;
                OnPropertyChanged(nameof(ChangeSpotDayCommand));
                OnPropertyChanged(nameof(YesterdaySpotHourItems));
            }
        }
        private List<SpotHourItem> _yesterdaySpotHourItems;
        private List<SpotHourItem> yesterdaySpotHourItems
        {
            get => _yesterdaySpotHourItems;
            set
            {
                if (Equals(_yesterdaySpotHourItems, value)) return;
                _yesterdaySpotHourItems = value;
                OnPropertyChanged(nameof(YesterdaySpotHourItems));
                OnPropertyChanged(nameof(ChangeSpotDayCommand));
                OnPropertyChanged(nameof(yesterdaySpotHourItems));
            }
        }

        /// <summary>
        /// Same two-layer pattern as TodaySpotHourItems, holding the next day's hours.
        /// </summary>
        public List<SpotHourItem> TomorrowSpotHourItems
        {
            get => tomorrowSpotHourItems;
            set
            {
                if (Equals(TomorrowSpotHourItems, value)) return;
                tomorrowSpotHourItems = value;
                OnPropertyChanged(nameof(ChangeSpotDayCommand));
                OnPropertyChanged(nameof(TomorrowSpotHourItems));
            }
        }
        private List<SpotHourItem> _tomorrowSpotHourItems;
        private List<SpotHourItem> tomorrowSpotHourItems
        {
            get => _tomorrowSpotHourItems;
            set
            {
                if (Equals(_tomorrowSpotHourItems, value)) return;
                _tomorrowSpotHourItems = value;
                OnPropertyChanged(nameof(TomorrowSpotHourItems));
                OnPropertyChanged(nameof(ChangeSpotDayCommand));
                OnPropertyChanged(nameof(tomorrowSpotHourItems));
            }
        }

        private ObservableRangeCollection<SpotHourViewItem> spotHourViewItems = new ObservableRangeCollection<SpotHourViewItem>();
        /// <summary>
        /// Rows for the hour list, rebuilt by SetSelectedDaySpotHourItems on the main thread.
        /// </summary>
        public ObservableRangeCollection<SpotHourViewItem> SpotHourViewItems
        {
            get => spotHourViewItems;
            private set
            {
                if (Equals(spotHourViewItems, value)) return;
                spotHourViewItems = value;
                OnPropertyChanged(nameof(ChangeSpotDayCommand));
                OnPropertyChanged(nameof(SpotHourViewItems));
            }
        }

        private ObservableRangeCollection<SpotDayViewItem> spotDayViewItems = new ObservableRangeCollection<SpotDayViewItem>();
        /// <summary>
        /// Filled with the three day tabs by SetSelectableSpotDays.
        /// </summary>
        public ObservableRangeCollection<SpotDayViewItem> SpotDayViewItems
        {
            get => spotDayViewItems;
            private set
            {
                if (Equals(spotDayViewItems, value)) return;
                spotDayViewItems = value;
                OnPropertyChanged(nameof(ChangeSpotDayCommand));
                OnPropertyChanged(nameof(SpotDayViewItems));
            }
        }

        /// <summary>
        /// Opened by OpenMoreCommand in the system browser.
        /// </summary>
        public string MoreLink => "https://www.energy-company.example/timpriser";
        #endregion

        #region Constructor
        private readonly ISpotPricesService _spotPricesService;
        private readonly IAgreementService _agreementService;

        public SpotPriceViewModel(ISpotPricesService spotPricesService, IAgreementService agreementService)
        {
            _spotPricesService = spotPricesService;
            _agreementService = agreementService;
        }
        #endregion

        #region Base Viewmodel Implementations
        public override void OnAppearing()
        {
            // The empty state is shown before the load starts when no hour items are held yet.
            // LoadNordPoolSpotPricesAsync resets it and lets SetSelectedSpotDay decide again once
            // data is applied.
            if (SpotHourItems == null || !SpotHourItems.Any())
            {
                ShowEmptyState = true;
                EmptyStateText = "Problem med att visa dagens";
            }
            base.OnAppearing();
            MainThread.BeginInvokeOnMainThread(async () => {
                // IsBusy stops a second appearance from starting another load while one is
                // running. False means the stored prices are read without a sync first.
                if (IsBusy) return;
                IsBusy = true;
                try
                {
                    await LoadNordPoolSpotPricesAsync(false);
                }
                catch (Exception ex)
                {
                    ex.Print();
                    Logger.LogException(ex, GetType().ToString());
                }
                finally { IsBusy = false; }
            });
        }

        /// <summary>
        /// Declared async void so the agreement check can be awaited. Exceptions are caught here
        /// because the method returns no task for a caller to observe.
        /// </summary>
        public async override void OnInitialize()
        {
            try
            {
                base.OnInitialize();
                var displayInfo = DeviceDisplay.MainDisplayInfo;
                // Builds the day tabs before any load, so LoadNordPoolSpotPricesAsync can fall
                // back to the today tab.
                SetSelectableSpotDays();

                // Width divided by density gives device-independent units. For example, 1080
                // pixels at density 2.75 is about 392.7, which is above 370, so the larger sizes
                // 20, 16 and 14 are used.
                if (displayInfo.Width / displayInfo.Density > 370)
                {
                    FontSize = 20;
                    TextFontSize = 16;
                    UnitFontSize = 14;
                }
                else
                {
                    FontSize = 18;
                    TextFontSize = 14;
                    UnitFontSize = 12;
                }
                // CheckIfHourAgreementsAsync already sets HasHourAgreement itself; this assignment
                // stores the same value again.
                HasHourAgreement = await CheckIfHourAgreementsAsync();
            }
            catch (Exception ex)
            {
                ex.Print();
                Logger.LogException(ex, GetType().ToString());
            }
        }

        /// <summary>
        /// Only agreements that are not future ones count. HasHourAgreement becomes true when any
        /// of them has CanShowSpotPrices, and false when the request yields null or none qualify.
        /// showConnectionAlert is passed through to ExecuteRequestWithTryCatch.
        /// </summary>
        private async Task<bool> CheckIfHourAgreementsAsync(bool showConnectionAlert = true)
        {
            var sub = SubscriptionService.CurrentSubscription;
            var agreements = await ExecuteRequestWithTryCatch(() => _agreementService.GetAgreementsAsync(sub.Services, true), showConnectionAlert);
            var currentAgreements = agreements?.Where(a => !a.IsFutureAgreement);
            HasHourAgreement = currentAgreements?.Any(x => x.CanShowSpotPrices) ?? false;
            return HasHourAgreement;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Resets SelectedDate to today and replaces the tab collection with new yesterday, today
        /// and tomorrow items in that order, with today marked as selected. An existing
        /// SelectedSpotDay is kept; only a null one is replaced by the new today item.
        /// </summary>
        private void SetSelectableSpotDays()
        {
            SelectedDate = DateTime.Today;
            var yesterdaySpotDayItem = new SpotDayViewItem()
            {
                SpotDayName = "Igår",
                SpotDayType = SpotDayType.Yesterday,
                IsSelected = false
            };

            var todaySpotDayItem = new SpotDayViewItem()
            {
                SpotDayName = "Idag",
                SpotDayType = SpotDayType.Today,
                IsSelected = true
            };

            var tomorrowSpotDayItem = new SpotDayViewItem()
            {
                SpotDayName = "Imorgon",
                SpotDayType = SpotDayType.Tomorrow,
                IsSelected = false
            };

            SpotDayViewItems.ReplaceRange(new List<SpotDayViewItem>()
            {
                yesterdaySpotDayItem,
                todaySpotDayItem,
                tomorrowSpotDayItem
            });

            if (SelectedSpotDay == null)
            {
                SelectedSpotDay = new SpotDayViewItem();
                SelectedSpotDay = todaySpotDayItem;
            }
        }

        /// <summary>
        /// Moves the selection flag to selectedItem, sets SelectedDate for its day type, and
        /// decides between the empty state, the waiting animation and a rebuild of the hour rows.
        /// ShowEmptyState is cleared first, so only the chosen day's check can turn it back on.
        /// </summary>
        private void SetSelectedSpotDay(SpotDayViewItem selectedItem)
        {
            foreach (var item in SpotDayViewItems)
            {
                item.IsSelected = false;
            }

            SelectedSpotDay = selectedItem;
            SelectedSpotDay.IsSelected = true;
            ShowEmptyState = false;

            if (SelectedSpotDay.SpotDayType == SpotDayType.Yesterday)
            {
                SelectedDate = DateTime.Today.AddDays(-1);
                ShowCoffeLottie = false;
                // An empty or null list for the day shows the empty state with that day's message;
                // the rebuild below still runs.
                if(YesterdaySpotHourItems == null || YesterdaySpotHourItems.Count == 0)
                {
                    ShowEmptyState = true;
                    EmptyStateText = "Problem med att visa gårdagens";
                }
            }
            else if (SelectedSpotDay.SpotDayType == SpotDayType.Today)
            {
                SelectedDate = DateTime.Today;
                ShowCoffeLottie = false;
                if (TodaySpotHourItems == null || TodaySpotHourItems.Count == 0)
                {
                    ShowEmptyState = true;
                    EmptyStateText = "Problem med att visa dagens";
                }
            }
            else if (SelectedSpotDay.SpotDayType == SpotDayType.Tomorrow)
            {
                SelectedDate = DateTime.Today.AddDays(1);
                // While tomorrow's prices are missing, the hour rows and chart are left as they
                // were and the animation is shown instead.
                if (!TomorrowPricesAvailable)
                {
                    ShowCoffeLottie = true;
                    ShowEmptyState = false;
                }
            }
            else
            {
                // An unknown day type changes only the selection flags.
                return;
            }

            // For yesterday and today the rebuild runs even when their lists are empty;
            // SetSelectedDaySpotHourItems then falls back to today's list or clears the rows.
            if (SelectedSpotDay.SpotDayType != SpotDayType.Tomorrow || TomorrowPricesAvailable)
            {
                SetSelectedDaySpotHourItems();
            }
        }

        /// <summary>
        /// Splits the full fetched SpotHourItems by calendar date relative to today. It must run
        /// before SetSelectedSpotDay, which narrows SpotHourItems to one day. If SpotHourItems is
        /// null, all three lists become null.
        /// </summary>
        private void SortSpotItemsByDay()
        {
            var currentday = DateTime.Today;
            TodaySpotHourItems = SpotHourItems?.Where(x => x.SpotDate.Date == currentday)?.ToList();
            YesterdaySpotHourItems = SpotHourItems?.Where(x => x.SpotDate.Date == currentday.AddDays(-1).Date)?.ToList();
            TomorrowSpotHourItems = SpotHourItems?.Where(x => x.SpotDate.Date == currentday.AddDays(1).Date)?.ToList();

            // The flag is only turned on here; this method leaves it unchanged when tomorrow has
            // no items.
            if (TomorrowSpotHourItems?.Count > 0)
            {
                TomorrowPricesAvailable = true;
            }
        }

        /// <summary>
        /// Picks the list for SelectedDate and publishes it as SpotHourItems with its average, then
        /// derives the current, highest and lowest hours, the rows and the chart. Yesterday or
        /// tomorrow is used only when SelectedDate is before or after today and that list has
        /// items. Otherwise today's list is used, so selecting yesterday with no yesterday data
        /// fills the rows with today's hours behind the empty state.
        /// </summary>
        private void SetSelectedDaySpotHourItems()
        {
            if (YesterdaySpotHourItems?.Count > 0 && SelectedDate.Date < DateTime.Now.Date)
            {
                SpotHourItems = YesterdaySpotHourItems;
                AverageSpotPrice = YesterdaySpotHourItems.Average(x => x.Price);
            }
            else if (TomorrowSpotHourItems?.Count > 0 && SelectedDate.Date > DateTime.Now.Date)
            {
                SpotHourItems = TomorrowSpotHourItems;
                AverageSpotPrice = TomorrowSpotHourItems.Average(x => x.Price);
            }
            else
            {
                SpotHourItems = TodaySpotHourItems;
                // Today's list may be null or empty, so the average falls back to 0 instead of
                // calling Average on no items, which would throw.
                AverageSpotPrice = TodaySpotHourItems?.Any() == true ? TodaySpotHourItems.Average(x => x.Price) : 0;
            }

            if (SpotHourItems?.Count > 0)
            {
                // Matches on clock hour only, so for yesterday or tomorrow it picks the same hour
                // of that day. Hour reads e.g. 14-15, or 23-00 across midnight. With no match, the
                // price is null and the hour text is just a dash.
                var currentItem = SpotHourItems.FirstOrDefault(x => x.SpotDate.Hour == DateTime.Now.Hour);
                CurrentItem = new SpotHourViewItem()
                {
                    PriceFormatted = currentItem?.PriceFormatted.Trim(),
                    Date = currentItem?.SpotDate,
                    Hour = $"{currentItem?.SpotDate:HH}-{currentItem?.SpotDate.AddHours(1):HH}"
                };

                // Descending order puts the maximum first and the minimum last; e.g. prices 30,
                // 50, 10, 50 give highest 50 and lowest 10. The lookups below take the first hour
                // in list order with that price, here the second item for 50.
                var orderedSpotHours = SpotHourItems.OrderByDescending(i => i.Price);
                var highestPrice = orderedSpotHours.FirstOrDefault()?.Price ?? 0;
                var lowestPrice = orderedSpotHours.LastOrDefault()?.Price ?? 0;
                var highestSpotHourValue = SpotHourItems.FirstOrDefault(x => HaveSamePrice(x, highestPrice));
                var lowestSpotHourValue = SpotHourItems.FirstOrDefault(x => HaveSamePrice(x, lowestPrice));

                // These must be assigned before the deferred row building below runs, because
                // GetIconColor and GetIcon compare against their PriceFormatted.
                HighestValueItem = new SpotHourViewItem()
                {
                    PriceFormatted = highestSpotHourValue.PriceFormatted,
                    Date = highestSpotHourValue.SpotDate,
                    Hour = $"{highestSpotHourValue.SpotDate:HH}-{highestSpotHourValue.SpotDate.AddHours(1):HH}",
                    IsHighest = true
                };
                LowestValueItem = new SpotHourViewItem()
                {
                    PriceFormatted = lowestSpotHourValue.PriceFormatted,
                    Date = lowestSpotHourValue.SpotDate,
                    Hour = $"{lowestSpotHourValue.SpotDate:HH}-{lowestSpotHourValue.SpotDate.AddHours(1):HH}",
                    IsLowest = true
                };

                // Row building is queued on the main thread. The lambda reads SpotHourItems when
                // it runs, while highestPrice and lowestPrice are captured now. Every hour with an
                // extreme price is flagged, not only the first one found above.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    //Add spothourviewitems
                    var spotHours = SpotHourItems.Select(x => new SpotHourViewItem()
                    {
                        Date = x.SpotDate,
                        Hour = $"{x.SpotDate:HH} - {x.SpotDate.AddHours(1):HH}",
                        Month = $"{x.SpotDate.Day} {x.SpotDate.GetShortMonthName().ToLower()}",
                        PriceFormatted = x.PriceFormatted,
                        Status = x.Status,
                        StatusIconColor = GetStatusIconColor(x),
                        IconColor = GetIconColor(x),
                        Icon = GetIcon(x),
                        IsHighest = HaveSamePrice(x, highestPrice),
                        IsLowest = HaveSamePrice(x, lowestPrice),
                        IsFirstItem = IsFirstItemInList(x, SpotHourItems),
                        IsLastItem = IsLastItemInList(x, SpotHourItems),
                    });

                    SpotHourViewItems.ReplaceRange(spotHours);
                });

                SetGraphValues(SpotHourItems);
            }
            else
            {
                // With no hours for the chosen day, both the rows and the chart series are
                // emptied.
                SpotHourViewItems.Clear();
                ChartItems.Clear();
            }

            // Re-shows the animation when tomorrow is selected but its prices are not yet
            // available.
            if (SelectedSpotDay.SpotDayType.Equals(SpotDayType.Tomorrow) && !TomorrowPricesAvailable)
            {
                ShowCoffeLottie = true;
            }
        }


        #endregion

        #region Helper methods
        /// <summary>
        /// Fetches hour items for the area, splits them by day and re-applies the selected day. A
        /// null result becomes an empty list, so all day lists end up empty and the empty state can
        /// show.
        /// </summary>
        private async Task LoadNordPoolSpotPricesAsync(bool refresh)
        {
            // A refresh fetches the day's prices anew; otherwise the cached ones serve.
            if (refresh)
            {
                await ExecuteRequestWithTryCatch(() => _spotPricesService.SyncNordPoolSpotPricesAsync(), true);
            }

            // ElAreaCode from navigation wins; otherwise the selected subscription's code is used,
            // and both may be null.
            var elAreaCode = ElAreaCode ?? SelectedSubscription?.ElAreaCode;
            var spotHourItems = await ExecuteRequestWithTryCatch(() => _spotPricesService.GetNordPoolSpotHourItemsAsync(elAreaCode), true);

            SpotHourItems = spotHourItems ?? new List<SpotHourItem>();
            SortSpotItemsByDay();
            ShowEmptyState = false;
            // First throws when no today tab exists, so SetSelectableSpotDays must have filled
            // SpotDayViewItems before a load with no selection.
            SetSelectedSpotDay(SelectedSpotDay ?? SpotDayViewItems.First(x => x.SpotDayType == SpotDayType.Today));
        }

        /// <summary>
        /// Exact double comparison. It matches here because the prices compared come from the same
        /// items' Price values.
        /// </summary>
        private static bool HaveSamePrice(SpotHourItem spotHourItem, double price) => spotHourItem.Price == price;

        /// <summary>
        /// Flags the row that ends the list by comparing with == against the last element of
        /// spotHourItems.
        /// </summary>
        private bool IsLastItemInList(SpotHourItem x, List<SpotHourItem> spotHourItems)
        {
            if (x == spotHourItems.LastOrDefault())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Flags the row that starts the list by comparing with == against the first element of
        /// spotHourItems.
        /// </summary>
        private bool IsFirstItemInList(SpotHourItem x, List<SpotHourItem> spotHourItems)
        {
            if (x == spotHourItems.FirstOrDefault())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds two chart series from the chosen day's hours: status 1 hours go into the solid
        /// series with Id 0, and status 0 hours into the dashed series with Id 2. Hours with any
        /// other status are left out of the chart. Each point carries the price as a float Value
        /// and the formatted price as HiddenValue.
        /// </summary>
        private void SetGraphValues(List<SpotHourItem> spotHourItems)
        {
            var validItems = spotHourItems
                .Where(x => x.Status == 1)
                .Select(i => new ChartValueItem()
                {
                    Date = i.SpotDate,
                    Label = i.SpotDate.GetLabelName(PeriodType.SimpleHour),
                    Value = (float)i.Price,
                    Tag = $"{i.SpotDate.GetTag(PeriodType.Year)}-{i.SpotDate.GetTag(PeriodType.Month)}-{i.SpotDate.GetTag(PeriodType.Day)}-{i.SpotDate.GetTag(PeriodType.Hour)}",
                    HiddenValue = i.PriceFormatted,
                })
                .ToList();

            var provisionalItems = spotHourItems
                .Where(x => x.Status == 0)
                .Select(i => new ChartValueItem()
                {
                    Date = i.SpotDate,
                    Label = i.SpotDate.GetLabelName(PeriodType.SimpleHour),
                    Value = (float)i.Price,
                    Tag = $"{i.SpotDate.GetTag(PeriodType.Year)}-{i.SpotDate.GetTag(PeriodType.Month)}-{i.SpotDate.GetTag(PeriodType.Day)}-{i.SpotDate.GetTag(PeriodType.Hour)}",
                    HiddenValue = i.PriceFormatted,
                })
                .ToList();

            var validItem = new ChartItem()
            {
                Id = 0,
                IsVisible = true,
                Color = ApplicationExtension.WidgetGreenColor(Application.Current),
                Items = new List<ChartValueItem>(validItems),
                LineWidth = 1 * (float)DeviceDisplay.MainDisplayInfo.Density,
                FillColor = ApplicationExtension.WidgetGreenColor(Application.Current)
            };

            var provisionalItem = new ChartItem()
            {
                Id = 2,
                IsVisible = true,
                Color = ApplicationExtension.WidgetGreenColor(Application.Current),
                Items = new List<ChartValueItem>(provisionalItems),
                UseDashedEffect = true,
                LineWidth = 1 * (float)DeviceDisplay.MainDisplayInfo.Density,
                FillColor = ApplicationExtension.WidgetGreenColor(Application.Current)
            };

            // Both series are swapped in through one ReplaceRange call, so the collection's
            // contents change in a single operation.
            ChartItems.ReplaceRange(new List<ChartItem>()
            {
                validItem,
                provisionalItem
            });
        }

        /// <summary>
        /// Handlers receive only the view model as sender; no day or value is passed, so
        /// subscribers read what they need from its properties.
        /// </summary>
        public delegate void ChangeSpotDayEventHandler(object sender);
        public delegate void MaxValuePressedEventHandler(object sender);
        public delegate void MinValuePressedEventHandler(object sender);

        /// <summary>
        /// Compares formatted price text, so any hour whose text equals the highest item's gets the
        /// error color, and any equal to the lowest gets the success color. When all prices are
        /// equal, the highest check comes first and wins. The resource must exist and be a Color,
        /// or the lookup or the cast throws.
        /// </summary>
        private Color GetIconColor(SpotHourItem spotHourItem)
        {
            if (spotHourItem.PriceFormatted == HighestValueItem.PriceFormatted)
            {
                return (Color)Application.Current.Resources["ErrorColor"];
            }
            else if (spotHourItem.PriceFormatted == LowestValueItem.PriceFormatted)
            {
                return (Color)Application.Current.Resources["SuccessGreenColor"];
            }
            else
            {
                return (Color)Application.Current.Resources["PlainWhite"];
            }
        }
        /// <summary>
        /// Hours whose status is not 1, such as the status 0 hours drawn dashed in the chart, get
        /// the dark primary color; status 1 hours get plain white.
        /// </summary>
        private Color GetStatusIconColor(SpotHourItem spotHourItem)
        {
            if (spotHourItem.Status != 1)
            {
                return ApplicationExtension.DarkPrimaryColor(Application.Current);
            }
            else
            {
                return (Color)Application.Current.Resources["PlainWhite"];
            }
        }

        /// <summary>
        /// Like GetIconColor, this matches on formatted price text: the highest price gets the up
        /// arrow, and every other hour, lowest included, gets the down arrow resource.
        /// </summary>
        private string GetIcon(SpotHourItem spotHourItem)
        {
            if (spotHourItem.PriceFormatted == HighestValueItem.PriceFormatted)
            {
                return Application.Current.Resources["ArrowUpIcon"].ToString();
            }
            else if (spotHourItem.PriceFormatted == LowestValueItem.PriceFormatted)
            {
                return Application.Current.Resources["ArrowDownIcon"].ToString();
            }
            else
            {
                return Application.Current.Resources["ArrowDownIcon"].ToString();
            }
        }
        #endregion
    }
}
