/*
 * Drives a consumption screen that shows a subscription's services as chart series, a table and
 * cursor readouts. Init builds the service toggles and the selectable periods, and picks the first
 * date and period; assigning SelectedPeriod then calls LoadGraph. LoadGraph runs on the main
 * thread and awaits LoadConsumptionAsync, which fetches consumption for the selected services from
 * IConsumptionService and returns one ChartItem per service, plus a dashed compare series when
 * compare is on. LoadGraph then feeds the table builder and resets the interval bounds and the
 * navigation flags. The flags isInitializing, switchingDates, switchingPeriods and loadingPeriods
 * stop a reload from starting while several properties change in one step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ObveDex.Controls.Charts;
using ObveDex.Core;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos;
using ObveDex.Core.Models.Enums;
using ObveDex.Core.Services;
using ObveDex.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ObveDex.ViewModels
{
    /// <summary>
    /// View model for consumption charts and tables. It holds the chart, table and readout data in
    /// observable properties, and most setters both raise PropertyChanged and start reloads, so the
    /// order of assignments matters.
    /// </summary>
    public class ConsumptionViewModel : BaseViewModel
    {
        #region -- Private helpers --

        private ICommand loadMoreCommand;
        private ICommand segmentSelectedCommand;
        private int selectedTabViewIndex;
        private ICommand selectServiceItemCommand;
        private ServiceItemViewModel selectedServiceItem;
        private ICommand compareCommand;
        /// <summary>
        /// Default picker bounds, from today back ten years. Each successful LoadGraph replaces
        /// them with the range of dates actually loaded.
        /// </summary>
        private DateTime intervalMaximumDate = DateTime.Today;
        private DateTime intervalMinimumDate = DateTime.Today.AddYears(-10);
        /// <summary>
        /// The selected interval within the loaded range. LoadGraph resets it to the full range,
        /// and IntervalDateChangedCommand reads it to filter ChartEntries.
        /// </summary>
        private DateTime selectedIntervalMaxDate;
        private DateTime selectedIntervalMinDate;
        private TimeSpan selectedIntervalMinTime;
        private TimeSpan selectedIntervalMaxTime;
        private ICommand intervalDateChangedCommand;
        private ICommand selectedPeriodTypeCommand;
        private ICommand previousPeriodValueCommand;
        private ICommand nextPeriodValueCommand;
        private ICommand previousComparePeriodValueCommand;
        private ICommand nextComparePeriodValueCommand;
        private ICommand selectedDateChangedCommand;
        private ICommand sliderValueChangeCommand;
        private ICommand selectedChartEntriesChangedCommand;
        /// <summary>
        /// Cursor readouts for the current series. The same instance is updated in place by
        /// SelectedChartEntriesChangedCommand and AddSelectedChartEntry rather than replaced.
        /// </summary>
        private ObservableCollection<ChartEntryViewModel> selectedChartEntries = new ObservableCollection<ChartEntryViewModel>();
        /// <summary>
        /// Cursor readouts for the dashed compare series, kept in step with selectedChartEntries
        /// per service type.
        /// </summary>
        private ObservableCollection<ChartEntryViewModel> selectedCompareChartEntries = new ObservableCollection<ChartEntryViewModel>();
        /// <summary>
        /// The series the chart shows. Interval filtering may replace it with a trimmed copy.
        /// </summary>
        private ObservableCollection<ChartItem> chartEntries;
        /// <summary>
        /// The full series from the last load. Interval filtering always starts from this, so
        /// widening the interval again restores points.
        /// </summary>
        private ObservableCollection<ChartItem> unfilteredChartEntries;
        private ObservableCollection<ServiceItemViewModel> serviceItems;
        private ObservableCollection<PeriodItemViewModel> periods;
        private string selectedPeriodValueText;
        private string selectedComparePeriodValueText;
        private ObservableCollection<ConsumptionTableItem> tableItems;
        private PeriodItemViewModel selectedPeriod;
        private DateTime maximumDate = DateTime.Today;
        private DateTime minimumDate = DateTime.Today.AddYears(-10);
        private DateTime selectedDate = DateTime.Today;
        /// <summary>
        /// Placeholder compare date. SetSelectablePeriods and the IsCompareActive setter replace it
        /// with a date one year before SelectedDate.
        /// </summary>
        private DateTime compareDate = DateTime.Today.AddYears(-10);
        /// <summary>
        /// Date of the point last touched on the chart. The SelectedPeriod setter moves
        /// SelectedDate here when the table tab is not active, so changing period keeps the focused
        /// point.
        /// </summary>
        private DateTime graphSelectedDate;
        private bool isGraphsInitialized;
        /// <summary>
        /// Tag of the first chart value under the cursor, turned into a string for binding.
        /// </summary>
        private string selectedEntryTag;
        private string noDataViewMessage;
        private bool noDataViewIsVisible;
        private bool isPreviousDateEnabled;
        private bool isNextDateEnabled;
        private bool isPreviousCompareDateEnabled;
        private bool isNextCompareDateEnabled;
        /// <summary>
        /// True while a graph load or an interval refilter is running. LoadMoreCommand and
        /// IntervalDateChangedCommand return early while it is set.
        /// </summary>
        private bool loadingGraph;
        private string consumptionDescription;
        private bool isCompareActive;
        private string previousSwipeTitle;
        private string nextSwipeTitle;
        private Thickness touchedXPosition;
        /// <summary>
        /// Set by the four period-step commands around their own reload, so
        /// SelectedDateChangedCommand skips starting a second one.
        /// </summary>
        private bool switchingDates;
        /// <summary>
        /// True for the length of Init, so date changes made during setup do not start reloads
        /// through SelectedDateChangedCommand.
        /// </summary>
        private bool isInitializing;
        /// <summary>
        /// While true, the SelectedPeriod setter ignores every assignment.
        /// </summary>
        private bool loadingPeriods;
        /// <summary>
        /// Set by the SelectedPeriod setter while it moves SelectedDate and reloads, to suppress
        /// SelectedDateChangedCommand.
        /// </summary>
        private bool switchingPeriods;
        private SubscriptionItem selectedSubscription;
        /// <summary>
        /// Resolved once in the constructor and used for both the sync and the fetch calls in
        /// LoadConsumptionAsync.
        /// </summary>
        private readonly IConsumptionService consumptionService;
        /// <summary>
        /// True when the table tab ("2") is the active segment. It decides whether a period change
        /// moves SelectedDate to graphSelectedDate.
        /// </summary>
        private bool isTableSelected = false;

        #endregion

        #region -- Constructor --

        public ConsumptionViewModel()
        {
            // The service comes from the shared ComponentContainer, so the view model can be built
            // with no arguments. Nothing else is set up until Init runs.
            consumptionService = ComponentContainer.Current.Resolve<IConsumptionService>();
        }

        #endregion

        #region -- Public methods --

        /// <summary>
        /// Entry point for a subscription. It must run before any command, because LoadGraph,
        /// LoadConsumptionAsync and the period logic all read selectedSubscription and
        /// ServiceItems.
        /// </summary>
        public void Init(SubscriptionItem selectedSubscription)
        {
            try
            {
                // isInitializing blocks SelectedDateChangedCommand while SetSelectablePeriods
                // assigns the first dates. The reload comes only from the SelectedPeriod setter.
                isInitializing = true;
                IsBusy = true;
                this.selectedSubscription = selectedSubscription;

                // Services are sorted by ServiceType, so the toggles and chart series keep a fixed
                // order. Users who are not external count every service as day-measured; external
                // users count only services with IsHourMeasured. If Services is null, the ?. chain
                // yields null, the collection constructor throws, and the catch below logs it.
                ServiceItems = new ObservableCollection<ServiceItemViewModel>(selectedSubscription.Services
                    ?.OrderBy(service => service.ServiceType)
                    ?.Select(service => new ServiceItemViewModel(service, true)
                    {
                        IsDayMeasured = (!IsExternalUser || (service.IsHourMeasured))
                    }));

                // The heading follows the mix of services. Production plus either consumption type
                // gives the combined text, and a single plain Consumption service gives the
                // electricity text. Any other mix, for example Consumption with
                // ConsumptionRemoted, gives the generic text.
                if (ServiceItems?.Any(x => x.ServiceType == ServiceType.ProductionAndConsumption) == true &&
                    ServiceItems?.Any(x => x.ServiceType == ServiceType.Consumption ||
                                           x.ServiceType == ServiceType.ConsumptionRemoted) == true)
                {
                    ConsumptionDescription = Strings.Gen_Consumption_Production;
                }
                else if (ServiceItems?.Count() == 1 && ServiceItems?.FirstOrDefault()?.ServiceType ==
                         ServiceType.Consumption)
                {
                    ConsumptionDescription = Strings.Gen_El_Consumption;
                }
                else
                {
                    ConsumptionDescription = Strings.Gen_Your_Consumption;
                }

                // Runs after ServiceItems is assigned, because the SelectedPeriod setter it
                // triggers selects and deselects entries of ServiceItems.
                SetSelectablePeriods();
            }
            catch (Exception ex)
            {
                // Errors are printed and swallowed, so Init never throws to its caller. The
                // finally block still clears the busy flags.
                ex.Print();
            }
            finally
            {
                IsBusy = false;
                isInitializing = false;
            }
        }

        #endregion

        #region -- Private methods --

        /// <summary>
        /// Reloads chart, table, interval bounds and messages for the current period, date, compare
        /// date and selected services. The work is posted to the main thread, so callers return
        /// before it finishes.
        /// </summary>
        private void LoadGraph()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // With no network nothing is fetched. The previous chart stays and an error is
                // shown.
                if (!NetStatusHelper.IsConnected)
                {
                    LoadingGraph = false;
                    ShowNoNetworkError();
                    return;
                }
                // Clearing IsGraphsInitialized and raising LoadingGraph before the await lets
                // bound views show a loading state during the fetch.
                IsGraphsInitialized = false;
                LoadingGraph = true;
                // A null result means the fetch failed, or the response did not match the current
                // period or dates. The method stops and the previous chart stays.
                var chartEntries = await LoadConsumptionAsync();
                if (chartEntries == null)
                {
                    LoadingGraph = false;
                    return;
                }

                // Both properties point to the same collection at first. A later interval filter
                // swaps only ChartEntries, so UnfilteredChartEntries keeps the full data.
                ChartEntries = new ObservableCollection<ChartItem>(chartEntries);
                UnfilteredChartEntries = ChartEntries;
                // The table is built from the raw list, not from the filtered chart. It fills in
                // later on a background task.
                LoadTableItems(chartEntries);

                try
                {
                    // Latest point date across every series, including hidden and compare series.
                    // With no points at all it falls back to MaximumDate.
                    var maxdate =
                        (chartEntries.SelectMany(x => x.Items).OrderByDescending(x => x.Date).FirstOrDefault())
                        ?.Date ?? MaximumDate;

                    // Earliest point date across every series, falling back to MinimumDate when
                    // there are no points.
                    var mindate = (chartEntries.SelectMany(x => x.Items)?.OrderBy(x => x.Date).FirstOrDefault())
                                      ?.Date ?? MinimumDate;

                    // The far 1900 and 2100 bounds are assigned first and then overwritten. Each
                    // setter therefore sees two different values and raises its change
                    // notifications on every load, even when the data range is unchanged.
                    IntervalMaximumDate = new DateTime(2100, 1, 1);
                    IntervalMinimumDate = new DateTime(1900, 1, 1);
                    // Seconds are dropped from the bounds: a latest point at 14:37:52 gives a
                    // maximum of 14:37:00, while the TimeOfDay values below keep the seconds.
                    IntervalMaximumDate = new DateTime(maxdate.Year, maxdate.Month, maxdate.Day, maxdate.Hour,
                        maxdate.Minute, 0);
                    IntervalMinimumDate = new DateTime(mindate.Year, mindate.Month, mindate.Day, mindate.Hour,
                        mindate.Minute, 0);
                    // These setters run IntervalDateChangedCommand, but LoadingGraph is still true
                    // at this point, so the command returns at once and ChartEntries stays
                    // unfiltered.
                    SelectedIntervalMaxTime = maxdate.TimeOfDay;
                    SelectedIntervalMinTime = mindate.TimeOfDay;
                    SelectedIntervalMaxDate = new DateTime(maxdate.Year, maxdate.Month, maxdate.Day, maxdate.Hour,
                        maxdate.Minute, 0);
                    SelectedIntervalMinDate = new DateTime(mindate.Year, mindate.Month, mindate.Day, mindate.Hour,
                        mindate.Minute, 0);

                    // Earliest StartDate among the selected services. If none is selected,
                    // FirstOrDefault gives null, the property access throws, the catch prints it,
                    // and SetDateSwitchEnabled is skipped for this load.
                    MinimumDate = ServiceItems.Where(x => x.IsSelected).OrderBy(x => x.StartDate).FirstOrDefault().StartDate;
                    SetDateSwitchEnabled();
                }
                catch (Exception ex)
                {
                    ex.Print();
                }

                try
                {
                    // This has its own try so that a failure while choosing the message cannot
                    // undo the bounds already set, and LoadingGraph is still cleared below.
                    DisplayEmptyConsumptionMessage();
                }
                catch (Exception ex)
                {
                    ex.Print();
                }

                // Cleared last, so the loading state covers the whole update, including the table
                // start and the message.
                LoadingGraph = false;
            });
        }

        /// <summary>
        /// Fetches consumption for the selected service types and turns it into chart series. It
        /// returns null on any error or when the response does not match the current period,
        /// SelectedDate or CompareDate.
        /// </summary>
        private async Task<List<ChartItem>> LoadConsumptionAsync()
        {
            try
            {
                var chartItems = new List<ChartItem>();

                // Services whose type is not selected in ServiceItems. Their data is handed to
                // SyncServicesConsumptionsAsync, whose task is not awaited, so the fetch below
                // goes ahead without waiting for it.
                var servicesItems = selectedSubscription.Services.Where(x =>
                    ServiceItems.Where(a => !a.IsSelected)
                        .Select(c => c.ServiceType)
                        .Contains(x.ServiceType));

                if (servicesItems != null && servicesItems.Any())
                {
                    consumptionService.SyncServicesConsumptionsAsync(servicesItems,
                        selectedPeriod.PeriodType, SelectedDate,
                        isCompareActive ? (DateTime?) CompareDate : null);
                }

                // Only the types selected in ServiceItems are requested. The compare date is sent
                // only while compare is on, otherwise null.
                var services = selectedSubscription.Services.Where(x =>
                    ServiceItems.Where(a => a.IsSelected).Select(c => c.ServiceType).Contains(x.ServiceType));
                var res = await consumptionService.GetServicesConsumptionsAsync(selectedSubscription,
                    selectedPeriod.PeriodType, SelectedDate, services.Select(x => x.ServiceType),
                    isCompareActive ? (DateTime?) CompareDate : null);

                // Drops responses for another period type. An empty result also returns null here,
                // because FirstOrDefault yields null, which never equals a period type.
                if (res.FirstOrDefault()?.RequestedPeriod != selectedPeriod.PeriodType)
                    return null;

                // The current-series response must be for SelectedDate. Comparing the
                // ToShortDateString results ignores the time of day, so any time on the same day
                // matches.
                if (res.FirstOrDefault(x => !x.IsCompare)?.RequestedDate.ToShortDateString() !=
                    SelectedDate.ToShortDateString())
                    return null;

                // With compare on, the dashed response must likewise be for CompareDate, or the
                // whole result is discarded.
                if ((IsCompareActive && res.FirstOrDefault(x => x.IsCompare)?.RequestedDate.ToShortDateString() !=
                     CompareDate.ToShortDateString()))
                    return null;


                // One series is built per service, including unselected ones, which are added with
                // IsVisible false. With compare on, each service gets a current series followed by
                // a dashed compare series, so three services give six ChartItems.
                foreach (var service in ServiceItems)
                {
                    //Current year
                    var response = res.FirstOrDefault(x => x.ServiceType == service.ServiceType && !x.IsCompare);

                    // Id holds the ServiceType as an int; LoadTableItems and the cursor readouts
                    // cast it back. Labels depend on the compare flag, tags on the period, and
                    // UseRoundValue is set only for the hour period. HiddenValue carries the meter
                    // number that the table shows.
                    chartItems.Add(new ChartItem
                    {
                        Id = (int) service.ServiceType,
                        IsVisible = service.IsSelected,
                        Color = service.BackgroundColor,
                        Items = response?.Consumption?.Any() == true
                            ? new List<ChartValueItem>(response.Consumption.Select(consumptionItem =>
                                new ChartValueItem
                                {
                                    Label = consumptionItem.Date.GetLabelName(selectedPeriod.PeriodType,
                                        IsCompareActive),
                                    Tag = consumptionItem.Date.GetTag(selectedPeriod.PeriodType),
                                    Date = consumptionItem.Date,
                                    Value = (float) consumptionItem.Value,
                                    UseRoundValue = selectedPeriod?.PeriodType == PeriodType.Hour,
                                    HiddenValue = consumptionItem.MeterNumber,
                                    MissingValue = consumptionItem.MissingValue
                                }))
                            : new List<ChartValueItem>()
                    });

                    //For compare year
                    if (IsCompareActive)
                    {
                        // The dashed series is built the same way from the IsCompare response for
                        // the same service type. UseDashedEffect is how the cursor readouts tell
                        // it apart from the current series.
                        var response2 = res.FirstOrDefault(x => x.ServiceType == service.ServiceType && x.IsCompare);
                        chartItems.Add(new ChartItem
                        {
                            Id = (int) service.ServiceType,
                            IsVisible = service.IsSelected,
                            UseDashedEffect = true,
                            Color = service.BackgroundColor,
                            Items = response2?.Consumption?.Any() == true
                                ? new List<ChartValueItem>(response2.Consumption.Select(consumptionItem =>
                                    new ChartValueItem
                                    {
                                        Label = consumptionItem.Date.GetLabelName(selectedPeriod.PeriodType,
                                            IsCompareActive),
                                        Tag = consumptionItem.Date.GetTag(selectedPeriod.PeriodType),
                                        Date = consumptionItem.Date,
                                        Value = (float) consumptionItem.Value,
                                        UseRoundValue = selectedPeriod?.PeriodType == PeriodType.Hour,
                                        HiddenValue = consumptionItem.MeterNumber,
                                        MissingValue = consumptionItem.MissingValue
                                    }))
                                : new List<ChartValueItem>()
                        });
                    }
                }

                return chartItems;
            }
            catch (Exception ex)
            {
                // Any exception is printed and the method returns null. LoadGraph treats that the
                // same as a stale response.
                ex.Print();
            }

            return null;
        }

        /// <summary>
        /// Builds table rows grouped by the label GetNumberLabelName gives each point's date.
        /// Values from every series with the same label merge into one row, with separate columns
        /// per service type.
        /// </summary>
        private void LoadTableItems(IEnumerable<ChartItem> chartEntries)
        {
            // The period and the three selection flags are read here, on the caller's thread,
            // before the background task starts, so later changes cannot alter a table that is
            // still being built.
            var periodType = SelectedPeriod.PeriodType;
            var elSelected = ServiceItems?.FirstOrDefault(x => x.ServiceType == ServiceType.Consumption)?.IsSelected == true;
            var fjarrSelected = ServiceItems?.FirstOrDefault(x => x.ServiceType == ServiceType.ConsumptionRemoted)?.IsSelected == true;
            var prodSelected = ServiceItems?.FirstOrDefault(x => x.ServiceType == ServiceType.ProductionAndConsumption)?.IsSelected == true;
            // Building the rows runs off the UI thread. Only the final assignment goes back to the
            // main thread.
            Task.Run(() =>
            {
                var tableItems = new ObservableCollection<ConsumptionTableItem>();
                foreach (var item in chartEntries)
                {
                    // Points are sorted by date within each series, so rows appear in the date
                    // order of the first series that has each label.
                    foreach (var entryItem in item.Items.OrderBy(x => x.Date))
                    {
                        // Points for which IsDateValid returns false for the current period get no
                        // row.
                        if (!entryItem.IsDateValid(periodType))
                        {
                            continue;
                        }

                        // Rows are found by their label text. A point from a later series with the
                        // same label and service type replaces the earlier values, because the
                        // assignments below overwrite and do not add.
                        var existingItem = tableItems.FirstOrDefault(x =>
                            x.Date == entryItem.Date.Value.GetNumberLabelName(periodType));
                        if (existingItem == null)
                        {
                            existingItem = new ConsumptionTableItem
                            {
                                Date = entryItem.Date.Value.GetNumberLabelName(
                                    periodType),
                                ActualDate = entryItem.Date.Value
                            };
                            tableItems.Add(existingItem);
                        }

                        // The series Id is cast back to ServiceType. Ids matching none of the
                        // three cases add no values, though the row has already been created.
                        switch ((ServiceType) item.Id)
                        {
                            case ServiceType.Consumption:
                                if (elSelected)
                                {
                                    // A point flagged MissingValue shows the no-data text instead
                                    // of a number.
                                    if (string.IsNullOrEmpty(entryItem.Value.ToString()) ||
                                        entryItem.MissingValue)
                                    {
                                        existingItem.El = Strings.Gen_No_Data;
                                    }
                                    else    
                                    {
                                        // Shown with the point's RoundValue and a kWh suffix.
                                        existingItem.El = $"{entryItem.RoundValue} kWh";
                                    }

                                    // The meter column shows HiddenValue, which
                                    // LoadConsumptionAsync filled from MeterNumber, or the no-data
                                    // text when it is empty.
                                    existingItem.ElMeter = string.IsNullOrEmpty(entryItem.HiddenValue)
                                        ? Strings.Gen_No_Data
                                        : entryItem.HiddenValue;
                                    existingItem.ActualElValue = entryItem.Value;
                                    // The meter value is parsed after removing a lowercase "kwh"
                                    // and trimming: "1500 kwh" becomes 1500. Text that does not
                                    // parse, or a null HiddenValue, stores 0.
                                    existingItem.ActualElMeterValue =
                                        float.TryParse(entryItem.HiddenValue?.Replace("kwh", "").Trim(), out float res)
                                            ? res
                                            : 0;
                                }

                                break;
                            case ServiceType.ConsumptionRemoted:
                                // The ConsumptionRemoted column, filled only when that service is
                                // selected. It has no meter fields.
                                if (fjarrSelected)
                                {
                                    if (string.IsNullOrEmpty(entryItem.Value.ToString()) ||
                                        entryItem.MissingValue)
                                    {
                                        existingItem.Fjarr = Strings.Gen_No_Data;
                                    }
                                    else
                                    {
                                        existingItem.Fjarr = $"{entryItem.RoundValue} kWh";
                                    }

                                    existingItem.ActualFjarrValue = entryItem.Value;
                                }

                                break;
                            case ServiceType.ProductionAndConsumption:
                                // The ProductionAndConsumption column, filled only when that
                                // service is selected.
                                if (prodSelected)
                                {
                                    if (string.IsNullOrEmpty(entryItem.Value.ToString()) ||
                                        entryItem.MissingValue)
                                    {
                                        existingItem.Prod = Strings.Gen_No_Data;
                                    }
                                    else
                                    {
                                        existingItem.Prod = $"{entryItem.RoundValue} kWh";
                                    }

                                    existingItem.ActualProdValue = entryItem.Value;
                                }

                                break;
                        }
                    }
                }

                // TableItems is set on the main thread with a fresh collection, so bindings see
                // one complete replacement.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    TableItems = new ObservableCollection<ConsumptionTableItem>(tableItems));
            });
        }

        /// <summary>
        /// Chooses which periods the subscription may use, then sets the first date, compare date
        /// and period. Setting the period is what starts the first load.
        /// </summary>
        private void SetSelectablePeriods()
        {
            // Raised while Periods is replaced, so the SelectedPeriod setter ignores any
            // assignment made during the swap.
            loadingPeriods = true;
            var hourPeriod = new PeriodItemViewModel {PeriodName = Strings.Gen_Hour, PeriodType = PeriodType.Hour};
            var dayPeriod = new PeriodItemViewModel {PeriodName = Strings.Gen_Day, PeriodType = PeriodType.Day};
            var monthPeriod = new PeriodItemViewModel {PeriodName = Strings.Gen_Month, PeriodType = PeriodType.Month};
            var yearPeriod = new PeriodItemViewModel {PeriodName = Strings.Gen_Year, PeriodType = PeriodType.Year};

            // Subscriptions with ShowHour get all four periods. Otherwise, external ones (not
            // local net area) get month and year, and local ones get day, month and year.
            if (selectedSubscription.ShowHour)
                Periods = new ObservableCollection<PeriodItemViewModel>
                {
                    hourPeriod,
                    dayPeriod,
                    monthPeriod,
                    yearPeriod
                };
            else if (!selectedSubscription.IsLocalNetArea)
                Periods = new ObservableCollection<PeriodItemViewModel>
                {
                    monthPeriod,
                    yearPeriod
                };
            else
                Periods = new ObservableCollection<PeriodItemViewModel>
                {
                    dayPeriod,
                    monthPeriod,
                    yearPeriod
                };

            loadingPeriods = false;

            // External users start on the month period, at now, or at the previous month before
            // day 10 of the month, so on the 7th they see last month. Other users start on
            // yesterday with the day period. CompareDate is one year before in each case.
            if (IsExternalUser)
            {
                SelectedDate = DateTime.Now;
                CompareDate = SelectedDate.AddYears(-1);

                //If day is less th 10, show the previous month initially for external users
                if (DateTime.Now.Day < 10)
                {
                    SelectedDate = DateTime.Now.AddMonths(-1);
                    CompareDate = SelectedDate.AddYears(-1);
                }

                // graphSelectedDate is set before SelectedPeriod because that setter copies it
                // into SelectedDate when the table is not active. SelectedDate therefore ends at
                // midnight of the chosen day.
                graphSelectedDate = SelectedDate.Date;
                // Month is in every period list built above, so this finds an entry.
                SelectedPeriod = Periods?.FirstOrDefault(x => x.PeriodType == PeriodType.Month);
            }
            else
            {
                SelectedDate = DateTime.Now.AddDays(-1);
                CompareDate = SelectedDate.AddYears(-1);

                graphSelectedDate = SelectedDate.Date;
                // Day is in every list available to non-external users, because those
                // subscriptions take either the ShowHour list or the day, month and year list.
                SelectedPeriod = Periods?.FirstOrDefault(x => x.PeriodType == PeriodType.Day);
            }

            // Runs after SelectedPeriod is set, because SetDateSwitchEnabled returns early while
            // selectedPeriod is null.
            SetDateSwitchEnabled();
        }

        /// <summary>
        /// Sets the header text for the selected and compare dates and the swipe hints that match
        /// the size of a step.
        /// </summary>
        private void DisplayPeriodValue()
        {
            switch (SelectedPeriod.PeriodType)
            {
                // Hour period: one day per step. The text is the day number, the lowercased short
                // month name, then a dash and the two-digit year.
                case PeriodType.Hour:
                    NextSwipeTitle = Strings.Slider_Drag_Next_Day;
                    PreviousSwipeTitle = Strings.Slider_Drag_Previous_Day;
                    SelectedPeriodValueText =
                        $"{SelectedDate.Day} {SelectedDate.GetShortMonthName().ToLower()} -{SelectedDate.ToString("yy")}";

                    SelectedComparePeriodValueText =
                        $"{CompareDate.Day} {CompareDate.GetShortMonthName().ToLower()} -{CompareDate.ToString("yy")}";
                    break;
                // Day period: one month per step, shown as short month name and four-digit year.
                case PeriodType.Day:
                    NextSwipeTitle = Strings.Slider_Drag_Next_Month;
                    PreviousSwipeTitle = Strings.Slider_Drag_Previous_Month;
                    SelectedPeriodValueText = $"{SelectedDate.GetShortMonthName()} {SelectedDate.Year}";

                    SelectedComparePeriodValueText = $"{CompareDate.GetShortMonthName()} {CompareDate.Year}";
                    break;
                // Month period: one year per step, shown as the year alone.
                case PeriodType.Month:
                    NextSwipeTitle = Strings.Slider_Drag_Next_Year;
                    PreviousSwipeTitle = Strings.Slider_Drag_Previous_Year;
                    SelectedPeriodValueText = $"{SelectedDate.Year}";

                    SelectedComparePeriodValueText = $"{CompareDate.Year}";
                    break;
                // Year period: empty texts, which make IsDatePickerVisible false. The swipe titles
                // keep their previous values.
                case PeriodType.Year:
                    SelectedPeriodValueText = "";
                    SelectedComparePeriodValueText = "";
                    break;
            }
        }

        /// <summary>
        /// Shows a no-data view when no visible series has a point that is not flagged
        /// MissingValue, and hides it otherwise.
        /// </summary>
        private void DisplayEmptyConsumptionMessage()
        {
            var noDataViewMessage = "";

            // Hidden series and missing points are ignored, so a chart whose visible points are
            // all missing still counts as empty.
            if (ChartEntries?.Where(x => x.IsVisible)
                    ?.SelectMany(x => x.Items)
                    ?.Any(x => x.MissingValue == false) == true)
            {
                NoDataViewMessage = "";
                NoDataViewIsVisible = false;
            }
            else
            {
                // An external user looking at the current calendar month on day 12 or earlier gets
                // a separate message. Every other empty case gets the general no-data message.
                if (IsExternalUser && SelectedDate.ToString("MM-yyyy").Equals(DateTime.Now.ToString("MM-yyyy")) && SelectedDate.Day <= 12)
                {
                    noDataViewMessage = Strings.No_Consumption_For_External;
                }
                else
                {
                    noDataViewMessage = Strings.No_Consumption_For_Period;
                }

                // If the view is already shown, only the text changes, so the visibility
                // notification is not raised again.
                if (NoDataViewIsVisible)
                {
                    NoDataViewMessage = noDataViewMessage;
                    return;
                }

                NoDataViewMessage = noDataViewMessage;
                NoDataViewIsVisible = true;
            }
        }

        /// <summary>
        /// Recomputes the four enabled flags for the step buttons from the MaximumDate and
        /// MinimumDate bounds, using IsBeforeThen with the current period type. Nothing happens
        /// until a period is selected.
        /// </summary>
        private void SetDateSwitchEnabled()
        {
            if (selectedPeriod == null) return;

            IsNextDateEnabled = MaximumDate.IsBeforeThen(SelectedDate, SelectedPeriod.PeriodType);
            IsPreviousDateEnabled = SelectedDate.IsBeforeThen(MinimumDate, SelectedPeriod.PeriodType);
            IsNextCompareDateEnabled = MaximumDate.IsBeforeThen(CompareDate, SelectedPeriod.PeriodType);
            IsPreviousCompareDateEnabled = CompareDate.IsBeforeThen(MinimumDate, SelectedPeriod.PeriodType);
        }

        #endregion

        #region -- Public properties --

        /// <summary>
        /// Paging from the chart gesture. The parameter must be a bool, with true meaning the next
        /// period. Each guard returns without loading: stepping is disabled, a load or switch is
        /// running, or the period is Year.
        /// </summary>
        public ICommand LoadMoreCommand => loadMoreCommand ?? (loadMoreCommand = new Command(param =>
        {
            if (!(param is bool loadNext)) return;
            else
            {
                if (loadNext == true && !IsNextDateEnabled) return;
                else if (!loadNext && !IsPreviousDateEnabled) return;
                else if (LoadingGraph || switchingDates) return;
                else if (SelectedPeriod.PeriodType == PeriodType.Year) return;
                else
                {
                    // LoadingGraph is raised here, before the step command runs, so a second
                    // gesture is refused right away by the guard above.
                    IsGraphsInitialized = false;
                    LoadingGraph = true;
                    if (!loadNext) PreviousPeriodValueCommand?.Execute(null);
                    else NextPeriodValueCommand?.Execute(null);
                }
            }
        }));

        public ICommand SegmentSelectedCommand => segmentSelectedCommand ??
                                                  (segmentSelectedCommand =
                                                      new Command(param =>
                                                      {
                                                          // Segment "2" is the table. Opening it turns compare
                                                          // off, and the IsCompareActive setter then reloads
                                                          // without the compare series.
                                                          isTableSelected = param?.ToString() == "2" ? true : false;

                                                          if (isTableSelected && IsCompareActive)
                                                          {
                                                              IsCompareActive = false;
                                                          }

                                                          // Loggning
                                                          var screen_name = "";
                                                          // Segments "0", "1" and "2" map to fixed screen
                                                          // names and classes for the analytics event. Any
                                                          // other value logs empty names.
                                                          var screen_class = "";
                                                          if (param?.ToString() == "0")
                                                          {
                                                              screen_name = "Linjegraf_vy";
                                                              screen_class = "ConsumptionLinearGraphView";
                                                          }
                                                          else if (param?.ToString() == "1")
                                                          {
                                                              screen_name = "Diagram_vy";
                                                              screen_class = "ConsumptionBarGraphView";
                                                          }
                                                          else if (param?.ToString() == "2")
                                                          {
                                                              screen_name = "Tabell_vy";
                                                              screen_class = "ConsumptionTableView";
                                                          }

                                                          try
                                                          {
                                                              var parameters = new Dictionary<string, string>
                                                              {
                                                                  {"screen_name", screen_name},
                                                                  {"screen_class", screen_class}
                                                              };
                                                              // A screen_view event is sent through
                                                              // FirebaseAnalyticsService. Any exception from
                                                              // logging is swallowed, so tab switching never fails
                                                              // because of analytics.
                                                              FirebaseAnalyticsService.LogEvent("screen_view",
                                                                  parameters);
                                                          }
                                                          catch (Exception)
                                                          {
                                                          }
                                                      }));

        public int SelectedTabViewIndex
        {
            get => selectedTabViewIndex;
            set
            {
                if (selectedTabViewIndex == value) return;

                selectedTabViewIndex = value;

                RaisePropertyChanged(nameof(SelectedTabViewIndex));

                // The index is passed boxed as an int, and its ToString gives the "0", "1" or "2"
                // that SegmentSelectedCommand expects.
                SegmentSelectedCommand?.Execute(selectedTabViewIndex);
            }
        }

        public ICommand SelectServiceItemCommand => selectServiceItemCommand ?? (selectServiceItemCommand =
                                                        new Command(async param =>
                                                        {
                                                            // Toggles a service on or off and reloads the chart
                                                            // when the current period still suits it.
                                                            if (!(param is ServiceItemViewModel item)) return;

                                                            // Deselecting the only selected service is refused,
                                                            // so at least one service stays selected.
                                                            if (item.IsSelected && ServiceItems.Count(x => x.IsSelected) == 1)
                                                            {
                                                                return;
                                                            }

                                                            // The toggle comes first, and the period check runs
                                                            // on the new state.
                                                            item.IsSelected = !item.IsSelected;

                                                            // When the check fails, it has already changed
                                                            // SelectedPeriod, and that setter reloads the graph,
                                                            // so this command does not load again.
                                                            var res = await IsServiceSelectableForPeriodAsync(item);
                                                            if (!res) {
                                                                return;
                                                            }

                                                            LoadGraph();
                                                        }));

        public ServiceItemViewModel SelectedServiceItem
        {
            get => selectedServiceItem;
            set
            {
                // Works as a one-shot trigger. A non-null value runs SelectServiceItemCommand and
                // is then reset to null with a second notification, so tapping the same item again
                // changes the value again.
                if (Equals(selectedServiceItem, value))
                    return;

                selectedServiceItem = value;
                RaisePropertyChanged(nameof(SelectedServiceItem));

                if (selectedServiceItem != null)
                {
                    SelectServiceItemCommand?.Execute(selectedServiceItem);

                    selectedServiceItem = null;
                    RaisePropertyChanged(nameof(SelectedServiceItem));
                }
            }
        }

        /// <summary>
        /// Returns false, and moves the period, when the chosen service lacks data at the current
        /// granularity. Hour moves to Day if the item is day-measured, otherwise to Month; Day
        /// moves to Month.
        /// </summary>
        private async Task<bool> IsServiceSelectableForPeriodAsync(ServiceItemViewModel item) {
            bool isServiceSelectableForPeriod = true;
            string message = string.Empty;

            if (SelectedPeriod.PeriodType == PeriodType.Hour && !item.IsHoursMeasured)
            {
                SelectedPeriod = item.IsDayMeasured
                    ? Periods?.FirstOrDefault(x => x.PeriodType == PeriodType.Day)
                    : Periods?.FirstOrDefault(x => x.PeriodType == PeriodType.Month);
                isServiceSelectableForPeriod = false;
                message = Strings.Hour_Data_Not_Available;
            }
            else if (SelectedPeriod.PeriodType == PeriodType.Day && !item.IsDayMeasured)
            {
                SelectedPeriod = Periods?.FirstOrDefault(x => x.PeriodType == PeriodType.Month);
                isServiceSelectableForPeriod = false;
                message = Strings.Day_Data_Not_Available;
            }

            if (!isServiceSelectableForPeriod)
            {
                // The explanation dialog is shown unless the stored PopupSetting has Hide set. No
                // stored setting counts as not hidden.
                var setting = await StorageRepository.Current.LoadAsync<PopupSetting>(PopupDialog.ConsumptionPeriodBasedUnavailable.ToString());
                if (setting?.Hide != true)
                {
                    // The dialog's checkbox result is saved only when it differs from what is
                    // stored. A first "don't show again" answer saves Hide true.
                    bool res = await DialogService.ShowCheckboxDialog(Strings.Title_Period_Changed, message);
                    if (setting?.Hide != res) {
                        await StorageRepository.Current.SaveAsync(PopupDialog.ConsumptionPeriodBasedUnavailable.ToString(), new PopupSetting { Id = PopupDialog.ConsumptionPeriodBasedUnavailable, Hide = res });
                    }
                }
            }

            return isServiceSelectableForPeriod;
        }

        public ICommand CompareCommand => compareCommand ?? (compareCommand = new Command(() =>
        {
            // Only flips the flag. The IsCompareActive setter resets CompareDate and reloads.
            IsCompareActive = !IsCompareActive;
        }));

        /// <summary>
        /// The interval bound setters all follow one pattern: ignore equal values, then notify both
        /// the value and IntervalDateChangedCommand, so a binding that reads the command is
        /// refreshed.
        /// </summary>
        public DateTime IntervalMaximumDate
        {
            get => intervalMaximumDate;
            set
            {
                if (DateTime.Equals(intervalMaximumDate, value))
                    return;

                intervalMaximumDate = value;
                RaisePropertyChanged(nameof(IntervalDateChangedCommand)); //If command is bound ICommand should notify property changed  
                RaisePropertyChanged(nameof(IntervalMaximumDate));
            }
        }

        public DateTime IntervalMinimumDate
        {
            get => intervalMinimumDate;
            set
            {
                if (DateTime.Equals(intervalMinimumDate, value))
                    return;

                intervalMinimumDate = value;
                RaisePropertyChanged(nameof(IntervalDateChangedCommand)); //If command is bound ICommand should notify property changed  
                RaisePropertyChanged(nameof(IntervalMinimumDate));
            }
        }

        public DateTime SelectedIntervalMaxDate
        {
            get => selectedIntervalMaxDate;
            set
            {
                if (DateTime.Equals(selectedIntervalMaxDate, value))
                    return;

                selectedIntervalMaxDate = value;
                RaisePropertyChanged(nameof(IntervalDateChangedCommand));//If command is bound ICommand should notify property changed 
                RaisePropertyChanged(nameof(SelectedIntervalMaxDate));
            }
        }

        public DateTime SelectedIntervalMinDate
        {
            get => selectedIntervalMinDate;
            set
            {
                if (DateTime.Equals(selectedIntervalMinDate, value))
                    return;

                selectedIntervalMinDate = value;
                RaisePropertyChanged(nameof(IntervalDateChangedCommand));//If command is bound ICommand should notify property changed 
                RaisePropertyChanged(nameof(SelectedIntervalMinDate));
            }
        }

        /// <summary>
        /// Changing either time bound also refilters the chart right away through
        /// IntervalDateChangedCommand.
        /// </summary>
        public TimeSpan SelectedIntervalMinTime
        {
            get => selectedIntervalMinTime;
            set
            {
                if (TimeSpan.Equals(selectedIntervalMinTime, value))
                    return;

                selectedIntervalMinTime = value;
                RaisePropertyChanged(nameof(IntervalDateChangedCommand)); //If command is bound ICommand should notify property changed 
                RaisePropertyChanged(nameof(SelectedIntervalMinTime));

                IntervalDateChangedCommand?.Execute(null);
            }
        }

        public TimeSpan SelectedIntervalMaxTime
        {
            get => selectedIntervalMaxTime;
            set
            {
                if (TimeSpan.Equals(selectedIntervalMaxTime, value))
                    return;

                selectedIntervalMaxTime = value;
                RaisePropertyChanged(nameof(IntervalDateChangedCommand)); //If command is bound ICommand should notify property changed 
                RaisePropertyChanged(nameof(SelectedIntervalMaxTime));

                IntervalDateChangedCommand?.Execute(null);
            }
        }

        /// <summary>
        /// The three interval visibility flags each match exactly one period type, so at most one
        /// is true.
        /// </summary>
        public bool IntervalDayIsVisible => SelectedPeriod?.PeriodType == PeriodType.Day;

        public bool IntervalMonthIsVisible => SelectedPeriod?.PeriodType == PeriodType.Month;

        public bool IntervalYearIsVisible => SelectedPeriod?.PeriodType == PeriodType.Year;

        /// <summary>
        /// Replaces ChartEntries with a copy of UnfilteredChartEntries trimmed to the selected
        /// interval. Copies keep each series' style and visibility.
        /// </summary>
        public ICommand IntervalDateChangedCommand => intervalDateChangedCommand ??
                                                      (intervalDateChangedCommand = new Command(() =>
                                                      {
                                                          // Does nothing while a load is running or when no
                                                          // series has points. That guard also makes the time
                                                          // setters harmless during LoadGraph.
                                                          if (LoadingGraph || ChartEntries?.Any(x => x?.Items?.Any() == true) != true) return;
                                                          LoadingGraph = true;

                                                          try
                                                          {
                                                              ObservableCollection<ChartItem> chartEntries = null;

                                                              // DayIsVisible is true only for the hour period,
                                                              // where points are kept by time of day. With 06:00
                                                              // and 18:00 selected, points from 06:00 to 18:00
                                                              // inclusive stay, and points with a null Date drop
                                                              // out.
                                                              if (DayIsVisible)
                                                              {
                                                                  chartEntries = new ObservableCollection<ChartItem>(
                                                                      UnfilteredChartEntries.Select(x => new ChartItem
                                                                      {
                                                                          Color = x.Color,
                                                                          Id = x.Id,
                                                                          IsPointsVisible = x.IsPointsVisible,
                                                                          IsVisible = x.IsVisible,
                                                                          Items = new List<ChartValueItem>(x.Items
                                                                              .Where(i =>
                                                                                  i.Date?.TimeOfDay >=
                                                                                  SelectedIntervalMinTime &&
                                                                                  i.Date?.TimeOfDay <=
                                                                                  SelectedIntervalMaxTime)),
                                                                          LineWidth = x.LineWidth,
                                                                          PointColor = x.PointColor,
                                                                          PointSize = x.PointSize,
                                                                          StrokeCap = x.StrokeCap,
                                                                          UseDashedEffect = x.UseDashedEffect
                                                                      }));
                                                              }
                                                              else
                                                              {
                                                                  // For other periods each part of the window comes
                                                                  // from the selected interval when that part's picker
                                                                  // is visible, otherwise from the full loaded bounds.
                                                                  // For the month period, the months come from the
                                                                  // selection and the year and day from the bounds.
                                                                  var minyear = IntervalYearIsVisible
                                                                      ? SelectedIntervalMinDate.Year
                                                                      : IntervalMinimumDate.Year;
                                                                  var maxyear = IntervalYearIsVisible
                                                                      ? SelectedIntervalMaxDate.Year
                                                                      : IntervalMaximumDate.Year;
                                                                  var minmonth = IntervalMonthIsVisible
                                                                      ? SelectedIntervalMinDate.Month
                                                                      : IntervalMinimumDate.Month;
                                                                  var maxmonth = IntervalMonthIsVisible
                                                                      ? SelectedIntervalMaxDate.Month
                                                                      : IntervalMaximumDate.Month;
                                                                  var minday = IntervalDayIsVisible
                                                                      ? SelectedIntervalMinDate.Day
                                                                      : IntervalMinimumDate.Day;
                                                                  var maxday = IntervalDayIsVisible
                                                                      ? SelectedIntervalMaxDate.Day
                                                                      : IntervalMaximumDate.Day;

                                                                  var mindate =
                                                                      new DateTime(minyear, minmonth, minday);
                                                                  var maxdate =
                                                                      new DateTime(maxyear, maxmonth, maxday);

                                                                  // Points are compared by calendar date only, with
                                                                  // both ends inclusive.
                                                                  chartEntries = new ObservableCollection<ChartItem>(
                                                                      UnfilteredChartEntries.Select(x => new ChartItem
                                                                      {
                                                                          Color = x.Color,
                                                                          Id = x.Id,
                                                                          IsPointsVisible = x.IsPointsVisible,
                                                                          IsVisible = x.IsVisible,
                                                                          Items = new List<ChartValueItem>(x.Items
                                                                              .Where(i => i.Date?.Date >= mindate &&
                                                                                          i.Date?.Date <=
                                                                                          maxdate)),
                                                                          LineWidth = x.LineWidth,
                                                                          PointColor = x.PointColor,
                                                                          PointSize = x.PointSize,
                                                                          StrokeCap = x.StrokeCap,
                                                                          UseDashedEffect = x.UseDashedEffect
                                                                      }));
                                                              }

                                                              // Only ChartEntries is replaced.
                                                              // UnfilteredChartEntries keeps the full load, so the
                                                              // next filter starts from all the points.
                                                              ChartEntries = chartEntries;
                                                          }
                                                          catch (Exception ex)
                                                          {
                                                              ex.Print();
                                                          }

                                                          LoadingGraph = false;
                                                      }));

        public ICommand SelectedPeriodTypeCommand => selectedPeriodTypeCommand ??
                                                      (selectedPeriodTypeCommand = new Command(async () =>
                                                      {
                                                          try
                                                          {
                                                              // Shows the periods as dialog items whose Id and
                                                              // Text are the period names. The chosen name is
                                                              // matched back to a PeriodItemViewModel.
                                                              var res = await ShowSimpleDialogAsync(
                                                              Strings.Gen_Select_Period_Type,
                                                              Strings.Gen_Cancel, null,
                                                              Periods.Select(x => new DialogItem
                                                              {
                                                                  Icon = x.IconName,
                                                                  Text = x.PeriodName,
                                                                  Id = x.PeriodName
                                                              }).ToArray());

                                                          // An empty answer or the cancel text leaves the
                                                          // period unchanged.
                                                          if (string.IsNullOrEmpty(res) ||
                                                              res == Strings.Gen_Cancel)
                                                              return;

                                                          var period = Periods.FirstOrDefault(x => x.PeriodName == res);
                                                          // Assigning the period triggers the setter's date
                                                          // adjustment and reload. Failures are logged with
                                                          // the type name.
                                                          SelectedPeriod = period;
                                                          }
                                                          catch (Exception ex)
                                                          {
                                                              Logger.LogException(ex, this.GetType().ToString());

                                                          }

                                                      }));

        /// <summary>
        /// Steps SelectedDate back by one unit of the period: a day for Hour, a month for Day, a
        /// year for Month. Year and unknown periods do nothing.
        /// </summary>
        public ICommand PreviousPeriodValueCommand => previousPeriodValueCommand ??
                                                      (previousPeriodValueCommand = new Command(() =>
                                                      {
                                                          var date = DateTime.Today;

                                                          switch (SelectedPeriod.PeriodType)
                                                          {
                                                              case PeriodType.Hour:
                                                                  date = SelectedDate.AddDays(-1);
                                                                  break;
                                                              case PeriodType.Day:
                                                                  date = SelectedDate.AddMonths(-1);
                                                                  break;
                                                              case PeriodType.Month:
                                                                  date = SelectedDate.AddYears(-1);
                                                                  break;
                                                              case PeriodType.Year:
                                                                  return;
                                                              default:
                                                                  return;
                                                          }

                                                          // switchingDates is set around the date change so
                                                          // SelectedDateChangedCommand does not start a second
                                                          // load. LoadGraph is the one reload.
                                                          switchingDates = true;

                                                          SelectedDate = date;
                                                          DisplayPeriodValue();
                                                          LoadGraph();

                                                          switchingDates = false;
                                                      }));

        /// <summary>
        /// Steps SelectedDate forward by the same units as the previous command.
        /// </summary>
        public ICommand NextPeriodValueCommand => nextPeriodValueCommand ?? (nextPeriodValueCommand =
                                                      new Command(() =>
                                                      {
                                                          var date = DateTime.Today;

                                                          switch (SelectedPeriod.PeriodType)
                                                          {
                                                              case PeriodType.Hour:
                                                                  date = SelectedDate.AddDays(1);
                                                                  break;
                                                              case PeriodType.Day:
                                                                  date = SelectedDate.AddMonths(1);
                                                                  break;
                                                              case PeriodType.Month:
                                                                  // A month-period step that lands after now is moved
                                                                  // to January 1 of that year. Stepping forward from a
                                                                  // date later in the year than today therefore shows
                                                                  // January 1 of the current year.
                                                                  date = SelectedDate.AddYears(1);

                                                                  if (date > DateTime.Now)
                                                                  {
                                                                      date = new DateTime(date.Year, 1, 1);
                                                                  }

                                                                  break;
                                                              case PeriodType.Year:
                                                                  return;
                                                              default:
                                                                  return;
                                                          }

                                                          switchingDates = true;

                                                          SelectedDate = date;
                                                          DisplayPeriodValue();
                                                          LoadGraph();

                                                          switchingDates = false;
                                                      }));

        /// <summary>
        /// Same stepping as PreviousPeriodValueCommand, but for CompareDate, with the same units
        /// and the same suppression of SelectedDateChangedCommand.
        /// </summary>
        public ICommand PreviousComparePeriodValueCommand => previousComparePeriodValueCommand ??
                                                             (previousComparePeriodValueCommand = new Command(() =>
                                                             {
                                                                 var date = DateTime.Today;

                                                                 switch (SelectedPeriod.PeriodType)
                                                                 {
                                                                     case PeriodType.Hour:
                                                                         date = CompareDate.AddDays(-1);
                                                                         break;
                                                                     case PeriodType.Day:
                                                                         date = CompareDate.AddMonths(-1);
                                                                         break;
                                                                     case PeriodType.Month:
                                                                         date = CompareDate.AddYears(-1);
                                                                         break;
                                                                     case PeriodType.Year:
                                                                         return;
                                                                     default:
                                                                         return;
                                                                 }

                                                                 switchingDates = true;

                                                                 CompareDate = date;
                                                                 DisplayPeriodValue();
                                                                 LoadGraph();

                                                                 switchingDates = false;
                                                             }));

        /// <summary>
        /// Same as NextPeriodValueCommand for CompareDate, including the move to January 1 for a
        /// future month-period step.
        /// </summary>
        public ICommand NextComparePeriodValueCommand => nextComparePeriodValueCommand ??
                                                         (nextComparePeriodValueCommand = new Command(() =>
                                                         {
                                                             var date = DateTime.Today;

                                                             switch (SelectedPeriod.PeriodType)
                                                             {
                                                                 case PeriodType.Hour:
                                                                     date = CompareDate.AddDays(1);
                                                                     break;
                                                                 case PeriodType.Day:
                                                                     date = CompareDate.AddMonths(1);
                                                                     break;
                                                                 case PeriodType.Month:
                                                                     date = CompareDate.AddYears(1);

                                                                     if (date > DateTime.Now)
                                                                     {
                                                                         date = new DateTime(date.Year, 1, 1);
                                                                     }

                                                                     break;
                                                                 case PeriodType.Year:
                                                                     return;
                                                                 default:
                                                                     return;
                                                             }

                                                             switchingDates = true;

                                                             CompareDate = date;
                                                             DisplayPeriodValue();
                                                             LoadGraph();

                                                             switchingDates = false;
                                                         }));

        public ICommand SelectedDateChangedCommand => selectedDateChangedCommand ?? (selectedDateChangedCommand =
                                                          new Command(() =>
                                                          {
                                                              // The enabled flags are refreshed on every call,
                                                              // even when the reload below is skipped.
                                                              SetDateSwitchEnabled();

                                                              // Does not reload with no services or no period, or
                                                              // while a step command, Init or the SelectedPeriod
                                                              // setter is already handling the change.
                                                              if (ServiceItems?.Any() != true || SelectedPeriod == null ||
                                                                  switchingDates || isInitializing || switchingPeriods)
                                                                  return;

                                                              LoadingGraph = true;
                                                              DisplayPeriodValue();
                                                              LoadGraph();
                                                          }));

        public ICommand SliderValueChangeCommand => sliderValueChangeCommand ??
                                                    (sliderValueChangeCommand = new Command(param =>
                                                    {
                                                        // Stores the chart's touch position, sent as a
                                                        // Thickness. Other parameter types are ignored.
                                                        if (!(param is Thickness thickness)) return;

                                                        TouchedXPosition = thickness;
                                                    }));

        public ICommand SelectedChartEntriesChangedCommand => selectedChartEntriesChangedCommand ??
                                                              (selectedChartEntriesChangedCommand = new Command(param =>
                                                              {
                                                                  // Turns the chart's current cursor values into one
                                                                  // readout per selected service, for the current and
                                                                  // the compare series. It reads the
                                                                  // SelectedChartValueItemArgs the chart sends.
                                                                  if (!(param is SelectedChartValueItemArgs args))
                                                                      return;

                                                                  try
                                                                  {
                                                                      SelectedEntryTag =
                                                                          args?.ChartValueItems?.FirstOrDefault()?.ChartValueItem?.Tag?.ToString();
                                                                      // Remembers the touched point's date for later
                                                                      // period changes. With no point it falls back to
                                                                      // SelectedDate at midnight.
                                                                      graphSelectedDate = args?.ChartValueItems?.FirstOrDefault()?.ChartValueItem?.Date ?? SelectedDate.Date;

                                                                      // Points flagged MissingValue are left out, so a
                                                                      // service whose only point is missing shows the
                                                                      // no-data text.
                                                                      var chartEntryItems =
                                                                          args?.ChartValueItems?.Where(x =>
                                                                              x.ChartValueItem?.MissingValue != true);

                                                                      //Remove tags from cursors that are no longer avalaible
                                                                      SelectedChartEntries.KeepWhere(x => ServiceItems.Where(s => s.IsSelected).Select(s => (int)s.ServiceType).Contains(x.Id));
                                                                      SelectedCompareChartEntries.KeepWhere(x => ServiceItems.Where(s => s.IsSelected).Select(s => (int)s.ServiceType).Contains(x.Id));

                                                                      // Only selected services get readouts, matched to
                                                                      // their series by the ServiceType cast to int.
                                                                      foreach (var service in ServiceItems.Where(x => x.IsSelected)) {
                                                                          var valueItem = SelectedChartEntries.FirstOrDefault(x =>
                                                                              x.Id == (int)service.ServiceType);
                                                                          var entry = string.Empty;

                                                                          try
                                                                          {
                                                                              // Current values come from series without
                                                                              // UseDashedEffect and are shown as the rounded value
                                                                              // with a kWh suffix, or the no-data text when there
                                                                              // is no such point.
                                                                              entry = chartEntryItems?.Any(x =>
                                                                                      x != null && x.Parent?.UseDashedEffect ==
                                                                                          false && x.Parent.Id ==
                                                                                          (int) service.ServiceType) ==
                                                                                      true
                                                                                  ? $"{chartEntryItems?.FirstOrDefault(x => !x.Parent.UseDashedEffect && x.Parent.Id == (int)service.ServiceType)?.ChartValueItem.RoundValue} kWh"
                                                                                  : Strings.Gen_No_Data;
                                                                          }
                                                                          catch (Exception ex)
                                                                          {
                                                                              ex.Print();
                                                                              entry = Strings.Gen_No_Data;
                                                                          }

                                                                          var valueItemComp = SelectedCompareChartEntries.FirstOrDefault(x =>
                                                                              x.Id == (int) service.ServiceType);
                                                                          var entryComp = string.Empty;
                                                                          var entryDateComp = string.Empty;
                                                                          try
                                                                          {
                                                                              // Compare values come from dashed series. The
                                                                              // compare date text stays empty when there is no
                                                                              // compare point.
                                                                              entryComp = chartEntryItems?.Any(x =>
                                                                                      x != null && x.Parent?.UseDashedEffect ==
                                                                                          true && x.Parent.Id ==
                                                                                          (int) service.ServiceType) ==
                                                                                      true
                                                                                  ? $"{chartEntryItems?.FirstOrDefault(x => x.Parent.UseDashedEffect && x.Parent.Id == (int)service.ServiceType)?.ChartValueItem.RoundValue} kWh"
                                                                                  : Strings.Gen_No_Data;

                                                                              entryDateComp =
                                                                                  chartEntryItems?.Any(x =>
                                                                                          x != null && x.Parent?.UseDashedEffect == true &&
                                                                                          x.Parent.Id ==
                                                                                          (int) service.ServiceType) ==
                                                                                      true
                                                                                      ? $"{chartEntryItems?.FirstOrDefault(x => x.Parent.UseDashedEffect && x.Parent.Id == (int) service.ServiceType)?.ChartValueItem?.Date}"
                                                                                      : "";
                                                                          }
                                                                          catch (Exception ex)
                                                                          {
                                                                              ex.Print();
                                                                              entryComp = Strings.Gen_No_Data;
                                                                          }

                                                                          // A readout is created when the service has none
                                                                          // yet, and updated in place when it does, so the
                                                                          // bound collection keeps its items.
                                                                          if (valueItem == null)
                                                                          {
                                                                              var item = new ChartEntryViewModel
                                                                              {
                                                                                  BackgroundColor = service.BackgroundColor,
                                                                                  TextColor = Color.Black,
                                                                                  Id = (int) service.ServiceType,
                                                                                  Value = entry,
                                                                                  Date = graphSelectedDate.ToString()
                                                                              };
                                                                              // New current readouts are placed by type:
                                                                              // Consumption first, ProductionAndConsumption
                                                                              // second, ConsumptionRemoted appended.
                                                                              switch (service.ServiceType)
                                                                              {
                                                                                  case ServiceType.Consumption:
                                                                                      AddSelectedChartEntry(item, false, 0);
                                                                                      break;
                                                                                  case ServiceType.ProductionAndConsumption:
                                                                                      AddSelectedChartEntry(item, false, 1);
                                                                                      break;
                                                                                  case ServiceType.ConsumptionRemoted:
                                                                                      AddSelectedChartEntry(item, false, -1);
                                                                                      break;
                                                                              }
                                                                          }
                                                                          else
                                                                          {
                                                                              try
                                                                              {
                                                                                  valueItem.Value = entry;
                                                                                  valueItem.Date = graphSelectedDate.ToString();
                                                                              }
                                                                              catch (Exception ex)
                                                                              {
                                                                                  ex.Print();
                                                                              }
                                                                          }


                                                                          if (valueItemComp == null)
                                                                          {
                                                                              var item = new ChartEntryViewModel
                                                                              {
                                                                                  BackgroundColor =
                                                                                      service.BackgroundColor,
                                                                                  TextColor = Color.Black,
                                                                                  Id = (int) service.ServiceType,
                                                                                  Value = entryComp,
                                                                                  Date = entryDateComp.ToString()
                                                                              };
                                                                              // Compare readouts use the same placement as the
                                                                              // current ones, so both collections list services in
                                                                              // the same order.
                                                                              switch (service.ServiceType)
                                                                              {
                                                                                  case ServiceType.Consumption:
                                                                                      AddSelectedChartEntry(item, true, 0);
                                                                                      break;
                                                                                  case ServiceType.ProductionAndConsumption:
                                                                                      AddSelectedChartEntry(item, true, 1);
                                                                                      break;
                                                                                  case ServiceType.ConsumptionRemoted:
                                                                                      AddSelectedChartEntry(item, true, -1);
                                                                                      break;
                                                                              }
                                                                          }
                                                                          else
                                                                          {
                                                                              try
                                                                              {
                                                                                  valueItemComp.Value = entryComp;
                                                                                  valueItemComp.Date = entryDateComp.ToString();
                                                                              }
                                                                              catch (Exception ex)
                                                                              {
                                                                                  ex.Print();
                                                                              }
                                                                          }
                                                                      }
                                                                  }
                                                                  
                                                                  catch (Exception ex)
                                                                  {
                                                                      ex.Print();
                                                                  }
                                                              }));

        /// <summary>
        /// Adds a readout to the current or compare collection. Index -1 appends; another index
        /// inserts there, except into an empty collection, which appends. With an empty list,
        /// adding ProductionAndConsumption, then Consumption at 0, then ConsumptionRemoted gives
        /// Consumption, ProductionAndConsumption, ConsumptionRemoted. An exception from Insert is
        /// printed and the item is not added.
        /// </summary>
        private void AddSelectedChartEntry(ChartEntryViewModel item, bool isCompare, int index = -1)
        {
            try
            {
                if (index == -1)
                {
                    if (isCompare)
                    {
                        SelectedCompareChartEntries.Add(item);
                    }
                    else
                    {
                        SelectedChartEntries.Add(item);
                    }
                }
                else
                {
                    if (isCompare)
                    {
                        if (SelectedCompareChartEntries.Count == 0)
                        {
                            SelectedCompareChartEntries.Add(item);
                        }
                        else
                        {
                            SelectedCompareChartEntries.Insert(index, item);
                        }
                    }
                    else
                    {
                        if (SelectedChartEntries.Count == 0)
                        {
                            SelectedChartEntries.Add(item);
                        }
                        else
                        {
                            SelectedChartEntries.Insert(index, item);
                        }
                    }
                }
               
            }
            catch (Exception ex)
            {
                ex.Print();
            }

        }
        
            /// <summary>
            /// Exposes the current-series readouts. The setter compares by reference and also
            /// notifies SelectedChartEntriesChangedCommand.
            /// </summary>
            public ObservableCollection<ChartEntryViewModel> SelectedChartEntries
        {
            get => selectedChartEntries;
            private set
            {
                if (Equals(SelectedChartEntries, value))
                    return;

                selectedChartEntries = value;
                RaisePropertyChanged(nameof(SelectedChartEntriesChangedCommand)); //If command is bound ICommand should notify property changed 
                RaisePropertyChanged(nameof(SelectedChartEntries));
            }
        }

        public ObservableCollection<ChartEntryViewModel> SelectedCompareChartEntries
        {
            get => selectedCompareChartEntries;
            private set
            {
                if (Equals(SelectedCompareChartEntries, value))
                    return;

                selectedCompareChartEntries = value;
                RaisePropertyChanged(nameof(SelectedChartEntriesChangedCommand)); //If command is bound ICommand should notify property changed 
                RaisePropertyChanged(nameof(SelectedCompareChartEntries));
            }
        }

        /// <summary>
        /// The service picker shows only with more than one service. A null list counts as hidden.
        /// </summary>
        public bool IsServicePickerVisible => ServiceItems?.Count > 1;

        /// <summary>
        /// The setter compares by reference, so assigning a new collection with the same items
        /// still notifies. It also refreshes IntervalDateChangedCommand for bindings.
        /// </summary>
        public ObservableCollection<ChartItem> ChartEntries
        {
            get => chartEntries;
            private set
            {
                if (Equals(ChartEntries, value))
                    return;

                chartEntries = value;
                RaisePropertyChanged(nameof(IntervalDateChangedCommand)); //If command is bound ICommand should notify property changed 
                RaisePropertyChanged(nameof(ChartEntries));
            }
        }

        public ObservableCollection<ChartItem> UnfilteredChartEntries
        {
            get => unfilteredChartEntries;
            private set
            {
                if (Equals(UnfilteredChartEntries, value))
                    return;

                unfilteredChartEntries = value;
                RaisePropertyChanged(nameof(IntervalDateChangedCommand)); //If command is bound ICommand should notify property changed 
                RaisePropertyChanged(nameof(UnfilteredChartEntries));
            }
        }

        /// <summary>
        /// Replacing the services also notifies the picker visibility and the commands that read
        /// ServiceItems.
        /// </summary>
        public ObservableCollection<ServiceItemViewModel> ServiceItems
        {
            get => serviceItems;
            private set
            {
                if (Equals(ServiceItems, value))
                    return;

                serviceItems = value;
                RaisePropertyChanged(nameof(SelectedDateChangedCommand)); //If command is bound ICommand should notify property changed 
                RaisePropertyChanged(nameof(SelectedChartEntriesChangedCommand));
                RaisePropertyChanged(nameof(IsServicePickerVisible));
                RaisePropertyChanged(nameof(ServiceItems));
            }
        }

        public ObservableCollection<PeriodItemViewModel> Periods
        {
            get => periods;
            private set
            {
                if (Equals(Periods, value))
                    return;

                periods = value;
                RaisePropertyChanged(nameof(Periods));
            }
        }

        /// <summary>
        /// IsDatePickerVisible depends on this text being non-empty, so it is notified too. The
        /// Year period clears the text and hides the picker.
        /// </summary>
        public string SelectedPeriodValueText
        {
            get => selectedPeriodValueText;
            set
            {
                if (string.Equals(selectedPeriodValueText, value, StringComparison.Ordinal))
                    return;

                selectedPeriodValueText = value;
                RaisePropertyChanged(nameof(IsDatePickerVisible));
                RaisePropertyChanged(nameof(SelectedPeriodValueText));
            }
        }

        public string SelectedComparePeriodValueText
        {
            get => selectedComparePeriodValueText;
            set
            {
                if (string.Equals(selectedComparePeriodValueText, value, StringComparison.Ordinal))
                    return;

                selectedComparePeriodValueText = value;
                RaisePropertyChanged(nameof(SelectedComparePeriodValueText));
            }
        }

        public ObservableCollection<ConsumptionTableItem> TableItems
        {
            get => tableItems;
            private set
            {
                if (Equals(TableItems, value))
                    return;

                tableItems = value;
                RaisePropertyChanged(nameof(TableItems));
            }
        }

        /// <summary>
        /// Changing the period notifies every period-dependent command, flag and help text, then
        /// moves the date, corrects the service selection for the new granularity and reloads.
        /// </summary>
        public PeriodItemViewModel SelectedPeriod
        {
            get => selectedPeriod;
            set
            {
                if (Equals(selectedPeriod, value)) return;

                if (loadingPeriods)
                    return; // Hack: If periods are loading don't report changes. Otherwise there will be issues with previously selected period

                selectedPeriod = value;
                RaisePropertyChanged(nameof(LoadMoreCommand));
                RaisePropertyChanged(nameof(IntervalDayIsVisible));
                RaisePropertyChanged(nameof(IntervalDateChangedCommand));
                RaisePropertyChanged(nameof(IntervalMonthIsVisible));
                RaisePropertyChanged(nameof(IntervalYearIsVisible));
                RaisePropertyChanged(nameof(PreviousPeriodValueCommand));
                RaisePropertyChanged(nameof(NextPeriodValueCommand));
                RaisePropertyChanged(nameof(PreviousComparePeriodValueCommand));
                RaisePropertyChanged(nameof(NextComparePeriodValueCommand));
                RaisePropertyChanged(nameof(SelectedDateChangedCommand));
                RaisePropertyChanged(nameof(AllowDecimal));
                RaisePropertyChanged(nameof(DayIsVisible));
                RaisePropertyChanged(nameof(MonthIsVisible));
                RaisePropertyChanged(nameof(YearIsVisible));
                RaisePropertyChanged(nameof(PeriodHelpText));
                RaisePropertyChanged(nameof(PreviousDateHelpText));
                RaisePropertyChanged(nameof(NextDateHelpText));
                RaisePropertyChanged(nameof(ComparePreviousDateHelpText));
                RaisePropertyChanged(nameof(CompareNextDateHelpText));
                RaisePropertyChanged(nameof(SelectedPeriod));
                // Blocks SelectedDateChangedCommand while SelectedDate is moved below. The finally
                // clears the flag even after an error.
                switchingPeriods = true;

                try
                {
                    if (selectedPeriod != null)
                    {
                        // On the graph tabs the date jumps to the last touched point. On the table
                        // tab SelectedDate stays.
                        SelectedDate = !isTableSelected ? graphSelectedDate : SelectedDate;

                        // Hour period: services without hour data are deselected. If that leaves
                        // none, every hour-measured service is selected. With Consumption (hourly)
                        // and ConsumptionRemoted (not hourly) both selected, only Consumption
                        // stays.
                        if (SelectedPeriod.PeriodType == PeriodType.Hour)
                        {
                            if (ServiceItems?.Any(x =>
                                    !x.IsHoursMeasured &&
                                    x.IsSelected) == true)
                            {
                                foreach (var item in ServiceItems.Where(x =>
                                    !x.IsHoursMeasured &&
                                    x.IsSelected))
                                {
                                    item.IsSelected = !item.IsSelected;
                                }
                            }

                            if (ServiceItems.All(x => !x.IsSelected))
                            {
                                ServiceItems.Where(x => x.IsHoursMeasured).ForEach(x => x.IsSelected = true);
                            }

                            DisplayPeriodValue();
                            LoadGraph();
                        }
                        else if (SelectedPeriod.PeriodType == PeriodType.Day)
                        {
                            if (ServiceItems?.Any(x =>
                                    !x.IsDayMeasured &&
                                    x.IsSelected) == true)
                            {
                                foreach (var item in ServiceItems.Where(x =>
                                    !x.IsDayMeasured &&
                                    x.IsSelected))
                                {
                                    item.IsSelected = !item.IsSelected;
                                }
                            }

                            if (ServiceItems.All(x => !x.IsSelected))
                            {
                                ServiceItems.Where(x => x.IsDayMeasured).ForEach(x => x.IsSelected = true);
                            }

                            DisplayPeriodValue();
                            LoadGraph();
                        }
                        else if (SelectedPeriod.PeriodType == PeriodType.Year && IsCompareActive)
                        {
                            IsCompareActive = false;
                        }
                        else
                        {
                            // Month, and Year without compare, update the texts and reload with
                            // the current selection.
                            DisplayPeriodValue();
                            LoadGraph();
                        }

                        SetDateSwitchEnabled();
                    }
                }
                catch (Exception ex)
                {
                    ex.Print();
                }
                finally
                {
                    switchingPeriods = false;
                }
            }
        }

        /// <summary>
        /// The latest date that stepping forward may reach. It also refreshes
        /// SelectedDateChangedCommand for bindings.
        /// </summary>
        public DateTime MaximumDate
        {
            get => maximumDate;
            set
            {
                if (DateTime.Equals(maximumDate, value))
                    return;

                maximumDate = value;
                RaisePropertyChanged(nameof(SelectedDateChangedCommand)); //If command is bound ICommand should notify property changed 
                RaisePropertyChanged(nameof(MaximumDate));
            }
        }

        /// <summary>
        /// Lower bound for stepping back. LoadGraph sets it to the earliest StartDate among the
        /// selected services.
        /// </summary>
        public DateTime MinimumDate
        {
            get => minimumDate;
            set
            {
                if (DateTime.Equals(minimumDate, value))
                    return;

                minimumDate = value;
                RaisePropertyChanged(nameof(SelectedDateChangedCommand)); //If command is bound ICommand should notify property changed  
                RaisePropertyChanged(nameof(MinimumDate));
            }
        }

        /// <summary>
        /// Changing the selected date notifies the step commands and help text. It does not reload
        /// by itself; SelectedDateChangedCommand or the step commands do that.
        /// </summary>
        public DateTime SelectedDate
        {
            get => selectedDate;
            set
            {
                if (DateTime.Equals(selectedDate, value))
                    return;

                selectedDate = value;
                RaisePropertyChanged(nameof(PreviousPeriodValueCommand));
                RaisePropertyChanged(nameof(LoadMoreCommand));
                RaisePropertyChanged(nameof(NextPeriodValueCommand));
                RaisePropertyChanged(nameof(PreviousComparePeriodValueCommand));
                RaisePropertyChanged(nameof(NextComparePeriodValueCommand));
                RaisePropertyChanged(nameof(SelectedDateChangedCommand)); //If command is bound ICommand should notify property changed 
                RaisePropertyChanged(nameof(SelectedChartEntriesChangedCommand));
                RaisePropertyChanged(nameof(DateHelpText));
                RaisePropertyChanged(nameof(SelectedDate));
            }
        }

        /// <summary>
        /// Like SelectedDate, a change only notifies. Reloads come from the compare step commands
        /// or the compare toggle.
        /// </summary>
        public DateTime CompareDate
        {
            get => compareDate;
            set
            {
                if (DateTime.Equals(compareDate, value))
                    return;

                compareDate = value;
                RaisePropertyChanged(nameof(PreviousPeriodValueCommand));
                RaisePropertyChanged(nameof(LoadMoreCommand));
                RaisePropertyChanged(nameof(NextPeriodValueCommand));
                RaisePropertyChanged(nameof(PreviousComparePeriodValueCommand));
                RaisePropertyChanged(nameof(NextComparePeriodValueCommand));
                RaisePropertyChanged(nameof(SelectedDateChangedCommand)); //If command is bound ICommand should notify property changed 
                RaisePropertyChanged(nameof(CompareDateHelpText));
                RaisePropertyChanged(nameof(CompareDate));
            }
        }

        public bool IsGraphsInitialized
        {
            get => isGraphsInitialized;
            set
            {
                if (isGraphsInitialized == value) return;

                isGraphsInitialized = value;
                RaisePropertyChanged(nameof(IsGraphsInitialized));
            }
        }

        public string SelectedEntryTag
        {
            get => selectedEntryTag;
            set
            {
                if (string.Equals(selectedEntryTag, value, StringComparison.Ordinal))
                    return;

                selectedEntryTag = value;
                RaisePropertyChanged(nameof(SelectedEntryTag));
            }
        }

        public string NoDataViewMessage
        {
            get => noDataViewMessage;
            set
            {
                if (string.Equals(noDataViewMessage, value, StringComparison.Ordinal))
                    return;

                noDataViewMessage = value;
                RaisePropertyChanged(nameof(NoDataViewMessage));
            }
        }

        /// <summary>
        /// Shown by DisplayEmptyConsumptionMessage when the visible series have no usable points.
        /// </summary>
        public bool NoDataViewIsVisible
        {
            get => noDataViewIsVisible;
            set
            {
                if (noDataViewIsVisible == value)
                    return;

                noDataViewIsVisible = value;
                RaisePropertyChanged(nameof(NoDataViewIsVisible));
            }
        }

        /// <summary>
        /// Setting any of the four step flags also refreshes its help text. The two main ones also
        /// refresh LoadMoreCommand, which checks them.
        /// </summary>
        public bool IsPreviousDateEnabled
        {
            get => isPreviousDateEnabled;
            set
            {
                if (isPreviousDateEnabled == value) return;

                isPreviousDateEnabled = value;
                RaisePropertyChanged(nameof(LoadMoreCommand)); //If command is bound ICommand should notify property changed 
                RaisePropertyChanged(nameof(PreviousDateHelpText));
                RaisePropertyChanged(nameof(IsPreviousDateEnabled));
            }
        }

        public bool IsNextDateEnabled
        {
            get => isNextDateEnabled;
            set
            {
                if (isNextDateEnabled == value)
                    return;

                isNextDateEnabled = value;
                RaisePropertyChanged(nameof(LoadMoreCommand)); //If command is bound ICommand should notify property changed 
                RaisePropertyChanged(nameof(NextDateHelpText));
                RaisePropertyChanged(nameof(IsNextDateEnabled));
            }
        }

        public bool IsPreviousCompareDateEnabled
        {
            get => isPreviousCompareDateEnabled;
            set
            {
                if (isPreviousCompareDateEnabled == value)
                    return;

                isPreviousCompareDateEnabled = value;
                RaisePropertyChanged(nameof(ComparePreviousDateHelpText));
                RaisePropertyChanged(nameof(IsPreviousCompareDateEnabled));
            }
        }

        public bool IsNextCompareDateEnabled
        {
            get => isNextCompareDateEnabled;
            set
            {
                if (isNextCompareDateEnabled == value) return;

                isNextCompareDateEnabled = value;
                RaisePropertyChanged(nameof(CompareNextDateHelpText));
                RaisePropertyChanged(nameof(IsNextCompareDateEnabled));
            }
        }

        /// <summary>
        /// Decimals are allowed only for the hour period, the same period whose points use
        /// UseRoundValue.
        /// </summary>
        public bool AllowDecimal => SelectedPeriod?.PeriodType == PeriodType.Hour;

        /// <summary>
        /// Each picker part is visible for the periods finer than it. The day part shows only for
        /// Hour, month for Hour and Day, year for Hour, Day and Month.
        /// </summary>
        public bool DayIsVisible => SelectedPeriod?.PeriodType == PeriodType.Hour;

        public bool MonthIsVisible => SelectedPeriod?.PeriodType == PeriodType.Hour ||
                                      SelectedPeriod?.PeriodType == PeriodType.Day;

        public bool YearIsVisible => SelectedPeriod?.PeriodType == PeriodType.Hour ||
                                     SelectedPeriod?.PeriodType == PeriodType.Day ||
                                     SelectedPeriod?.PeriodType == PeriodType.Month;


        public bool IsDatePickerVisible => !string.IsNullOrEmpty(SelectedPeriodValueText);

        /// <summary>
        /// Toggling the loading state refreshes the two commands that check it.
        /// </summary>
        public bool LoadingGraph
        {
            get => loadingGraph;
            set
            {
                if (loadingGraph == value)
                    return;

                loadingGraph = value;
                RaisePropertyChanged(nameof(LoadMoreCommand)); //If command is bound ICommand should notify property changed 
                RaisePropertyChanged(nameof(IntervalDateChangedCommand)); //If command is bound ICommand should notify property changed 
                RaisePropertyChanged(nameof(LoadingGraph));
            }
        }

        public string ConsumptionDescription
        {
            get => consumptionDescription;
            set
            {
                if (string.Equals(consumptionDescription, value, StringComparison.Ordinal))
                    return;

                consumptionDescription = value;
                RaisePropertyChanged(nameof(ConsumptionDescription));
            }
        }

        /// <summary>
        /// Each toggle notifies the related texts and reloads. Turning compare on also resets
        /// CompareDate to one year before SelectedDate, so earlier compare navigation is discarded.
        /// </summary>
        public bool IsCompareActive
        {
            get => isCompareActive;
            set
            {
                if (isCompareActive == value)
                    return;

                isCompareActive = value;
                RaisePropertyChanged(nameof(SegmentSelectedCommand));
                RaisePropertyChanged(nameof(CompareCommand)); //If command is bound ICommand should notify property changed                 
                RaisePropertyChanged(nameof(CompareHelpText));
                RaisePropertyChanged(nameof(DateHelpText));
                RaisePropertyChanged(nameof(PreviousDateHelpText));
                RaisePropertyChanged(nameof(NextDateHelpText));
                RaisePropertyChanged(nameof(IsCompareActive));

                if (isCompareActive)
                {
                    CompareDate = SelectedDate
                        .AddYears(-1); //Set initial selected compare date to one year before selected date
                }

                DisplayPeriodValue();
                LoadGraph();
            }
        }

        public string PreviousSwipeTitle
        {
            get => previousSwipeTitle;
            set
            {
                if (string.Equals(previousSwipeTitle, value, StringComparison.Ordinal))
                    return;

                previousSwipeTitle = value;
                RaisePropertyChanged(nameof(PreviousSwipeTitle));
            }
        }

        public string NextSwipeTitle
        {
            get => nextSwipeTitle;
            set
            {
                if (string.Equals(nextSwipeTitle, value, StringComparison.Ordinal))
                    return;

                nextSwipeTitle = value;
                RaisePropertyChanged(nameof(NextSwipeTitle));
            }
        }

        public Thickness TouchedXPosition
        {
            get => touchedXPosition;
            set
            {
                if (touchedXPosition == value)
                    return;

                touchedXPosition = value;
                RaisePropertyChanged(nameof(TouchedXPosition));
            }
        }

        /// <summary>
        /// External means the subscription is not flagged IsLocalNetArea. With no subscription yet,
        /// the user also counts as external.
        /// </summary>
        bool IsExternalUser => selectedSubscription?.IsLocalNetArea != true;

        /// <summary>
        /// Accessibility text chosen between two fixed strings by the compare state.
        /// </summary>
        public string CompareHelpText => IsCompareActive
            ? "Markerad jämför förbrukning och produktion för två perioder"
            : "Jämför förbrukning och produktion för två perioder";

        public string PeriodHelpText => selectedPeriod?.PeriodName + ", periodväljare, välj för att byta period";

        /// <summary>
        /// SelectedDate with the full month name and four-digit year, followed by a resource string
        /// that depends on the compare state.
        /// </summary>
        public string DateHelpText => SelectedDate.ToString("MMMM/yyyy") + (IsCompareActive
            ? Resources.HelpTextStrings.DateSelectorCompareIsActive
            : Resources.HelpTextStrings.DateSelectorCompareNotActive);

        /// <summary>
        /// The header help texts fill a shared format string from HelpTextStrings with either the
        /// active or the push-to-activate wording. The table texts take one argument, the graph and
        /// diagram texts two.
        /// </summary>
        public string ActiveGraphHeaderHelpText =>
            string.Format(HelpTextStrings.ConsumptionHeaderGraphHelpText,
                HelpTextStrings.NotAdjustedForAccessibility, HelpTextStrings.IsActive);

        public string InactiveGraphHeaderHelpText =>
            string.Format(HelpTextStrings.ConsumptionHeaderGraphHelpText,
                HelpTextStrings.NotAdjustedForAccessibility, HelpTextStrings.PushToActivate);

        public string ActiveDiagramHeaderHelpText =>
            string.Format(HelpTextStrings.ConsumptionHeaderDiagramHelpText,
                HelpTextStrings.NotAdjustedForAccessibility, HelpTextStrings.IsActive);

        public string InactiveDiagramHeaderHelpText =>
            string.Format(HelpTextStrings.ConsumptionHeaderDiagramHelpText,
                HelpTextStrings.NotAdjustedForAccessibility, HelpTextStrings.PushToActivate);

        public string ActiveTableHeaderHelpText =>
            string.Format(HelpTextStrings.ConsumptionHeaderTableHelpText,
                HelpTextStrings.IsActive);

        public string InactiveTableHeaderHelpText =>
            string.Format(HelpTextStrings.ConsumptionHeaderTableHelpText,
                HelpTextStrings.PushToActivate);

        /// <summary>
        /// Step help texts use the period name and differ by whether the step is enabled. The
        /// compare state adds the fixed "period 1" suffix.
        /// </summary>
        public string PreviousDateHelpText => IsPreviousDateEnabled
            ? $"Föregående {SelectedPeriod?.PeriodName}. Visa föregående {SelectedPeriod?.PeriodName}{(IsCompareActive ? "period 1" : string.Empty)}"
            : $"Föregående {SelectedPeriod?.PeriodName}. Finns ingen föregående {SelectedPeriod?.PeriodName}{(IsCompareActive ? "period 1" : string.Empty)}";
        public string NextDateHelpText => IsNextDateEnabled
            ? $"Nästa {SelectedPeriod?.PeriodName}. Visa nästa {SelectedPeriod?.PeriodName}{(IsCompareActive ? "period 1" : string.Empty)}"
            : $"Nästa {SelectedPeriod?.PeriodName}. Finns ingen nästkommande {SelectedPeriod?.PeriodName}{(IsCompareActive ? "period 1" : string.Empty)}";

        /// <summary>
        /// CompareDate uses the default DateTime format of the current culture, followed by a fixed
        /// label.
        /// </summary>
        public string CompareDateHelpText => CompareDate.ToString() + " Datumväljare period 2";

        /// <summary>
        /// The compare step texts follow the same pattern as the main ones, always ending with
        /// "period 2".
        /// </summary>
        public string ComparePreviousDateHelpText => IsPreviousCompareDateEnabled
                    ? $"Föregående {SelectedPeriod?.PeriodName}. Visa föregående {SelectedPeriod?.PeriodName} period 2"
                    : $"Föregående {SelectedPeriod?.PeriodName}. Finns ingen föregående {SelectedPeriod?.PeriodName} period 2";

        public string CompareNextDateHelpText => IsNextCompareDateEnabled
                    ? $"Nästa {SelectedPeriod?.PeriodName}. Visa nästa {SelectedPeriod?.PeriodName} period 2"
                    : $"Nästa {SelectedPeriod?.PeriodName}. Finns ingen nästkommande {SelectedPeriod?.PeriodName} period 2";

        #endregion
    }
}
