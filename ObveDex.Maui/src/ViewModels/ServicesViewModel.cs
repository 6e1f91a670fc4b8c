using CommunityToolkit.Mvvm.Messaging;
using LiveChartsCore;
using LiveChartsCore.Drawing;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing;
using LiveChartsCore.SkiaSharpView.Painting;
using MvvmHelpers;
using ObveDex.Core;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Enums;
using ObveDex.Core.ServiceHelpers;
using ObveDex.Maui.Controls.Charts;
using ObveDex.Maui.Helpers;
using SkiaSharp;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace ObveDex.Maui.ViewModels
{
    [QueryProperty(nameof(SelectedTab), "selectedTab")]
    [QueryProperty(nameof(SelectedDate), "selectedDate")]
    [QueryProperty(nameof(SelectedDateSent), "selectedDateSent")]
    [QueryProperty(nameof(SourcePagePath), "sourcePagePath")]
    public partial class ServicesViewModel : BaseViewModel
    {
        #region Global variables

        /// <summary>
        /// Raised by ChangePeriodCommand before it reloads, by
        /// ConsumptionService_ServicesViewModelChanged, and after each date-step, date-picker or
        /// comparison reload has finished, so listeners learn that the shown period or its data
        /// changed.
        /// </summary>
        public event EventHandler CurrentPeriodChangedEventHandler;
        public event EventHandler CurrentSubscriptionChangedEventHandler;
        /// <summary>
        /// Raised from ChartMovedCommand and ChartReleasedCommand with no further work in this
        /// class; whatever reacts to dragging on or releasing the chart subscribes to these two
        /// events.
        /// </summary>
        public event EventHandler ChartMovedEventHandler;
        public event EventHandler ChartReleasedEventHandler;

        /// <summary>
        /// True only while the previous/next commands assign SelectedDate and CompareDate, so a
        /// SelectedDateChangedCommand that runs in between returns early instead of recomputing
        /// CompareDate and queuing a second reload. It is reset right after the reload is queued,
        /// not after the reload ends.
        /// </summary>
        private bool switchingDates = false;
        /// <summary>
        /// Set for the length of Init so that date changes made by SetSelectablePeriods do not make
        /// SelectedDateChangedCommand queue a reload from a half-built state.
        /// </summary>
        private bool isInitializing = false;
        /// <summary>
        /// While true, the SelectedPeriod setter ignores every assignment; SetSelectablePeriods
        /// sets it around replacing Periods, so any assignment made while the collection is swapped
        /// is dropped and the period is chosen afterwards through SetSelectedPeriod.
        /// </summary>
        private bool loadingPeriods = false;
        /// <summary>
        /// True while the SelectedPeriod setter rewrites CompareDate and the period texts, so that
        /// during this time SelectedDateChangedCommand only refreshes the date buttons and does not
        /// reload.
        /// </summary>
        private bool switchingPeriods = false;
        /// <summary>
        /// Shared by the three navigation commands: while one navigation is being awaited, the
        /// others and repeat taps return at once; each command resets it in a finally block.
        /// </summary>
        private bool isCommandExecuting = false;
        private bool showActivityIndicator;
        /// <summary>
        /// Width chosen by CalculatePeriodButtonSize from the number of visible periods.
        /// </summary>
        private float periodButtonSize;
        private bool showTableEnabled;
        private string noDataMessageEl;
        private string noDataMessageFjarr;
        private string noDataMessageProd;
        /// <summary>
        /// These four start as 0, 1, 2 and 3 in the constructor and are only read back through
        /// Hour, Day, Month and Year; nothing in this class writes them again.
        /// </summary>
        private int hour;
        private int day;
        private int month;
        private int year;
        private ObservableRangeCollection<CompareItemViewModel> elCompareValues;
        private CompareItemViewModel selectedElCompareValue;
        private ObservableRangeCollection<CompareItemViewModel> fjarrCompareValues;
        private CompareItemViewModel selectedFjarrCompareValue;
        private ObservableRangeCollection<CompareItemViewModel> prodCompareValues;
        private CompareItemViewModel selectedProdCompareValue;
        /// <summary>
        /// The option objects below get fixed Ids in the constructor: 0 none, 1 for both previous
        /// day and previous year, 2 Produktion, 3 Fjarrvarme, 4 El, 5 spot price. The comparison
        /// commands turn a picked Id into flags, and CheckIfComparisonExists compares selections by
        /// Id, so these numbers must stay in step with both.
        /// </summary>
        private CompareItemViewModel noCompare;
        private CompareItemViewModel previousCompareDay;
        private CompareItemViewModel previousCompareYear;
        private CompareItemViewModel productionOption;
        private CompareItemViewModel fjarrvarmeOption;
        private CompareItemViewModel elOption;
        private CompareItemViewModel spotPriceOption;
        private DateTime date;
        private bool selectedDateSent;
        private string sourcePagePath;
        private bool hourIsSelected;
        private bool dayIsSelected;
        private bool monthIsSelected;
        private bool showComparer;
        private bool yearIsSelected;
        private bool isNextDateEnabled;
        private bool isPreviousDateEnabled;
        private DateTime minimumDate;
        private DateTime maximumDate;
        private bool hasElConsumption;
        private bool hasFjarrvarme;
        private bool hasElProduction;
        private int elComparisonPickerSelectedIndex;
        private int fjarrComparisonPickerSelectedIndex;
        private int prodComparisonPickerSelectedIndex;
        private ObservableRangeCollection<ConsumptionTableItem> tableItems;
        private ObservableRangeCollection<PeriodItemViewModel> periods;
        /// <summary>
        /// Index of the selected tab held as a double: 0 El, 1 Fjarrvarme, 2 Produktion, as read by
        /// the three comparison commands and by LoadTableItems.
        /// </summary>
        private double _serviceSelected;
        /// <summary>
        /// One ChartItem per service item for the selected period, filled in place by
        /// LoadConsumptionAsync.
        /// </summary>
        private List<ChartItem> chartEntries;
        /// <summary>
        /// The matching entries for the comparison period; left empty unless
        /// CompareWithPreviousPeriodActive was true when the data was loaded.
        /// </summary>
        private List<ChartItem> previousPeriodChartEntries;
        private List<ServiceItemViewModel> serviceItems;
        private GridLength chartSize;
        private bool showGraphone;
        private bool showGraphThree;
        private string tableDateHeader;
        private string tableServiceHeader;
        private string tableCompareHeader;
        private string tableServiceFooter;
        private string tableCompareFooter;
        private string selectedPeriodValueText;
        private string selectedDateValueText;
        private string compareDateValueText;
        private PeriodItemViewModel selectedPeriod;
        /// <summary>
        /// The five comparison flags. SetComparison and each Set*ComparisonSettingsCommand assign
        /// all five together so that one ends up true; ChangeTableHeader, SaveComparison,
        /// LoadTableItems and CalculateElComparisonPickerSelectedItem each read them in their own
        /// priority order when more than one is set.
        /// </summary>
        private bool compareWithPreviousPeriodActive;
        private bool compareWithSpotPricesActive;
        private bool compareElWithProductionActive;
        private bool compareElWithFjarrvarmeActive;
        private bool compareWithElConsumptionActive;
        /// <summary>
        /// Start of the period shown as comparison: one day before SelectedDate for Hour and one
        /// year before for Day and Month. The SelectedPeriod setter and SelectedDateChangedCommand
        /// set it, and the previous/next commands move it in step with SelectedDate.
        /// </summary>
        private DateTime compareDate;
        private int selectedTab;
        private bool graphIsEnabled;
        private TooltipPosition tooltipPosition;
        private DiagramType graphType;
        private readonly IConsumptionService _consumptionService;
        private readonly ISpotPricesService _spotPricesService;
        private readonly ILoggerService _loggerService;
        /// <summary>
        /// Reloads caused by date stepping and by the date-changed command are passed to this
        /// Debouncer, built with 1000, instead of calling LoadGraphAsync directly; period and
        /// comparison changes reload without it.
        /// </summary>
        private readonly Debouncer _debouncer;
        /// <summary>
        /// Guard read and written by the navigation commands; the setter is private and skips the
        /// change notice when the value does not change.
        /// </summary>
        public bool IsCommandExecuting
        {
            get
            {
                return isCommandExecuting;
            }
            private set
            {
                if (isCommandExecuting == value)
                    return;

                isCommandExecuting = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Shown while LoadGraphAsync runs and while ShowTableCommand flips the table; both reset
        /// it in a finally block so an exception cannot leave it on.
        /// </summary>
        public bool ShowActivityIndicator
        {
            get
            {
                return showActivityIndicator;
            }
            set
            {
                if (showActivityIndicator == value)
                    return;

                showActivityIndicator = value;
                OnPropertyChanged();
            }
        }
        public float PeriodButtonSize
        {
            get
            {
                return periodButtonSize;
            }
            set
            {
                if (periodButtonSize == value)
                    return;
                periodButtonSize = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Flipped by ShowTableCommand each time it runs; nothing else in this class writes it.
        /// </summary>
        public bool ShowTableEnabled
        {
            get
            {
                return showTableEnabled;
            }
            set
            {
                if (showTableEnabled == value)
                    return;

                showTableEnabled = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Set by SetNoDataMessages to the no-data text or to an empty string; the same text is
        /// also written into the Name of the first El X axis, which LiveCharts draws as the axis
        /// title.
        /// </summary>
        public string NoDataMessageEl
        {
            get { return noDataMessageEl; }
            set
            {
                if (string.Equals(noDataMessageEl, value))
                    return;

                noDataMessageEl = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Same as the El message, for the entry with Id 2 (Fjarrvarme) and its first X axis.
        /// </summary>
        public string NoDataMessageFjarr
        {
            get { return noDataMessageFjarr; }
            set
            {
                if (string.Equals(noDataMessageFjarr, value))
                    return;

                noDataMessageFjarr = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Same as the El message, for the entry with Id 1 (Produktion) and its first X axis.
        /// </summary>
        public string NoDataMessageProd
        {
            get { return noDataMessageProd; }
            set
            {
                if (string.Equals(noDataMessageProd, value))
                    return;

                noDataMessageProd = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Used for both the fill and the stroke of the draw-margin Frame built in the constructor.
        /// </summary>
        private static readonly SKColor FrameColor = new(244, 244, 244);
        private static readonly SKColor Black = new(245, 40, 30);

        #region Chart
        /// <summary>
        /// Chart height in device-independent units: the display's pixel height divided by its
        /// density gives the logical height, and 30 percent of that is returned. For example 2400
        /// pixels at density 3 give 800 units and a height of 240; Convert.ToInt32 rounds a
        /// fractional result to the nearest integer, ties to even.
        /// </summary>
        public int CalculateGraphHeight
        {
            get
            {
                var D = DeviceDisplay.MainDisplayInfo.Height;
                var d = DeviceDisplay.MainDisplayInfo.Density;
                var H = D / d;

                var result = (H * 0.3);

                return Convert.ToInt32(result);
            }
        }
        /// <summary>
        /// A quarter of a quarter of the logical display height, that is one sixteenth of it: 2400
        /// pixels at density 3 give 800 units, then 200, then 50.
        /// </summary>
        public int CalculateBorderHeight
        {
            get
            {
                var D = DeviceDisplay.MainDisplayInfo.Height;
                var d = DeviceDisplay.MainDisplayInfo.Density;
                var H = D / d;

                var result = (H * 0.25);

                var height = result * 0.25;

                return Convert.ToInt32(height);
            }
        }
        public int Hour
        {
            get { return hour; }
            set
            {
                if (hour == value)
                {
                    return;
                }
                hour = value;
                OnPropertyChanged();
            }
        }
        public int Day
        {
            get { return day; }
            set
            {
                if (day == value)
                {
                    return;
                }
                day = value;
                OnPropertyChanged();
            }
        }
        public int Month
        {
            get { return month; }
            set
            {
                if (month == value)
                {
                    return;
                }
                month = value;
                OnPropertyChanged();
            }
        }
        public int Year
        {
            get { return year; }
            set
            {
                if (year == value)
                {
                    return;
                }
                year = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// The options for the El picker. SetCompareValues changes the contents through
        /// ReplaceRange rather than assigning a new collection, so the instance created in the
        /// constructor stays the one bound.
        /// </summary>
        public ObservableRangeCollection<CompareItemViewModel> ElCompareValues
        {
            get { return elCompareValues; }
            set
            {
                if (Equals(elCompareValues, value))
                    return;

                elCompareValues = value;
                // Like many setters here it also raises a change notice for
                // SelectedDateChangedCommand; the getter returns the same cached Command, so
                // bindings re-read the property without receiving a new command object.
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// The selected El option. CheckIfComparisonExists looks its Id up in ElCompareValues; a
        /// null selection matches no item and is reset to NoCompare there.
        /// </summary>
        public CompareItemViewModel SelectedElCompareValue
        {
            get { return selectedElCompareValue; }
            set
            {
                if (Equals(selectedElCompareValue, value))
                    return;

                selectedElCompareValue = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged();
            }
        }
        public ObservableRangeCollection<CompareItemViewModel> FjarrCompareValues
        {
            get { return fjarrCompareValues; }
            set
            {
                if (Equals(fjarrCompareValues, value))
                    return;

                fjarrCompareValues = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged();
            }
        }
        public CompareItemViewModel SelectedFjarrCompareValue
        {
            get { return selectedFjarrCompareValue; }
            set
            {
                if (Equals(selectedFjarrCompareValue, value))
                    return;

                selectedFjarrCompareValue = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged();
            }
        }
        public ObservableRangeCollection<CompareItemViewModel> ProdCompareValues
        {
            get { return prodCompareValues; }
            set
            {
                if (Equals(prodCompareValues, value))
                    return;

                prodCompareValues = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged();
            }
        }
        public CompareItemViewModel SelectedProdCompareValue
        {
            get { return selectedProdCompareValue; }
            set
            {
                if (Equals(selectedProdCompareValue, value))
                    return;

                selectedProdCompareValue = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// The Id 0 option; every picker list starts with it, and it is the fallback selection
        /// whenever a comparison is not available for the period or services.
        /// </summary>
        public CompareItemViewModel NoCompare
        {
            get { return noCompare; }
            set
            {
                if (Equals(noCompare, value))
                    return;

                noCompare = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Shares Id 1 with PreviousCompareYear, so an Id lookup treats the two as the same
        /// comparison; the lists offer the day variant only for the Hour period and the year
        /// variant for Day and Month.
        /// </summary>
        public CompareItemViewModel PreviousCompareDay
        {
            get { return previousCompareDay; }
            set
            {
                if (Equals(previousCompareDay, value))
                    return;

                previousCompareDay = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged();
            }
        }
        public CompareItemViewModel PreviousCompareYear
        {
            get { return previousCompareYear; }
            set
            {
                if (Equals(previousCompareYear, value))
                    return;

                previousCompareYear = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged();
            }
        }
        public CompareItemViewModel ProductionCompare
        {
            get { return productionOption; }
            set
            {
                if (Equals(productionOption, value))
                    return;

                productionOption = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged();
            }
        }
        public CompareItemViewModel FjarrvarmeCompare
        {
            get { return fjarrvarmeOption; }
            set
            {
                if (Equals(fjarrvarmeOption, value))
                    return;

                fjarrvarmeOption = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged();
            }
        }
        public CompareItemViewModel ElCompare
        {
            get { return elOption; }
            set
            {
                if (Equals(elOption, value))
                    return;

                elOption = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged();
            }
        }
        public CompareItemViewModel SpotPriceCompare
        {
            get { return spotPriceOption; }
            set
            {
                if (Equals(spotPriceOption, value))
                    return;

                spotPriceOption = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Bound to the "selectedDate" query parameter. Setting it only raises notices; reloading
        /// is left to SelectedDateChangedCommand, the previous/next commands or a period change.
        /// </summary>
        public DateTime SelectedDate
        {
            get { return date; }
            set
            {
                if (DateTime.Equals(date, value))
                {
                    return;
                }
                date = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Comes from the "selectedDateSent" query parameter; when true and a date is set,
        /// SetSelectablePeriods keeps that date and opens on the Day period, or Month where Day is
        /// not offered, instead of choosing a default date.
        /// </summary>
        public bool SelectedDateSent
        {
            get { return selectedDateSent; }
            set
            {
                if (selectedDateSent == value)
                    return;

                selectedDateSent = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Route to return to, from the "sourcePagePath" query parameter; BackButtonPressed calls
        /// Contains on it, so it has to be set before the back button is handled.
        /// </summary>
        public string SourcePagePath
        {
            get
            {
                return sourcePagePath;
            }
            set
            {
                if (string.Equals(sourcePagePath, value))
                    return;
                sourcePagePath = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// HourIsSelected, DayIsSelected, MonthIsSelected and YearIsSelected are assigned together
        /// in SetCompareValues, one of them true for a known period type, and the
        /// Calculate*CompareValues methods read them.
        /// </summary>
        public bool HourIsSelected
        {
            get { return hourIsSelected; }
            set
            {
                if (hourIsSelected == value)
                    return;

                hourIsSelected = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged();
            }
        }
        public bool DayIsSelected
        {
            get { return dayIsSelected; }
            set
            {
                if (dayIsSelected == value)
                {
                    return;
                }
                dayIsSelected = value;
                OnPropertyChanged();
            }
        }
        public bool MonthIsSelected
        {
            get { return monthIsSelected; }
            set
            {
                if (monthIsSelected == value)
                {
                    return;
                }
                monthIsSelected = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Written only by HideComparerYear and set true in the constructor.
        /// </summary>
        public bool ShowComparer
        {
            get { return showComparer; }
            set
            {
                if (showComparer == value)
                {
                    return;
                }
                showComparer = value;
                OnPropertyChanged();
            }
        }
        public bool YearIsSelected
        {
            get { return yearIsSelected; }
            set
            {
                if (yearIsSelected == value)
                    return;

                yearIsSelected = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Both date-step flags are recomputed by SetDateSwitchEnabled whenever the date, period or
        /// MinimumDate changes through the paths that call it.
        /// </summary>
        public bool IsNextDateEnabled
        {
            get { return isNextDateEnabled; }
            set
            {
                if (isNextDateEnabled == value)
                {
                    return;
                }
                isNextDateEnabled = value;
                OnPropertyChanged();
            }
        }
        public bool IsPreviousDateEnabled
        {
            get { return isPreviousDateEnabled; }
            set
            {
                if (isPreviousDateEnabled == value)
                {
                    return;
                }
                isPreviousDateEnabled = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Starts ten years before today and is replaced in LoadConsumptionAsync by the earliest
        /// StartDate among the selected services, which SetDateSwitchEnabled then compares against.
        /// </summary>
        public DateTime MinimumDate
        {
            get { return minimumDate; }
            set
            {
                if (DateTime.Equals(minimumDate, value))
                {
                    return;
                }
                minimumDate = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Set to today in the constructor; SetDateSwitchEnabled uses it to decide whether stepping
        /// forward is allowed.
        /// </summary>
        public DateTime MaximumDate
        {
            get { return maximumDate; }
            set
            {
                if (DateTime.Equals(maximumDate, value))
                {
                    return;
                }
                maximumDate = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// The three Has flags are set in Init from the subscription's services and decide which
        /// comparison options the three pickers offer.
        /// </summary>
        public bool HasElConsumption
        {
            get { return hasElConsumption; }
            set
            {
                if (hasElConsumption == value)
                {
                    return;
                }
                hasElConsumption = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged();
            }
        }
        public bool HasFjarrvarme
        {
            get { return hasFjarrvarme; }
            set
            {
                if (hasFjarrvarme == value)
                {
                    return;
                }
                hasFjarrvarme = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged();
            }
        }
        public bool HasElProduction
        {
            get { return hasElProduction; }
            set
            {
                if (hasElProduction == value)
                {
                    return;
                }
                hasElProduction = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// False for the Year period, where DisplayPeriodValue clears the text; the
        /// SelectedPeriodValueText setter raises the notice for this property.
        /// </summary>
        public bool IsDatePickerVisible => !string.IsNullOrEmpty(SelectedPeriodValueText);
        public int ElComparisonPickerSelectedIndex
        {
            get { return elComparisonPickerSelectedIndex; }
            set
            {
                if (elComparisonPickerSelectedIndex == value)
                    return;

                elComparisonPickerSelectedIndex = value;
                OnPropertyChanged();
            }
        }
        public int FjarrComparisonPickerSelectedIndex
        {
            get { return fjarrComparisonPickerSelectedIndex; }
            set
            {
                if (fjarrComparisonPickerSelectedIndex == value)
                    return;

                fjarrComparisonPickerSelectedIndex = value;
                OnPropertyChanged();
            }
        }
        public int ProdComparisonPickerSelectedIndex
        {
            get { return prodComparisonPickerSelectedIndex; }
            set
            {
                if (prodComparisonPickerSelectedIndex == value)
                    return;

                prodComparisonPickerSelectedIndex = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// The day, month and year parts follow the period: Hour shows all three, Day shows month
        /// and year, Month shows only the year, Year and a null period show none. The
        /// SelectedPeriod setter raises notices for all three.
        /// </summary>
        public bool DayIsVisible => SelectedPeriod?.PeriodType == PeriodType.Hour;
        public bool MonthIsVisible => SelectedPeriod?.PeriodType == PeriodType.Hour || SelectedPeriod?.PeriodType == PeriodType.Day;
        public bool YearIsVisible => SelectedPeriod?.PeriodType == PeriodType.Hour || SelectedPeriod?.PeriodType == PeriodType.Day || SelectedPeriod?.PeriodType == PeriodType.Month;
        /// <summary>
        /// For each service Id (0 El, 2 Fjarrvarme, 1 Produktion) shows the no-data text when every
        /// current point is missing and, with the previous period compared, every previous point
        /// too. All returns true for an empty list, so an entry with no points counts as no data,
        /// while a service without any entry gives null and clears the text. Example: comparison
        /// on, El current points all missing but one previous point present: the El message is
        /// cleared.
        /// </summary>
        private void SetNoDataMessages()
        {
            if ((CompareWithPreviousPeriodActive && ChartEntries.FirstOrDefault(x => x.Id == 0)?.Items.All(x => x.MissingValue) == true &&
                    PreviousPeriodChartEntries.FirstOrDefault(x => x.Id == 0)?.Items.All(x => x.MissingValue) == true) ||
                    (!CompareWithPreviousPeriodActive && ChartEntries.FirstOrDefault(x => x.Id == 0)?.Items.All(x => x.MissingValue) == true))
            {
                NoDataMessageEl = "Det finns ingen data för den valda perioden";
            }
            else
            {
                NoDataMessageEl = "";
            }
            if ((CompareWithPreviousPeriodActive && ChartEntries.FirstOrDefault(x => x.Id == 2)?.Items.All(x => x.MissingValue) == true &&
                    PreviousPeriodChartEntries.FirstOrDefault(x => x.Id == 2)?.Items.All(x => x.MissingValue) == true) ||
                    (!CompareWithPreviousPeriodActive && ChartEntries.FirstOrDefault(x => x.Id == 2)?.Items.All(x => x.MissingValue) == true))
            {
                NoDataMessageFjarr = "Det finns ingen data för den valda perioden";
            }
            else
            {
                NoDataMessageFjarr = "";
            }
            if ((CompareWithPreviousPeriodActive && ChartEntries.FirstOrDefault(x => x.Id == 1)?.Items.All(x => x.MissingValue) == true &&
                    PreviousPeriodChartEntries.FirstOrDefault(x => x.Id == 1)?.Items.All(x => x.MissingValue) == true) ||
                    (!CompareWithPreviousPeriodActive && ChartEntries.FirstOrDefault(x => x.Id == 1)?.Items.All(x => x.MissingValue) == true))
            {
                NoDataMessageProd = "Det finns ingen data för den valda perioden";
            }
            else
            {
                NoDataMessageProd = "";
            }
            // The axes are null until the first InstantiateAxes call, which is the situation when
            // Init runs this; LoadGraphAsync calls it after new axes are built, so the Name set
            // here lands on the axes in use.
            if (ElXAxes != null && ElXAxes[0] != null)
            {
                ElXAxes[0].Name = NoDataMessageEl;
            }
            if (FjarrXAxes != null && FjarrXAxes[0] != null)
            {
                FjarrXAxes[0].Name = NoDataMessageFjarr;
            }
            if (ProdXAxes != null && ProdXAxes[0] != null)
            {
                ProdXAxes[0].Name = NoDataMessageProd;
            }
        }
        /// <summary>
        /// SetSelectablePeriods creates every period visible, so the count is the size of its list:
        /// four periods with hours give 95, two (Month and Year for external subscriptions) give
        /// 180, and three give 120.
        /// </summary>
        public void CalculatePeriodButtonSize()
        {
            if (Periods.Count(x => x.IsVisible) == 4)
            {
                PeriodButtonSize = 95;
            }
            else if (Periods.Count(x => x.IsVisible) == 2)
            {
                PeriodButtonSize = 180;
            }
            else
            {
                PeriodButtonSize = 120;
            }
        }
        /// <summary>
        /// Always one star unit, so the chart row takes the space left by fixed-size rows.
        /// </summary>
        private void GraphSize()
        {
            ChartSize = new GridLength(1, GridUnitType.Star);
        }
        /// <summary>
        /// Builds the El picker list in this order: NoCompare; then, except for Year, the spot
        /// price and the previous day (Hour) or previous year (Day, Month); then Produktion if
        /// present, and Fjarrvarme if present and the period is not Hour. Example: Day with both
        /// services gives none, spot price, previous year, Produktion, Fjarrvarme. It reads the
        /// period flags SetCompareValues has just set and needs a non-null SelectedPeriod.
        /// </summary>
        private List<CompareItemViewModel> CalculateElCompareValues()
        {
            var elCompareValues = new List<CompareItemViewModel>();

            elCompareValues.Add(NoCompare);

            if (!YearIsSelected)
            {
                elCompareValues.Add(SpotPriceCompare);

                if (HourIsSelected)
                {
                    elCompareValues.Add(PreviousCompareDay);
                }
                else
                {
                    elCompareValues.Add(PreviousCompareYear);
                }
            }
            if (HasElProduction)
            {
                elCompareValues.Add(ProductionCompare);
            }
            if (HasFjarrvarme && !SelectedPeriod.PeriodType.Equals(PeriodType.Hour))
            {
                elCompareValues.Add(FjarrvarmeCompare);
            }
            return elCompareValues;
        }
        /// <summary>
        /// The Fjarrvarme list has no spot price and no previous day: previous year only for Day
        /// and Month, then El when the subscription has it. Example: Hour with El gives none and
        /// El.
        /// </summary>
        private List<CompareItemViewModel> CalculateFjarrCompareValues()
        {
            var fjarrCompareValues = new List<CompareItemViewModel>();

            fjarrCompareValues.Add(NoCompare);

            if (!YearIsSelected && !HourIsSelected)
            {
                fjarrCompareValues.Add(PreviousCompareYear);
            }
            if (HasElConsumption)
            {
                fjarrCompareValues.Add(ElCompare);
            }
            return fjarrCompareValues;
        }
        /// <summary>
        /// Same shape as the El list up to the previous-period entry, then El instead of Produktion
        /// and Fjarrvarme. Example: Year with El gives none and El.
        /// </summary>
        private List<CompareItemViewModel> CalculateProdCompareValues()
        {
            var prodCompareValues = new List<CompareItemViewModel>();

            prodCompareValues.Add(NoCompare);

            if (!YearIsSelected)
            {
                prodCompareValues.Add(SpotPriceCompare);

                if (HourIsSelected)
                {
                    prodCompareValues.Add(PreviousCompareDay);
                }
                else
                {
                    prodCompareValues.Add(PreviousCompareYear);
                }
            }
            if (HasElConsumption)
            {
                prodCompareValues.Add(ElCompare);
            }
            return prodCompareValues;
        }
        /// <summary>
        /// Picks the El picker selection from the flags, in the order Produktion, Fjarrvarme,
        /// previous period, spot price, none, skipping services the subscription lacks. For Year
        /// only Produktion and Fjarrvarme can win, matching the Year list. If the result is not in
        /// the list, for example Fjarrvarme under Hour, CheckIfComparisonExists clears it
        /// afterwards.
        /// </summary>
        private CompareItemViewModel CalculateElComparisonPickerSelectedItem()
        {
            if (!SelectedPeriod.PeriodType.Equals(PeriodType.Year))
            {
                if (HasElProduction && HasFjarrvarme)
                {
                    if (CompareElWithProductionActive)
                    {
                        return ProductionCompare;
                    }
                    else if (CompareElWithFjarrvarmeActive)
                    {
                        return FjarrvarmeCompare;
                    }
                    else if (CompareWithPreviousPeriodActive)
                    {
                        // Previous day for hourly views and previous year for the other periods,
                        // the same rule the list builders use.
                        if (SelectedPeriod.PeriodType.Equals(PeriodType.Hour))
                        {
                            return PreviousCompareDay;
                        }
                        else
                        {
                            return PreviousCompareYear;
                        }
                    }
                    else if (CompareWithSpotPricesActive)
                    {
                        return SpotPriceCompare;
                    }
                    else
                    {
                        return NoCompare;
                    }
                }
                else if (HasElProduction)
                {
                    if (CompareElWithProductionActive)
                    {
                        return ProductionCompare;
                    }
                    else if (CompareWithPreviousPeriodActive)
                    {
                        if (SelectedPeriod.PeriodType.Equals(PeriodType.Hour))
                        {
                            return PreviousCompareDay;
                        }
                        else
                        {
                            return PreviousCompareYear;
                        }
                    }
                    else if (CompareWithSpotPricesActive)
                    {
                        return SpotPriceCompare;
                    }
                    else
                    {
                        return NoCompare;
                    }
                }
                else if (HasFjarrvarme)
                {
                    if (CompareElWithFjarrvarmeActive)
                    {
                        return FjarrvarmeCompare;
                    }
                    else if (CompareWithPreviousPeriodActive)
                    {
                        if (SelectedPeriod.PeriodType.Equals(PeriodType.Hour))
                        {
                            return PreviousCompareDay;
                        }
                        else
                        {
                            return PreviousCompareYear;
                        }
                    }
                    else if (CompareWithSpotPricesActive)
                    {
                        return SpotPriceCompare;
                    }
                    else
                    {
                        return NoCompare;
                    }
                }
                else
                {
                    if (CompareWithPreviousPeriodActive)
                    {
                        if (SelectedPeriod.PeriodType.Equals(PeriodType.Hour))
                        {
                            return PreviousCompareDay;
                        }
                        else
                        {
                            return PreviousCompareYear;
                        }
                    }
                    else if (CompareWithSpotPricesActive)
                    {
                        return SpotPriceCompare;
                    }
                    else
                    {
                        return NoCompare;
                    }
                }
            }
            else
            {
                // Year branch: spot price and previous period are not offered for Year, so only
                // the two service comparisons are kept and anything else falls back to none.
                if (HasElProduction && HasFjarrvarme)
                {
                    if (CompareElWithProductionActive)
                    {
                        return ProductionCompare;
                    }
                    else if (CompareElWithFjarrvarmeActive)
                    {
                        return FjarrvarmeCompare;
                    }
                    else
                    {
                        return NoCompare;
                    }
                }
                else if (HasElProduction)
                {
                    if (CompareElWithProductionActive)
                    {
                        return ProductionCompare;
                    }
                    else
                    {
                        return NoCompare;
                    }
                }
                else if (HasFjarrvarme)
                {
                    if (CompareElWithFjarrvarmeActive)
                    {
                        return FjarrvarmeCompare;
                    }
                    else
                    {
                        return NoCompare;
                    }
                }
                else
                {
                    return NoCompare;
                }
            }
        }
        /// <summary>
        /// Refreshes the three pickers for a period type. The period booleans come first because
        /// the list and selection helpers read them; the El selection is worked out from the flags,
        /// the list replaced and then the selection assigned so it refers to an offered item;
        /// Produktion and Fjarrvarme follow. CheckIfComparisonExists runs last and turns off flags
        /// whose option is gone.
        /// </summary>
        private void SetCompareValues(PeriodType type)
        {
            HourIsSelected = type.Equals(PeriodType.Hour);
            DayIsSelected = type.Equals(PeriodType.Day);
            MonthIsSelected = type.Equals(PeriodType.Month);
            YearIsSelected = type.Equals(PeriodType.Year);

            var selectedElItem = CalculateElComparisonPickerSelectedItem();

            var newElValues = CalculateElCompareValues();
            // ReplaceRange swaps the items inside the existing collection, so bindings to
            // ElCompareValues stay attached.
            ElCompareValues.ReplaceRange(newElValues);
            SelectedElCompareValue = selectedElItem;

            var newProdValues = CalculateProdCompareValues();
            ProdCompareValues.ReplaceRange(newProdValues);

            var newFjarrValues = CalculateFjarrCompareValues();
            FjarrCompareValues.ReplaceRange(newFjarrValues);

            // Produktion and Fjarrvarme selections follow the flags: previous period picks the day
            // or year option by period, El consumption picks El, and spot price picks the spot
            // option for Produktion but NoCompare for Fjarrvarme, whose list has no spot option.
            if (CompareWithPreviousPeriodActive)
            {
                if (SelectedPeriod.PeriodType.Equals(PeriodType.Hour))
                {
                    SelectedProdCompareValue = PreviousCompareDay;
                    SelectedFjarrCompareValue = PreviousCompareDay;
                }
                else
                {
                    SelectedProdCompareValue = PreviousCompareYear;
                    SelectedFjarrCompareValue = PreviousCompareYear;
                }
            }
            else if (CompareWithElConsumptionActive)
            {
                SelectedProdCompareValue = ElCompare;
                SelectedFjarrCompareValue = ElCompare;
            }
            else if (CompareWithSpotPricesActive)
            {
                SelectedProdCompareValue = SpotPriceCompare;
                SelectedFjarrCompareValue = NoCompare;
            }
            else
            {
                SelectedProdCompareValue = NoCompare;
                SelectedFjarrCompareValue = NoCompare;
            }
            CheckIfComparisonExists();
        }
        /// <summary>
        /// Maps the flags to one GraphComparisonType, the first true flag in this order winning,
        /// and stores it through the consumption service so OnAppearing can restore it;
        /// Disappearing calls this.
        /// </summary>
        private async Task SaveComparison()
        {
            GraphComparisonType type;

            if (CompareWithPreviousPeriodActive)
            {
                type = GraphComparisonType.CompareWithPreviousPeriod;
            }
            else if (CompareElWithProductionActive)
            {
                type = GraphComparisonType.CompareElWithProduction;
            }
            else if (CompareElWithFjarrvarmeActive)
            {
                type = GraphComparisonType.CompareElWithFjarrvarme;
            }
            else if (CompareWithElConsumptionActive)
            {
                type = GraphComparisonType.CompareWithElConsumption;
            }
            else if (CompareWithSpotPricesActive)
            {
                type = GraphComparisonType.CompareWithSpotPrices;
            }
            else
            {
                type = GraphComparisonType.NoComparison;
            }

            await ExecuteRequestWithTryCatch(() => _consumptionService.SaveComparisonSettings(type), false, false);
        }
        /// <summary>
        /// Turns off comparisons whose selected option is not in the current list, matching by Id,
        /// so previous day and previous year count as one. Example: moving to Year with the
        /// previous period on sets the Produktion and Fjarrvarme selections to the previous-year
        /// option; neither Year list has Id 1, so the flag is cleared and both pickers show none.
        /// The Fjarrvarme check is skipped under Hour.
        /// </summary>
        private void CheckIfComparisonExists()
        {
            if (!ElCompareValues.Any(x => x.Id == SelectedElCompareValue?.Id))
            {
                CompareElWithProductionActive = false;
                CompareWithPreviousPeriodActive = false;
                CompareElWithFjarrvarmeActive = false;
                CompareWithSpotPricesActive = false;
                SelectedElCompareValue = NoCompare;
            }
            if (!FjarrCompareValues.Any(x => x.Id == SelectedFjarrCompareValue?.Id) && !SelectedPeriod.PeriodType.Equals(PeriodType.Hour))
            {
                CompareWithPreviousPeriodActive = false;
                CompareWithElConsumptionActive = false;
                SelectedFjarrCompareValue = NoCompare;
            }
            if (!ProdCompareValues.Any(x => x.Id == SelectedProdCompareValue?.Id))
            {
                CompareWithPreviousPeriodActive = false;
                CompareWithElConsumptionActive = false;
                CompareWithSpotPricesActive = false;
                SelectedProdCompareValue = NoCompare;
            }
        }
        #endregion

        #endregion
        #region Cartesian chart
        /// <summary>
        /// These lists are static, so every instance of this view model shares them; LoadGraphAsync
        /// clears and refills them on each load and hands them to GraphHelper for the axes and
        /// series.
        /// </summary>
        public static List<double> ElChartEntries { get; set; } = new List<double>();
        public static List<double> CompareWithSpotPriceChartEntries { get; set; } = new List<double>();
        public static List<double> CompareElChartEntries { get; set; } = new List<double>();
        public static List<string> ElChartLabels { get; set; } = new List<string>();
        public static List<string> FjarrVarmeChartLabels { get; set; } = new List<string>();
        public static List<string> ProdChartLabels { get; set; } = new List<string>();
        public static List<double> FjarrvarmeChartEntries { get; set; } = new List<double>();
        public static List<double> CompareFjarrvarmeChartEntries { get; set; } = new List<double>();
        public static List<double> ProductionChartEntries { get; set; } = new List<double>();
        public static List<double> ElCompareWithProductionChartEntries { get; set; } = new List<double>();
        public static List<double> ElCompareWithFjarrvarmeChartEntries { get; set; } = new List<double>();
        public static List<double> CompareProductionChartEntries { get; set; } = new List<double>();
        /// <summary>
        /// Built by InstantiateAxes on each load; afterwards only element 0 of each X array is
        /// changed, for the crosshair label paint and background and the no-data Name.
        /// </summary>
        private Axis[] elXAxes;
        private Axis[] fjarrXAxes;
        private Axis[] prodXAxes;
        private Axis[] elYAxes;
        private Axis[] fjarrYAxes;
        private Axis[] prodYAxes;
        private ISeries[] elSeries;
        private ISeries[] fjarrvarmeSeries;
        private ISeries[] productionSeries;
        /// <summary>
        /// Legend and tooltip paints are created once in the constructor and exposed through
        /// properties with change notices.
        /// </summary>
        private SolidColorPaint legendTextPaint;
        private SolidColorPaint ledgendBackgroundPaint;
        private SolidColorPaint tooltipTextPaint;
        private SolidColorPaint tooltipBackgroundPaint;
        private DrawMarginFrame frame;
        /// <summary>
        /// Single paint objects passed to every X axis built by InstantiateAxes;
        /// Show/HideCrosshairAndTooltip change their colour and thickness in place, which affects
        /// all three charts at once.
        /// </summary>
        private SolidColorPaint crosshairPaintAxes;
        private SolidColorPaint crosshairLabelPaintAxes;
        /// <summary>
        /// Starts transparent and takes the crosshair colour on the first tap; InstantiateAxes
        /// passes the current value, so axes rebuilt later keep it.
        /// </summary>
        private LvcColor _crosshairLabelBackgroundColor;
        private ICommand changeOrientationCommand;
        private ICommand backButtonPressedCommand;
        private ICommand chartTappedCommand;
        private ICommand chartMovedCommand;
        private ICommand chartReleasedCommand;
        private ICommand previousPeriodValueCommand;
        private ICommand nextPeriodValueCommand;
        /// <summary>
        /// Each isRunning flag makes its comparison command ignore calls that arrive while its own
        /// previous call is still reloading.
        /// </summary>
        private bool isRunningElComparison = false;
        private ICommand setElComparisonSettingsCommand;
        private bool isRunningFjarrvarmeComparison = false;
        private ICommand setFjarrComparisonSettingsCommand;
        private bool isRunningProductionComparison = false;
        private ICommand setProdComparisonSettingsCommand;
        private ICommand readMeasuredValuesCommand;
        private ICommand openGraphSettingsCommand;
        private ICommand changePeriodCommand;
        private ICommand openEventsCommand;
        private ICommand selectedDateChangedCommand;
        private ICommand showTableCommand;

        public Axis[] ElXAxes
        {
            get { return elXAxes; }
            set
            {
                if (Equals(elXAxes, value))
                    return;

                elXAxes = value;
                OnPropertyChanged();
            }
        }
        public Axis[] FjarrXAxes
        {
            get { return fjarrXAxes; }
            set
            {
                if (Equals(fjarrXAxes, value))
                    return;

                fjarrXAxes = value;
                OnPropertyChanged();
            }
        }
        public Axis[] ProdXAxes
        {
            get { return prodXAxes; }
            set
            {
                if (Equals(prodXAxes, value))
                    return;

                prodXAxes = value;
                OnPropertyChanged();
            }
        }
        public Axis[] ElYAxes
        {
            get { return elYAxes; }
            set
            {
                if (Equals(elYAxes, value))
                    return;

                elYAxes = value;
                OnPropertyChanged();
            }
        }
        public Axis[] FjarrYAxes
        {
            get { return fjarrYAxes; }
            set
            {
                if (Equals(fjarrYAxes, value))
                    return;

                fjarrYAxes = value;
                OnPropertyChanged();
            }
        }
        public Axis[] ProdYAxes
        {
            get { return prodYAxes; }
            set
            {
                if (Equals(prodYAxes, value))
                    return;

                prodYAxes = value;
                OnPropertyChanged();
            }
        }
        public ISeries[] ElSeries
        {
            get { return elSeries; }
            set
            {
                if (Equals(elSeries, value))
                    return;

                elSeries = value;
                OnPropertyChanged();
            }
        }
        public ISeries[] FjarrvarmeSeries
        {
            get { return fjarrvarmeSeries; }
            set
            {
                if (Equals(fjarrvarmeSeries, value))
                    return;

                fjarrvarmeSeries = value;
                OnPropertyChanged();
            }
        }
        public ISeries[] ProductionSeries
        {
            get { return productionSeries; }
            set
            {
                if (Equals(productionSeries, value))
                    return;

                productionSeries = value;
                OnPropertyChanged();
            }
        }
        public SolidColorPaint LegendTextPaint
        {
            get { return legendTextPaint; }
            set
            {
                if (Equals(legendTextPaint, value))
                    return;

                legendTextPaint = value;
                OnPropertyChanged();
            }
        }
        public SolidColorPaint LedgendBackgroundPaint
        {
            get { return ledgendBackgroundPaint; }
            set
            {
                if (Equals(ledgendBackgroundPaint, value))
                    return;

                ledgendBackgroundPaint = value;
                OnPropertyChanged();
            }
        }
        public SolidColorPaint TooltipTextPaint
        {
            get { return tooltipTextPaint; }
            set
            {
                if (Equals(tooltipTextPaint, value))
                    return;

                tooltipTextPaint = value;
                OnPropertyChanged();
            }
        }
        public SolidColorPaint TooltipBackgroundPaint
        {
            get { return tooltipBackgroundPaint; }
            set
            {
                if (Equals(tooltipBackgroundPaint, value))
                    return;

                tooltipBackgroundPaint = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// The fourth component is the alpha, 69 of 255, so the crosshair line and label background
        /// are partly transparent.
        /// </summary>
        private static readonly SKColor CrosshairColor = new SKColor(117, 120, 123, 69);
        private static readonly SKColor LabelColor = new SKColor(60, 16, 83);
        private static readonly SKColor CrosshairAxisColor = new SKColor(60, 16, 83);
        private static readonly SKColor AxisColor = new SKColor(114, 117, 120);
        private static readonly SKColor Elbarchart_current = new SKColor(73, 197, 177);
        private static readonly SKColor Barchart_previous = new SKColor(231, 130, 169);
        private static readonly SKColor Fjarrbarchart_current = new SKColor(73, 197, 177);
        private static readonly SKColor Prodbarchart_current = new SKColor(244, 99, 58);
        /// <summary>
        /// Public field handed to InstantiateAxes as the crosshair label padding; the constructor
        /// assigns the same value again.
        /// </summary>
        public Padding CrosshairPadding = new Padding(12, 2, 12, 2);
        public DrawMarginFrame Frame
        {
            get { return frame; }
            set
            {
                if (Equals(frame, value))
                    return;

                frame = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Shows a dialog with the current display orientation and changes no state.
        /// </summary>
        public ICommand ChangeOrientationCommand
        {
            get
            {
                return changeOrientationCommand ?? (changeOrientationCommand = new Command(async () =>
                {
                    await Shell.Current.DisplayAlert("Orientation", DeviceDisplay.Current.MainDisplayInfo.Orientation.ToString(), "OK");
                }));
            }
        }
        /// <summary>
        /// Calls BackButtonPressed, an async void method, without waiting for its navigation to
        /// finish.
        /// </summary>
        public ICommand BackButtonPressedCommand
        {
            get
            {
                return backButtonPressedCommand ?? (backButtonPressedCommand = new Command(async () =>
                {
                    BackButtonPressed();
                }));
            }
        }
        /// <summary>
        /// A tap makes the crosshair and tooltip visible; a period change or subscription change
        /// hides them again.
        /// </summary>
        public ICommand ChartTappedCommand
        {
            get
            {
                return chartTappedCommand ??
                    (chartTappedCommand = new Command(async () =>
                    {
                        ShowCrosshairAndTooltip();
                    }));
            }
        }
        public ICommand ChartMovedCommand
        {
            get
            {
                return chartMovedCommand ??
                   (chartMovedCommand = new Command(async () =>
                   {
                       ChartMovedEventHandler?.Invoke(this, EventArgs.Empty);
                   }));
            }
        }
        public ICommand ChartReleasedCommand
        {
            get
            {
                return chartReleasedCommand ??
                   (chartReleasedCommand = new Command(async () =>
                   {
                       ChartReleasedEventHandler?.Invoke(this, EventArgs.Empty);
                   }));
            }
        }
        /// <summary>
        /// Hides the crosshair labels by making the shared label paint transparent and hides the
        /// tooltip, then reassigns that paint to each existing first X axis so the axis picks up
        /// the change. The crosshair line paint is left as it is.
        /// </summary>
        private void HideCrosshairAndTooltip()
        {
            crosshairLabelPaintAxes.Color = SKColors.Transparent;
            TooltipPosition = TooltipPosition.Hidden;
            if (ElXAxes != null && ElXAxes[0] != null)
            {
                ElXAxes[0].CrosshairLabelsPaint = crosshairLabelPaintAxes;
            }
            if (FjarrXAxes != null && FjarrXAxes[0] != null)
            {
                FjarrXAxes[0].CrosshairLabelsPaint = crosshairLabelPaintAxes;
            }
            if (ProdXAxes != null && ProdXAxes[0] != null)
            {
                ProdXAxes[0].CrosshairLabelsPaint = crosshairLabelPaintAxes;
            }
        }
        /// <summary>
        /// Bar charts get the crosshair thickness that CalculateCrosshairThickness gives for the
        /// period, line charts 2. The line and label paints get their colours back, and the label
        /// background is set on each existing first X axis.
        /// </summary>
        private void ShowCrosshairAndTooltip()
        {
            crosshairPaintAxes.StrokeThickness = GraphType.Equals(DiagramType.Bar)
                ? this.CalculateCrosshairThickness()
                : 2;
            crosshairPaintAxes.Color = CrosshairColor;
            crosshairLabelPaintAxes.Color = CrosshairAxisColor;
            _crosshairLabelBackgroundColor = CrosshairColor.AsLvcColor();
            TooltipPosition = TooltipPosition.Top;
            if (ElXAxes != null && ElXAxes[0] != null)
            {
                ElXAxes[0].CrosshairLabelsBackground = _crosshairLabelBackgroundColor;
            }
            if (FjarrXAxes != null && FjarrXAxes[0] != null)
            {
                FjarrXAxes[0].CrosshairLabelsBackground = _crosshairLabelBackgroundColor;
            }
            if (ProdXAxes != null && ProdXAxes[0] != null)
            {
                ProdXAxes[0].CrosshairLabelsBackground = _crosshairLabelBackgroundColor;
            }
        }
        /// <summary>
        /// Thickness by period: Hour and Day 9, Month 23, Year 28, and 9 for any other value.
        /// </summary>
        private float CalculateCrosshairThickness()
        {
            switch (SelectedPeriod.PeriodType)
            {
                case PeriodType.Hour:
                    return 9;
                case PeriodType.Day:
                    return 9;
                case PeriodType.Month:
                    return 23;
                case PeriodType.Year:
                    return 28;
                default:
                    return 9;
            }
        }
        /// <summary>
        /// Turns a point into the double the charts and table use: a missing point becomes
        /// MissingDataCheckValue, otherwise the value is rounded with ToRounded to 2 decimals for
        /// Hour, 1 for Day, and 0 for other periods or when no period is selected.
        /// </summary>
        private double GetChartValue(ChartValueItem chartValueItem)
        {
            if (chartValueItem.MissingValue)
            {
                return MissingDataCheckValue;
            }
            else
            {
                if (SelectedPeriod != null && SelectedPeriod.PeriodType.Equals(PeriodType.Hour))
                {
                    var value = (double)chartValueItem.Value;
                    return value.ToRounded(2);
                }
                else if (SelectedPeriod != null && selectedPeriod.PeriodType.Equals(PeriodType.Day))
                {
                    var value = (double)chartValueItem.Value;
                    return value.ToRounded(1);
                }
                else
                {
                    return chartValueItem.Value.ToRounded(0);
                }
            }
        }
        /// <summary>
        /// Spot-price variant: a missing price becomes MissingDataCheckValue, otherwise the price
        /// is rounded to 2 decimals for Hour and to 1 for every other period.
        /// </summary>
        private double GetChartValue(SpotHourItem spotHourItem)
        {
            if (spotHourItem.MissingValue)
            {
                return MissingDataCheckValue;
            }
            else
            {
                if (SelectedPeriod != null && SelectedPeriod.PeriodType.Equals(PeriodType.Hour))
                {
                    var value = (double)spotHourItem.Price;
                    return spotHourItem.Price.ToRounded(2);
                }
                else
                {
                    return spotHourItem.Price.ToRounded(1);
                }
            }
        }
        /// <summary>
        /// Marks a missing point in the double lists, kept apart from 0 so a real zero still plots
        /// and counts. LoadTableItems compares against it exactly to show the no-data text and to
        /// leave the value out of the compare total.
        /// </summary>
        private const double MissingDataCheckValue = 0.0000001D;
        /// <summary>
        /// Sets the period text and the two date texts that are passed to GraphHelper when series
        /// are built. Hour uses day, lower-case short month and year, the date texts starting with
        /// ":00"; Day uses the month name and year; Month uses the year; Year clears all three,
        /// which hides the date picker. An unknown period type changes nothing.
        /// </summary>
        private void DisplayPeriodValue()
        {
            switch (SelectedPeriod.PeriodType)
            {
                case PeriodType.Hour:
                    SelectedPeriodValueText = $"{SelectedDate.Day} {SelectedDate.GetShortMonthName().ToLower()} {SelectedDate.ToString("yyyy")}";
                    SelectedDateValueText = $":00 {SelectedDate.Day} {SelectedDate.GetShortMonthName().ToLower()} {SelectedDate.ToString("yyyy")}";
                    CompareDateValueText = $":00 {CompareDate.Day} {CompareDate.GetShortMonthName().ToLower()} {CompareDate.ToString("yyyy")}";
                    break;
                case PeriodType.Day:
                    SelectedPeriodValueText = $" {SelectedDate.GetMonthName()} {SelectedDate.Year}";
                    SelectedDateValueText = $" {SelectedDate.GetShortMonthName().ToLower()} {SelectedDate.Year}";
                    CompareDateValueText = $" {CompareDate.GetShortMonthName().ToLower()} {CompareDate.Year}";
                    break;
                case PeriodType.Month:
                    SelectedPeriodValueText = $" {SelectedDate.Year}";
                    SelectedDateValueText = $" {SelectedDate.Year}";
                    CompareDateValueText = $" {CompareDate.Year}";
                    break;
                case PeriodType.Year:
                    SelectedPeriodValueText = "";
                    SelectedDateValueText = "";
                    CompareDateValueText = "";
                    break;
            }
        }
        /// <summary>
        /// Fetches the selected services' data and rebuilds ChartEntries and
        /// PreviousPeriodChartEntries with one ChartItem per service item, empty when a service has
        /// no data. Services that are not selected go to SyncServicesConsumptions, which is not
        /// awaited here. The comparison date is passed only when the previous period is compared,
        /// and result rows are told apart by ServiceType and IsCompare.
        /// </summary>
        private async Task LoadConsumptionAsync(SubscriptionItem selectedSubscription, bool showConnectionAlert)
        {
            try
            {
                var newChartEntries = new List<ChartItem>();
                var newPreviousPeriodChartEntries = new List<ChartItem>();

                // Services of the subscription whose service item is not selected.
                var serviceItemsToSync = selectedSubscription.Services
                    .Where(x => ServiceItems.Where(a => !a.IsSelected).Select(b => b.ServiceType).Contains(x.ServiceType));

                if (serviceItemsToSync?.Any() == true)
                {
                    _consumptionService.SyncServicesConsumptions(serviceItemsToSync, selectedPeriod.PeriodType, SelectedDate, CompareWithPreviousPeriodActive ? CompareDate : null);
                }

                // Services of the subscription whose service item is selected; only these are
                // requested.
                var serviceItemsToFetch = selectedSubscription.Services
                    .Where(x => ServiceItems.Where(a => a.IsSelected).Select(b => b.ServiceType).Contains(x.ServiceType));

                var args = await ExecuteRequestWithTryCatch(() =>
                    _consumptionService.GetServicesConsumptionsAsync(selectedSubscription, selectedPeriod.PeriodType, SelectedDate, serviceItemsToFetch.Select(x => x.ServiceType),
                        CompareWithPreviousPeriodActive ? CompareDate : null), showConnectionAlert, false);

                // The earliest StartDate among the selected services becomes the lower date limit.
                // If no service is selected, FirstOrDefault gives null, the StartDate access
                // throws and the catch below leaves empty entries.
                MinimumDate = ServiceItems
                    .Where(x => x.IsSelected)
                    .OrderBy(x => x.StartDate)
                    .FirstOrDefault()
                    .StartDate;
                SetDateSwitchEnabled();

                foreach (var service in ServiceItems)
                {
                    // Each point keeps its label, tag, date, value and meter number, plus
                    // UseRoundValue for Hour and UseRoundValueDay for Day.
                    var actualData = args.FirstOrDefault(x => x.ServiceType == service.ServiceType && x.IsCompare == false);

                    newChartEntries.Add(new ChartItem()
                    {
                        Id = (int)service.ServiceType,
                        IsVisible = service.IsSelected,
                        Items = actualData?.Consumption?.Any() == true ? new List<ChartValueItem>(actualData.Consumption.Select(consumptionItem => new ChartValueItem()
                        {
                            Label = DateTimeExtensions.GetLabelName(consumptionItem.Date, SelectedPeriod.PeriodType),
                            Tag = DateTimeExtensions.GetTag(consumptionItem.Date, SelectedPeriod.PeriodType),
                            Date = consumptionItem.Date,
                            Value = (float)consumptionItem.Value,
                            HiddenValue = consumptionItem.MeterNumber,
                            UseRoundValue = SelectedPeriod?.PeriodType == PeriodType.Hour,
                            UseRoundValueDay = SelectedPeriod?.PeriodType == PeriodType.Day,
                            MissingValue = consumptionItem.MissingValue
                        }
                        )) : new List<ChartValueItem>()
                    });

                    // Previous-period items are built the same way and marked with
                    // UseDashedEffect.
                    if (CompareWithPreviousPeriodActive)
                    {
                        var previousData = args.FirstOrDefault(x => x.ServiceType == service.ServiceType && x.IsCompare == true);

                        newPreviousPeriodChartEntries.Add(new ChartItem()
                        {
                            Id = (int)service.ServiceType,
                            IsVisible = service.IsSelected,
                            UseDashedEffect = true,
                            Items = previousData?.Consumption?.Any() == true ? new List<ChartValueItem>(previousData.Consumption.Select(consumptionItem =>
                                new ChartValueItem()
                                {
                                    Label = DateTimeExtensions.GetLabelName(consumptionItem.Date, SelectedPeriod.PeriodType),
                                    Tag = DateTimeExtensions.GetTag(consumptionItem.Date, SelectedPeriod.PeriodType),
                                    Date = consumptionItem.Date,
                                    Value = (float)consumptionItem.Value,
                                    HiddenValue = consumptionItem.MeterNumber,
                                    UseRoundValue = SelectedPeriod?.PeriodType == PeriodType.Hour,
                                    UseRoundValueDay = SelectedPeriod?.PeriodType == PeriodType.Day,
                                    MissingValue = consumptionItem.MissingValue
                                }
                            )) : new List<ChartValueItem>()
                        });
                    }
                }

                // The lists are cleared and refilled rather than replaced, so the ChartEntries
                // setter and its notice do not run and any holder of the list sees the new
                // content.
                ChartEntries.Clear();
                ChartEntries.AddRange(newChartEntries);

                PreviousPeriodChartEntries.Clear();
                if (newPreviousPeriodChartEntries.Count >= 1)
                {
                    PreviousPeriodChartEntries.AddRange(newPreviousPeriodChartEntries);
                }
            }
            catch (Exception e)
            {
                // On any failure both lists are reset: ChartEntries gets an empty item per service
                // so the later Id lookups still find each service, and the previous-period list is
                // emptied.
                e.Print();
                ChartEntries.Clear();
                ChartEntries.AddRange(ServiceItems?.Select(service => new ChartItem { Id = (int)service.ServiceType, IsVisible = service.IsSelected, Items = new List<ChartValueItem>() }) ?? Enumerable.Empty<ChartItem>());
                PreviousPeriodChartEntries.Clear();
            }
        }
        /// <summary>
        /// Loads spot prices for the current subscription's area code, period and date and replaces
        /// the static spot list with values from GetChartValue; LoadGraphAsync calls it only while
        /// the spot-price comparison is on. Exceptions are not caught here.
        /// </summary>
        private async Task LoadSpotPriceAsync()
        {
            var elAreaCode = SubscriptionService.CurrentSubscription.ElAreaCode;
            var res = await _spotPricesService.GetNordPoolSpotPricesAsync(elAreaCode, SelectedPeriod.PeriodType, SelectedDate);
            CompareWithSpotPriceChartEntries = new List<double>(res.Select(x => GetChartValue(x)));
        }
        #endregion

        #region Command execution
        /// <summary>
        /// Each comparison flag setter also raises ColumnCount, AllowDecimal and the command
        /// notice; this one, the spot-price flag and the El-consumption flag also raise
        /// ShowComparisonInTable, which reads just those three.
        /// </summary>
        public bool CompareWithPreviousPeriodActive
        {
            get
            {
                return compareWithPreviousPeriodActive;
            }
            set
            {
                if (compareWithPreviousPeriodActive == value)
                    return;

                compareWithPreviousPeriodActive = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged(nameof(ColumnCount));
                OnPropertyChanged(nameof(ShowComparisonInTable));
                OnPropertyChanged();
                OnPropertyChanged(nameof(AllowDecimal));
            }
        }
        public bool CompareWithSpotPricesActive
        {
            get
            {
                return compareWithSpotPricesActive;
            }
            set
            {
                if (compareWithSpotPricesActive == value)
                    return;

                compareWithSpotPricesActive = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged(nameof(ColumnCount));
                OnPropertyChanged(nameof(ShowComparisonInTable));
                OnPropertyChanged();
                OnPropertyChanged(nameof(AllowDecimal));
            }
        }
        /// <summary>
        /// Reads the previous-period, El-consumption and spot-price flags; ColumnCount adds the two
        /// El-with-service flags on top.
        /// </summary>
        public bool ShowComparisonInTable => CompareWithPreviousPeriodActive || CompareWithElConsumptionActive || CompareWithSpotPricesActive;
        public bool CompareElWithProductionActive
        {
            get
            {
                return compareElWithProductionActive;
            }
            set
            {
                if (compareElWithProductionActive == value)
                    return;

                compareElWithProductionActive = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged(nameof(ColumnCount));
                OnPropertyChanged();
                OnPropertyChanged(nameof(AllowDecimal));
            }
        }
        public bool CompareElWithFjarrvarmeActive
        {
            get
            {
                return compareElWithFjarrvarmeActive;
            }
            set
            {
                if (compareElWithFjarrvarmeActive == value)
                    return;

                compareElWithFjarrvarmeActive = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged(nameof(ColumnCount));
                OnPropertyChanged();
                OnPropertyChanged(nameof(AllowDecimal));
            }
        }
        public bool CompareWithElConsumptionActive
        {
            get
            {
                return compareWithElConsumptionActive;
            }
            set
            {
                if (compareWithElConsumptionActive == value)
                    return;

                compareWithElConsumptionActive = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged(nameof(ColumnCount));
                OnPropertyChanged(nameof(ShowComparisonInTable));
                OnPropertyChanged();
                OnPropertyChanged(nameof(AllowDecimal));
            }
        }
        public DateTime CompareDate
        {
            get { return compareDate; }
            set
            {
                if (DateTime.Equals(compareDate, value))
                {
                    return;
                }
                compareDate = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Opens MeasuredValuePage with the selected date, tab and period type; IsCommandExecuting
        /// makes taps during the navigation return at once, and finally clears it even if
        /// navigation throws.
        /// </summary>
        public ICommand ReadMeasuredValuesCommand
        {
            get
            {
                return readMeasuredValuesCommand ?? (readMeasuredValuesCommand = new Command(async () =>
                {
                    if (IsCommandExecuting)
                        return;

                    IsCommandExecuting = true;

                    var navParam = new Dictionary<string, object>() { { "selectedDate", SelectedDate }, { "selectedTab", SelectedTab }, { "selectedPeriodType", SelectedPeriod?.PeriodType } };

                    try
                    {
                        await Shell.Current.GoToAsync(nameof(MeasuredValuePage), navParam);
                    }
                    finally
                    {
                        IsCommandExecuting = false;
                    }
                }));
            }
        }
        /// <summary>
        /// Same pattern for GraphSettingsPage; when the graph settings change, the consumption
        /// service's GraphSettingsChanged event makes this view model reload.
        /// </summary>
        public ICommand OpenGraphSettingsCommand
        {
            get
            {
                return openGraphSettingsCommand ?? (openGraphSettingsCommand = new Command(async () =>
                {
                    if (IsCommandExecuting)
                        return;

                    IsCommandExecuting = true;

                    var navParam = new Dictionary<string, object>() { { "selectedDate", SelectedDate }, { "selectedTab", SelectedTab }, { "selectedPeriodType", SelectedPeriod?.PeriodType } };

                    try
                    {
                        await Shell.Current.GoToAsync(nameof(GraphSettingsPage), navParam);
                    }
                    finally
                    {
                        IsCommandExecuting = false;
                    }
                }));
            }
        }
        /// <summary>
        /// Steps back one unit of the period: a day for Hour, a month for Day, a year for Month;
        /// Year does nothing. SelectedDate and CompareDate move together, keeping their gap.
        /// Example: Day period on 31 March 2024 with compare 31 March 2023 goes to 29 February 2024
        /// and 28 February 2023, because AddMonths clamps to the month's last day.
        /// </summary>
        public ICommand PreviousPeriodValueCommand
        {
            get
            {
                return previousPeriodValueCommand ?? (previousPeriodValueCommand = new Command(async () =>
                {
                    DateTime newDate = DateTime.Today;
                    DateTime compareDate = DateTime.Today;

                    switch (SelectedPeriod.PeriodType)
                    {
                        case PeriodType.Hour:
                            newDate = SelectedDate.AddDays(-1);
                            compareDate = CompareDate.AddDays(-1);
                            break;
                        case PeriodType.Day:
                            newDate = SelectedDate.AddMonths(-1);
                            compareDate = CompareDate.AddMonths(-1);
                            break;
                        case PeriodType.Month:
                            newDate = SelectedDate.AddYears(-1);
                            compareDate = CompareDate.AddYears(-1);
                            break;
                        case PeriodType.Year:
                            return;
                        default:
                            return;
                    }

                    // switchingDates covers the two assignments so SelectedDateChangedCommand, if
                    // run by them, neither resets CompareDate nor queues its own reload.
                    switchingDates = true;

                    SelectedDate = newDate;
                    CompareDate = compareDate;
                    DisplayPeriodValue();

                    // Quick repeated steps each call Debounce; the load and the period-changed
                    // event both run inside the debounced action.
                    _debouncer.Debounce(
                        async () => {
                            await LoadGraphAsync();
                            CurrentPeriodChangedEventHandler?.Invoke(this, EventArgs.Empty);
                        });
                    switchingDates = false;
                }));
            }
        }
        /// <summary>
        /// Steps forward like PreviousPeriodValueCommand. For Month, a date that lands after now is
        /// moved to 1 January of its year, each date checked on its own. Example: now 1 March 2025
        /// and SelectedDate 10 June 2024 give 10 June 2025, which is later, so 1 January 2025;
        /// compare date 10 June 2023 gives 10 June 2024 and is kept.
        /// </summary>
        public ICommand NextPeriodValueCommand
        {
            get
            {
                return nextPeriodValueCommand ?? (nextPeriodValueCommand = new Command(async () =>
                {
                    DateTime newDate = DateTime.Today;
                    DateTime compareDate = DateTime.Today;

                    switch (SelectedPeriod.PeriodType)
                    {
                        case PeriodType.Hour:
                            newDate = SelectedDate.AddDays(1);
                            compareDate = CompareDate.AddDays(1);
                            break;
                        case PeriodType.Day:
                            newDate = SelectedDate.AddMonths(1);
                            compareDate = CompareDate.AddMonths(1);
                            break;
                        case PeriodType.Month:
                            newDate = SelectedDate.AddYears(1);
                            compareDate = CompareDate.AddYears(1);
                            if (newDate > DateTime.Now)
                            {
                                newDate = new DateTime(newDate.Year, 1, 1);
                            }
                            if (compareDate > DateTime.Now)
                            {
                                compareDate = new DateTime(compareDate.Year, 1, 1);
                            }
                            break;
                        case PeriodType.Year:
                            return;
                        default:
                            return;
                    }

                    switchingDates = true;

                    SelectedDate = newDate;
                    CompareDate = compareDate;
                    DisplayPeriodValue();

                    _debouncer.Debounce(
                        async () => {
                                await LoadGraphAsync();
                                CurrentPeriodChangedEventHandler?.Invoke(this, EventArgs.Empty);
                            });
                    switchingDates = false;
                }));
            }
        }
        /// <summary>
        /// Applies an El picker choice only when the El tab (ServiceSelected 0) is showing and no
        /// earlier El call is still running. The picked Id sets the flags: 1 previous period, 2
        /// Produktion, 3 Fjarrvarme, 4 El consumption, 5 spot price, 0 or any other Id none. It
        /// then reloads and raises the period-changed event; the finally resets the running flag
        /// even when the reload throws.
        /// </summary>
        public ICommand SetElComparisonSettingsCommand
        {
            get
            {
                return setElComparisonSettingsCommand ?? (setElComparisonSettingsCommand = new Command<object>(async param =>
                {
                    if (ServiceSelected.Equals(0d) &&
                        !isRunningElComparison)
                    {
                        isRunningElComparison = true;

                        try
                        {
                            // A parameter that is not a CompareItemViewModel, null included,
                            // changes nothing.
                            if (!(param is CompareItemViewModel compareItem))
                            {
                                isRunningElComparison = false;
                                return;
                            }

                            CompareWithPreviousPeriodActive = compareItem.Id == 1;
                            CompareElWithProductionActive = compareItem.Id == 2;
                            CompareElWithFjarrvarmeActive = compareItem.Id == 3;
                            CompareWithElConsumptionActive = compareItem.Id == 4;
                            CompareWithSpotPricesActive = compareItem.Id == 5;

                            await LoadGraphAsync();
                            CurrentPeriodChangedEventHandler?.Invoke(this, EventArgs.Empty);
                        }
                        finally
                        {
                            isRunningElComparison = false;
                        }
                    }
                }));
            }
        }
        /// <summary>
        /// Same mapping for the Fjarrvarme picker, acting only when tab 1 is showing.
        /// </summary>
        public ICommand SetFjarrComparisonSettingsCommand
        {
            get
            {
                return setFjarrComparisonSettingsCommand ?? (setFjarrComparisonSettingsCommand = new Command<object>(async param =>
                {
                    if (ServiceSelected.Equals(1d) &&
                        !isRunningFjarrvarmeComparison)
                    {
                        isRunningFjarrvarmeComparison = true;

                        try
                        {
                            if (!(param is CompareItemViewModel compareItem))
                            {
                                isRunningFjarrvarmeComparison = false;
                                return;
                            }

                            CompareWithPreviousPeriodActive = compareItem.Id == 1;
                            CompareElWithProductionActive = compareItem.Id == 2;
                            CompareElWithFjarrvarmeActive = compareItem.Id == 3;
                            CompareWithElConsumptionActive = compareItem.Id == 4;
                            CompareWithSpotPricesActive = compareItem.Id == 5;

                            await LoadGraphAsync();
                            CurrentPeriodChangedEventHandler?.Invoke(this, EventArgs.Empty);
                        }
                        finally
                        {
                            isRunningFjarrvarmeComparison = false;
                        }
                    }
                }));
            }
        }
        /// <summary>
        /// Same mapping for the Produktion picker, acting only when tab 2 is showing.
        /// </summary>
        public ICommand SetProdComparisonSettingsCommand
        {
            get
            {
                return setProdComparisonSettingsCommand ?? (setProdComparisonSettingsCommand = new Command<object>(async param =>
                {
                    if (ServiceSelected.Equals(2d) &&
                        !isRunningProductionComparison)
                    {
                        isRunningProductionComparison = true;

                        try
                        {
                            if (!(param is CompareItemViewModel compareItem))
                            {
                                isRunningProductionComparison = false;
                                return;
                            }

                            CompareWithPreviousPeriodActive = compareItem.Id == 1;
                            CompareElWithProductionActive = compareItem.Id == 2;
                            CompareElWithFjarrvarmeActive = compareItem.Id == 3;
                            CompareWithElConsumptionActive = compareItem.Id == 4;
                            CompareWithSpotPricesActive = compareItem.Id == 5;

                            await LoadGraphAsync();
                            CurrentPeriodChangedEventHandler?.Invoke(this, EventArgs.Empty);
                        }
                        finally
                        {
                            isRunningProductionComparison = false;
                        }
                    }
                }));
            }
        }
        /// <summary>
        /// Switches period: listeners are told first and the crosshair hidden, then
        /// SetSelectedPeriod runs the period setter, which recomputes CompareDate and may restore
        /// the previous-period flag, before SetCompareValues rebuilds the pickers for the new type;
        /// the reload runs at once without the debouncer. A parameter that is not a
        /// PeriodItemViewModel is ignored.
        /// </summary>
        public ICommand ChangePeriodCommand
        {
            get
            {
                return changePeriodCommand ?? (changePeriodCommand = new Command<object>(async param =>
                {
                    if (!(param is PeriodItemViewModel period) || param == null)
                        return;

                    CurrentPeriodChangedEventHandler?.Invoke(this, EventArgs.Empty);

                    HideCrosshairAndTooltip();

                    SetSelectedPeriod(period);
                    SetCompareValues(period.PeriodType);

                    await LoadGraphAsync();
                }));
            }
        }
        /// <summary>
        /// Navigates to the "Events" route on the main thread, with the same IsCommandExecuting
        /// guard as the other navigation commands.
        /// </summary>
        public ICommand OpenEventsCommand
        {
            get
            {
                return openEventsCommand ?? (openEventsCommand = new Command(async () =>
                {
                    if (IsCommandExecuting)
                        return;

                    IsCommandExecuting = true;

                    try
                    {
                        await MainThread.InvokeOnMainThreadAsync(async () =>
                        {
                            await Shell.Current.GoToAsync("Events");
                        });
                    }
                    finally
                    {
                        IsCommandExecuting = false;
                    }
                }));
            }
        }
        /// <summary>
        /// Runs after a date change. It always refreshes the date-step buttons, then returns with
        /// no services or no period, or while dates, initialisation or periods are being switched
        /// by code. A default date first gets a period and date from SetSelectablePeriods.
        /// CompareDate becomes the day before for Hour and a year before for Day and Month, e.g. 15
        /// May 2024 under Day gives 15 May 2023; Year returns without reloading. Texts are updated
        /// and a debounced reload queued.
        /// </summary>
        public ICommand SelectedDateChangedCommand
        {
            get
            {
                return selectedDateChangedCommand ??
                    (selectedDateChangedCommand = new Command(() =>
                    {
                        SetDateSwitchEnabled();

                        if (ServiceItems?.Any() != true || SelectedPeriod == null || switchingDates || isInitializing || switchingPeriods)
                        {
                            return;
                        }

                        if (SelectedDate == default(DateTime)) SetSelectablePeriods();

                        switch (SelectedPeriod.PeriodType)
                        {
                            case PeriodType.Hour:
                                CompareDate = SelectedDate.AddDays(-1);
                                break;
                            case PeriodType.Day:
                                CompareDate = SelectedDate.AddYears(-1);
                                break;
                            case PeriodType.Month:
                                CompareDate = SelectedDate.AddYears(-1);
                                break;
                            case PeriodType.Year:
                                return;
                            default:
                                return;
                        }
                        DisplayPeriodValue();
                        _debouncer.Debounce(async () =>
                        {
                            await LoadGraphAsync();
                            CurrentPeriodChangedEventHandler?.Invoke(this, EventArgs.Empty);
                        });
                    }));
            }
        }
        /// <summary>
        /// Flips ShowTableEnabled with the activity indicator showing; the indicator is reset in
        /// finally.
        /// </summary>
        public ICommand ShowTableCommand
        {
            get
            {
                return showTableCommand ??
                    (showTableCommand = new Command(async () =>
                    {
                        try
                        {
                            ShowActivityIndicator = true;

                            //If activity indicator disappears too quickly it won't be rendered
                            await Task.Delay(100);

                            if (!ShowTableEnabled)
                            {
                                ShowTableEnabled = true;
                            }
                            else
                            {
                                ShowTableEnabled = false;
                            }
                        }
                        finally
                        {
                            ShowActivityIndicator = false;
                        }
                    }));
            }
        }
        #endregion
        #region Consumption table

        /// <summary>
        /// Rows for the table, replaced as a whole by LoadTableItems.
        /// </summary>
        public ObservableRangeCollection<ConsumptionTableItem> TableItems
        {
            get { return tableItems; }
            set
            {
                if (Equals(tableItems, value))
                    return;

                tableItems = value;
                OnPropertyChanged();
            }
        }
        #endregion
        #region Period selection

        /// <summary>
        /// Replaced with a new collection by SetSelectablePeriods each time, not edited in place.
        /// </summary>
        public ObservableRangeCollection<PeriodItemViewModel> Periods
        {
            get
            {
                return periods;
            }
            set
            {
                if (Equals(periods, value))
                {
                    return;
                }
                periods = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged();
            }
        }
        #endregion
        #region Service selection
        /// <summary>
        /// Selected tab index. The setter has no equality check and rebuilds the table every time
        /// from data already loaded, so switching tabs shows that tab's service without fetching
        /// anything.
        /// </summary>
        public double ServiceSelected { get => _serviceSelected; set { _serviceSelected = value; LoadTableItems(); } }

        #endregion
        #region Chart entries
        /// <summary>
        /// LoadGraphAsync, SetNoDataMessages, GetXLabelName and LoadTableItems all look services up
        /// in this list by Id.
        /// </summary>
        public List<ChartItem> ChartEntries
        {
            get
            {
                return chartEntries;
            }
            set
            {
                if (Equals(chartEntries, value))
                    return;

                chartEntries = value;
                OnPropertyChanged();
            }
        }
        #endregion
        #region Previous period chart entries
        public List<ChartItem> PreviousPeriodChartEntries
        {
            get
            {
                return previousPeriodChartEntries;
            }
            set
            {
                if (Equals(previousPeriodChartEntries, value))
                    return;

                previousPeriodChartEntries = value;
                OnPropertyChanged();
            }
        }
        #endregion
        #region Service items
        /// <summary>
        /// Rebuilt in place by Init from the subscription's services, ordered by service type;
        /// LoadConsumptionAsync uses each item's IsSelected to choose between fetching and syncing.
        /// </summary>
        public List<ServiceItemViewModel> ServiceItems
        {
            get
            {
                return serviceItems;
            }
            set
            {
                if (Equals(serviceItems, value))
                    return;

                serviceItems = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
                OnPropertyChanged();
            }
        }
        #endregion
        #region Chart
        public GridLength ChartSize
        {
            get { return chartSize; }
            set
            {
                if (chartSize == value)
                    return;
                chartSize = value;
                OnPropertyChanged();
            }
        }
        #endregion
        #region Summary graph
        public bool ShowGraphone
        {
            get { return showGraphone; }
            set
            {
                if (showGraphone == value)
                    return;

                showGraphone = value;
                OnPropertyChanged();
            }
        }
        #endregion
        #region Consumption graph
        public bool ShowGraphThree
        {
            get { return showGraphThree; }
            set
            {
                if (showGraphThree == value)
                {
                    return;
                }
                showGraphThree = value;
                OnPropertyChanged();
            }
        }
        #endregion
        #region Consumption table

        public string TableDateHeader
        {
            get { return tableDateHeader; }
            set
            {
                if (string.Equals(tableDateHeader, value))
                    return;
                tableDateHeader = value;
                OnPropertyChanged();
            }
        }
        public string TableServiceHeader
        {
            get { return tableServiceHeader; }
            set
            {
                if (string.Equals(tableServiceHeader, value))
                    return;
                tableServiceHeader = value;
                OnPropertyChanged();
            }
        }
        public string TableCompareHeader
        {
            get { return tableCompareHeader; }
            set
            {
                if (string.Equals(tableCompareHeader, value))
                    return;
                tableCompareHeader = value;
                OnPropertyChanged();
            }
        }
        public string TableServiceFooter
        {
            get { return tableServiceFooter; }
            set
            {
                if (string.Equals(tableServiceFooter, value))
                    return;
                tableServiceFooter = value;
                OnPropertyChanged();
            }
        }
        public string TableCompareFooter
        {
            get { return tableCompareFooter; }
            set
            {
                if (string.Equals(tableCompareFooter, value))
                    return;
                tableCompareFooter = value;
                OnPropertyChanged();
            }
        }
        #endregion
        #region Period values
        /// <summary>
        /// Besides its own notice it raises IsDatePickerVisible, which depends on this text being
        /// non-empty.
        /// </summary>
        public string SelectedPeriodValueText
        {
            get { return selectedPeriodValueText; }
            set
            {
                if (string.Equals(selectedPeriodValueText, value))
                    return;

                selectedPeriodValueText = value;
                OnPropertyChanged(nameof(IsDatePickerVisible));
                OnPropertyChanged();
            }
        }
        public string SelectedDateValueText
        {
            get { return selectedDateValueText; }
            set
            {
                if (string.Equals(selectedDateValueText, value))
                    return;

                selectedDateValueText = value;
                OnPropertyChanged();
            }
        }
        public string CompareDateValueText
        {
            get { return compareDateValueText; }
            set
            {
                if (string.Equals(compareDateValueText, value))
                    return;

                compareDateValueText = value;
                OnPropertyChanged();
            }
        }
        #endregion
        #region Global variables
        /// <summary>
        /// Ignored when the same instance is set again or while Periods is being rebuilt. It raises
        /// visibility notices, then with switchingPeriods on recomputes CompareDate and the texts:
        /// a day back for Hour, a year back for Day, Month and Year without the previous period;
        /// Year with the previous period keeps CompareDate and remembers the flag. Errors are
        /// printed and swallowed, and the notice for SelectedPeriod itself comes last, with
        /// AllowDecimal and PeriodHelpText.
        /// </summary>
        public PeriodItemViewModel SelectedPeriod
        {
            get
            {
                return selectedPeriod;
            }
            set
            {
                if (Equals(selectedPeriod, value) || loadingPeriods)
                    return;

                selectedPeriod = value;
                OnPropertyChanged(nameof(SelectedDateChangedCommand));

                OnPropertyChanged(nameof(DayIsVisible));
                OnPropertyChanged(nameof(MonthIsVisible));
                OnPropertyChanged(nameof(YearIsVisible));

                switchingPeriods = true;

                try
                {
                    if (selectedPeriod != null)
                    {
                        // Leaving Year after it was entered with the previous-period comparison on
                        // turns that comparison back on, unless El is now compared with Produktion
                        // or Fjarrvarme, and clears the memory.
                        if (_yearSelectedAndPreviousPeriodActive == true
                            && !CompareElWithFjarrvarmeActive
                            && !CompareElWithProductionActive)
                        {
                            CompareWithPreviousPeriodActive = true;
                            _yearSelectedAndPreviousPeriodActive = false;
                        }
                        if (SelectedPeriod.PeriodType == PeriodType.Hour)
                        {
                            CompareDate = SelectedDate.AddDays(-1);
                            DisplayPeriodValue();
                        }
                        else if (SelectedPeriod.PeriodType == PeriodType.Day)
                        {
                            CompareDate = SelectedDate.AddYears(-1);
                            DisplayPeriodValue();
                        }
                        else if (SelectedPeriod.PeriodType == PeriodType.Year && CompareWithPreviousPeriodActive)
                        {
                            // Remembered because SetCompareValues, which callers run after setting
                            // the period, turns the previous-period flag off for Year.
                            _yearSelectedAndPreviousPeriodActive = true;
                        }
                        else
                        {
                            CompareDate = SelectedDate.AddYears(-1);
                            DisplayPeriodValue();
                        }
                        SetDateSwitchEnabled();
                    }
                }
                catch (Exception e)
                {
                    e.Print();
                }
                finally
                {
                    switchingPeriods = false;
                }

                OnPropertyChanged();
                OnPropertyChanged(nameof(AllowDecimal));
                OnPropertyChanged(nameof(PeriodHelpText));
            }
        }
        #endregion
        #region Services manager

        /// <summary>
        /// True when there is no selected subscription or it is not flagged as a local net area;
        /// decides the default period and date in SetSelectablePeriods and IsDayMeasured in Init.
        /// </summary>
        private bool IsExternalSubscription => SelectedSubscription?.IsLocalNetArea != true;
        #endregion
        #region Explore
        /// <summary>
        /// Tab index from the "selectedTab" query parameter and from service settings; forwarded
        /// when navigating to measured values or graph settings.
        /// </summary>
        public int SelectedTab
        {
            get { return selectedTab; }
            set
            {
                if (selectedTab == value)
                    return;

                selectedTab = value;
                OnPropertyChanged();
            }
        }
        #endregion
        #region Global variables
        /// <summary>
        /// False while LoadGraphAsync runs and set true again in its finally.
        /// </summary>
        public bool isGraphEnabled
        {
            get { return graphIsEnabled; }
            set
            {
                if (graphIsEnabled == value)
                {
                    return;
                }
                graphIsEnabled = value;
                OnPropertyChanged();
            }
        }
        #endregion

        public TooltipPosition TooltipPosition
        {
            get
            {
                return tooltipPosition;
            }
            set
            {
                if (tooltipPosition == value)
                    return;
                tooltipPosition = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Read from the consumption service at the start of every load; decides line or bar axes
        /// and series and the crosshair thickness.
        /// </summary>
        public DiagramType GraphType
        {
            get { return graphType; }
            set
            {
                if (graphType == value)
                {
                    return;
                }
                graphType = value;
                OnPropertyChanged();
            }
        }
        #region Life cycle

        /// <summary>
        /// Creates the shared paints, empty collections, default dates and the comparison options,
        /// and subscribes to the subscription and consumption-service events.
        /// </summary>
        public ServicesViewModel(IConsumptionService consumptionService, ISpotPricesService spotPricesService, ILoggerService loggerService)
        {
            crosshairPaintAxes = new SolidColorPaint()
            {
                Color = CrosshairColor,
                ZIndex = 0.15
            };

            // Crosshair label paint for the X axes; HideCrosshairAndTooltip makes it transparent
            // and ShowCrosshairAndTooltip recolours it.
            crosshairLabelPaintAxes = new SolidColorPaint()
            {
                Color = LabelColor,
                SKFontStyle = new SKFontStyle(SKFontStyleWeight.Bold,SKFontStyleWidth.UltraExpanded,SKFontStyleSlant.Upright),
                FontFamily = "Arial"
            };
            _crosshairLabelBackgroundColor = SKColors.Transparent.AsLvcColor();
            CrosshairPadding = new Padding(12, 2, 12, 2);

            hour = 0;
            day = 1;
            month = 2;
            year = 3;

            ShowComparer = true;

            LegendTextPaint = new SolidColorPaint
            {
                Color = new SKColor(255, 255, 255),
                SKTypeface = SKTypeface.FromFamilyName("Courier New")
            };
            LedgendBackgroundPaint = new SolidColorPaint(new SKColor(255, 255, 255));

            TooltipTextPaint = new SolidColorPaint
            {
                Color = new SKColor(242, 244, 195),
                SKTypeface = SKTypeface.FromFamilyName("Verdana"),
                IsPaused = true
            };
            TooltipBackgroundPaint = new SolidColorPaint(new SKColor(255, 255, 255));

            Frame = new DrawMarginFrame
            {
                Fill = new SolidColorPaint(FrameColor),
                Stroke = new SolidColorPaint
                {
                    Color = FrameColor
                }
            };

            // Created here because Init, LoadConsumptionAsync and LoadTableItems only Clear,
            // AddRange or ReplaceRange these collections.
            TableItems = new ObservableRangeCollection<ConsumptionTableItem>();
            Periods = new ObservableRangeCollection<PeriodItemViewModel>();
            ChartEntries = new List<ChartItem>();
            PreviousPeriodChartEntries = new List<ChartItem>();
            ServiceItems = new List<ServiceItemViewModel>();

            isGraphEnabled = false;

            _debouncer = new Debouncer(1000);

            TooltipPosition = TooltipPosition.Top;
            // Provisional limits until the first load replaces MinimumDate.
            MinimumDate = DateTime.Today.AddYears(-10);
            MaximumDate = DateTime.Today;

            _consumptionService = consumptionService;
            _loggerService = loggerService;
            _spotPricesService = spotPricesService;

            // The subscription handler returns a Task, so CurrentSubscriptionChanged is an event
            // whose delegate type returns Task rather than a plain EventHandler.
            SubscriptionService.CurrentSubscriptionChanged += SubscriptionService_CurrentSubscriptionChanged;
            _consumptionService.GraphSettingsChanged += ConsumptionService_GraphSettingsChanged;
            _consumptionService.ServiceSettingsChanged += ConsumptionService_ServicesViewModelChanged;

            // These Ids drive the Id-to-flag mapping in the comparison commands and the Id
            // matching in CheckIfComparisonExists.
            NoCompare = new CompareItemViewModel()
            {
                Id = 0,
                Name = "Ingen jämförelse"
            };
            PreviousCompareDay = new CompareItemViewModel()
            {
                Id = 1,
                Name = "Jämför med föregående dag"
            };
            PreviousCompareYear = new CompareItemViewModel()
            {
                Id = 1,
                Name = "Jämför med föregående år"
            };
            ProductionCompare = new CompareItemViewModel()
            {
                Id = 2,
                Name = "Jämför med produktion"
            };
            FjarrvarmeCompare = new CompareItemViewModel()
            {
                Id = 3,
                Name = "Jämför med fjärrvärme"
            };
            ElCompare = new CompareItemViewModel()
            {
                Id = 4,
                Name = "Jämför med elförbrukning"
            };
            SpotPriceCompare = new CompareItemViewModel()
            {
                Id = 5,
                Name = "Jämför med timpris"
            };
            // Each picker list starts with just NoCompare until SetCompareValues fills it.
            ElCompareValues = new ObservableRangeCollection<CompareItemViewModel>()
            {
                NoCompare
            };
            FjarrCompareValues = new ObservableRangeCollection<CompareItemViewModel>()
            {
                NoCompare
            };
            ProdCompareValues = new ObservableRangeCollection<CompareItemViewModel>()
            {
                NoCompare
            };
        }
        /// <summary>
        /// Runs on every appearance: the saved comparison is applied first so Init and
        /// SetCompareValues work from it, Init rebuilds services and periods, the three selections
        /// are reset to none, and SetCompareValues picks them again from the flags. Being async
        /// void, it catches every exception itself and shows it in a dialog.
        /// </summary>
        public async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                var compareSetting = await ExecuteRequestWithTryCatch(() => _consumptionService.GetComparisonSettings(), false, false);
                SetComparison(compareSetting);
                Init();
                SelectedElCompareValue = NoCompare;
                SelectedProdCompareValue = NoCompare;
                SelectedFjarrCompareValue = NoCompare;
                // Relies on Init having chosen a period; if Init failed before that, this throws
                // and ends in the dialog below.
                SetCompareValues(this.SelectedPeriod.PeriodType);
            }
            catch (Exception ex)
            {
                ShowExceptionDialog(ex, true);
            }
        }
        /// <summary>
        /// Rebuilds everything that depends on the subscription except chart data: service items,
        /// the three Has flags, periods with the selected period and date, texts, chart and button
        /// sizes, comparer visibility, table headers and no-data messages. isInitializing keeps
        /// SelectedDateChangedCommand from reloading meanwhile; errors are printed, and both busy
        /// flags are reset in finally.
        /// </summary>
        public void Init()
        {
            try
            {
                isInitializing = true;
                IsBusy = true;
                ServiceItems.Clear();
                // Every service gets a ServiceItemViewModel built with true; IsDayMeasured is true
                // for local-net subscriptions and follows the service's IsHourMeasured for the
                // others.
                ServiceItems.AddRange(SelectedSubscription.Services?.OrderBy(service => service.ServiceType).Select(service => new ServiceItemViewModel(service, true) { IsDayMeasured = IsExternalSubscription == false ? true : service.IsHourMeasured })); //Track the IsHourMeasured flag
                HasElConsumption = ServiceItems?.Any(x => x.ServiceType == ServiceType.El) == true;
                HasFjarrvarme = ServiceItems?.Any(x => x.ServiceType == ServiceType.Fjarrvarme) == true;
                HasElProduction = ServiceItems?.Any(x => x.ServiceType == ServiceType.Produktion) == true;

                SetSelectablePeriods();
                DisplayPeriodValue();
                GraphSize();
                CalculatePeriodButtonSize();
                HideComparerYear();
                ChangeTableHeader();
                SetNoDataMessages();
            }
            catch (Exception e)
            {
                e.Print();
            }
            finally
            {
                IsBusy = false;
                isInitializing = false;
            }
        }
        /// <summary>
        /// Clears all five flags, then sets the one matching the stored type; NoComparison or any
        /// other value leaves all five off.
        /// </summary>
        private void SetComparison(GraphComparisonType type)
        {
            CompareWithPreviousPeriodActive = false;
            CompareElWithProductionActive = false;
            CompareElWithFjarrvarmeActive = false;
            CompareWithElConsumptionActive = false;
            CompareWithSpotPricesActive = false;

            switch (type)
            {
                case GraphComparisonType.CompareWithPreviousPeriod:
                    CompareWithPreviousPeriodActive = true;
                    break;
                case GraphComparisonType.CompareElWithProduction:
                    CompareElWithProductionActive = true;
                    break;
                case GraphComparisonType.CompareElWithFjarrvarme:
                    CompareElWithFjarrvarmeActive = true;
                    break;
                case GraphComparisonType.CompareWithElConsumption:
                    CompareWithElConsumptionActive = true;
                    break;
                case GraphComparisonType.CompareWithSpotPrices:
                    CompareWithSpotPricesActive = true;
                    break;
            }
        }
        /// <summary>
        /// Stores the selected date on SubscriptionService and saves the comparison; as async void
        /// it logs any exception instead of throwing.
        /// </summary>
        public async override void Disappearing()
        {
            try
            {
                base.Disappearing();
                SubscriptionService.UpdateSelectedDate(SelectedDate);
                await this.SaveComparison();
            }
            catch (Exception ex)
            {
                this.Logger.LogException(ex, this.GetType().ToString());
            }
        }
        /// <summary>
        /// Coming from a path containing ConsumptionPage it pops the navigation stack. On iOS a
        /// path split into several pages is replayed in turn, the first as an absolute route with
        /// "//" and the rest relative, e.g. parts A and B give "//A" then "B"; every other case
        /// navigates to SourcePagePath directly.
        /// </summary>
        public async void BackButtonPressed()
        {
            if (SourcePagePath.Contains(nameof(ConsumptionPage)))
            {
                await Shell.Current.Navigation.PopAsync();
            }
            else if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                var pages = PathHelper.SplitPageString(SourcePagePath);
                if (pages.Length > 1)
                {
                    for (int i = 0; i < pages.Length; i++)
                    {
                        if (i != 0)
                        {
                            await Shell.Current.GoToAsync(pages[i] ?? string.Empty);
                        }
                        else
                        {
                            await Shell.Current.GoToAsync("//" + pages[i]);
                        }
                    }
                }
                else
                {
                    await Shell.Current.GoToAsync(SourcePagePath);
                }
            }
            else
            {
                await Shell.Current.GoToAsync(SourcePagePath);
            }
        }

        #endregion

        #region Subscription services
        /// <summary>
        /// Reloads after the graph settings change so the new diagram type is used; errors are
        /// printed and logged.
        /// </summary>
        private async void ConsumptionService_GraphSettingsChanged(object sender, ConsumptionItem e)
        {
            try
            {
                await LoadGraphAsync();
            }
            catch (Exception ex)
            {
                ex.Print();
                this.Logger.LogException(ex, this.GetType().ToString());
            }
        }
        /// <summary>
        /// Applies the date, tab and period sent with new service settings in the same order as
        /// ChangePeriodCommand but does not call LoadGraphAsync. If Periods has no period of the
        /// sent type, periodViewModel is null, SetSelectedPeriod throws and the handler logs it.
        /// </summary>
        private void ConsumptionService_ServicesViewModelChanged(object sender, ServiceSettings e)
        {
            try
            {
                SelectedDate = e.SelectedDate;
                SelectedTab = e.SelectedTab;

                var periodViewModel = Periods?.FirstOrDefault(x => x.PeriodType == e.SelectedPeriodType);

                this.CurrentPeriodChangedEventHandler?.Invoke(this, EventArgs.Empty);
                this.HideCrosshairAndTooltip();
                SetSelectedPeriod(periodViewModel);
                SetCompareValues(periodViewModel.PeriodType);
            }
            catch (Exception ex)
            {
                ex.Print();
                this.Logger.LogException(ex, this.GetType().ToString());
            }
        }
        /// <summary>
        /// Replaces all six axis arrays through GraphHelper, line or bar by GraphType, passing the
        /// shared label lists, crosshair paints and current no-data texts. Because new axes replace
        /// the old ones each load, SetNoDataMessages and the crosshair methods reapply their
        /// settings to element 0 afterwards.
        /// </summary>
        private void InstantiateAxes()
        {
            if (GraphType.Equals(DiagramType.Line))
            {
                (ElXAxes, FjarrXAxes, ProdXAxes, ElYAxes, FjarrYAxes, ProdYAxes) = GraphHelper.InstantiateAxesLineChart(
                CompareWithSpotPricesActive,
                NoDataMessageEl,
                NoDataMessageFjarr,
                NoDataMessageProd,
                ElChartLabels,
                FjarrVarmeChartLabels,
                ProdChartLabels,
                LabelColor,
                AxisColor,
                crosshairPaintAxes,
                crosshairLabelPaintAxes,
                _crosshairLabelBackgroundColor,
                CrosshairPadding
                );
            }
            else
            {
                (ElXAxes, FjarrXAxes, ProdXAxes, ElYAxes, FjarrYAxes, ProdYAxes) = GraphHelper.InstantiateAxesBarChart(
                CompareWithSpotPricesActive,
                NoDataMessageEl,
                NoDataMessageFjarr,
                NoDataMessageProd,
                ElChartLabels,
                FjarrVarmeChartLabels,
                ProdChartLabels,
                LabelColor,
                AxisColor,
                crosshairPaintAxes,
                crosshairLabelPaintAxes,
                _crosshairLabelBackgroundColor,
                CrosshairPadding
                );
            }
        }
        /// <summary>
        /// Full reload: disable the graph and show the indicator, read the diagram type, rebuild
        /// axes, load consumption with a connection alert, load spot prices if compared, then fill
        /// the static lists and labels, refresh comparer visibility, headers, no-data texts and
        /// table, and build the series. The finally restores both flags; exceptions from the steps
        /// are not caught here and reach the caller.
        /// </summary>
        public async Task LoadGraphAsync()
        {
            try
            {
                isGraphEnabled = false;
                ShowActivityIndicator = true;
                GraphType = await _consumptionService.GetGraphSettings();
                InstantiateAxes();
                await LoadConsumptionAsync(SelectedSubscription, true);

                if (CompareWithSpotPricesActive)
                {
                    await LoadSpotPriceAsync();
                }
                // LoadConsumptionAsync leaves an item per service, even after a failure, so this
                // is false only without service items; series, labels and table then keep their
                // previous content.
                if (ChartEntries.Count != 0)
                {
                    // Flattens the El points into doubles with GetChartValue; missing points
                    // become the marker value.
                    var elList = ChartEntries.Where(item => item.Id == 0).
                        SelectMany(item => item.Items.Select(chartValueItem => GetChartValue(chartValueItem)).ToList());

                    ElChartEntries.Clear();
                    ElChartEntries.AddRange(elList);

                    // Each previous-period list is refilled only when the entries contain that
                    // service's Id.
                    if (PreviousPeriodChartEntries.Any(x => x.Id == 0))
                    {
                        var elCompareList = PreviousPeriodChartEntries.Where(item => item.Id == 0).
                        SelectMany(item => item.Items.Select(chartValueItem => GetChartValue(chartValueItem)).ToList());

                        CompareElChartEntries.Clear();
                        CompareElChartEntries.AddRange(elCompareList);
                    }

                    if (PreviousPeriodChartEntries.Any(x => x.Id == 1))
                    {
                        var prodCompareList = PreviousPeriodChartEntries.Where(item => item.Id == 1).
                        SelectMany(item => item.Items.Select(chartValueItem => GetChartValue(chartValueItem)).ToList());

                        CompareProductionChartEntries.Clear();
                        CompareProductionChartEntries.AddRange(prodCompareList);
                    }
                    if (PreviousPeriodChartEntries.Any(x => x.Id == 2))
                    {
                        var fjarrvarmeCompareList = PreviousPeriodChartEntries.Where(item => item.Id == 2).
                        SelectMany(item => item.Items.Select(chartValueItem => GetChartValue(chartValueItem)).ToList());

                        CompareFjarrvarmeChartEntries.Clear();
                        CompareFjarrvarmeChartEntries.AddRange(fjarrvarmeCompareList);
                    }
                    // Labels come from the El entries and are upper-cased; a null result from
                    // GetXLabelName keeps the previous labels.
                    var elLabels = GetXLabelName(0);
                    if (elLabels != null)
                    {
                        ElChartLabels.Clear();
                        foreach (var label in elLabels)
                        {
                            ElChartLabels.Add(label.ToUpper());
                        }
                    }

                    var prodList = ChartEntries.Where(item => item.Id == 1).
                        SelectMany(item => item.Items.Select(chartValueItem => GetChartValue(chartValueItem)).ToList());

                    ProductionChartEntries.Clear();
                    ProductionChartEntries.AddRange(prodList);

                    // Each El point takes the production point with the same year and Label, or a
                    // missing point with the El point's date, so the list has one value per El
                    // point and lines up with the El axis. Example: an El point labelled L in 2024
                    // pairs with the production point labelled L in 2024, not with one labelled L
                    // in 2023.
                    if (CompareElWithProductionActive || CompareWithElConsumptionActive)
                    {
                        var prodChartEntries = ChartEntries.FirstOrDefault(item => item.Id == 1)?.Items ?? new List<ChartValueItem>();
                        var elCompareWithProdEntries = ChartEntries.Where(item => item.Id == 0)
                            .SelectMany(item => item
                                .Items.Select(r =>
                                {
                                    var prodPoint = prodChartEntries.FirstOrDefault(prodItem =>
                                        prodItem.Date.HasValue && r.Date.HasValue && prodItem.Date.Value.Year == r.Date.Value.Year && prodItem.Label.Equals(r.Label));

                                    if (prodPoint is null)
                                    {
                                        prodPoint = new ChartValueItem
                                        {
                                            MissingValue = true,
                                            Date = r.Date
                                        };
                                    }

                                    return prodPoint;
                                })
                            ).ToList();

                        var elCompareWithProdList = elCompareWithProdEntries.Select(chartValueItem => GetChartValue(chartValueItem)).ToList();

                        ElCompareWithProductionChartEntries.Clear();
                        ElCompareWithProductionChartEntries.AddRange(elCompareWithProdList);
                    }

                    var prodLabels = GetXLabelName(1);
                    if (prodLabels != null)
                    {
                        ProdChartLabels.Clear();
                        foreach (var label in prodLabels)
                        {
                            ProdChartLabels.Add(label.ToUpper());
                        }
                    }

                    var fjarrvarmeList = ChartEntries.Where(item => item.Id == 2).
                        SelectMany(item => item.Items.Select(chartValueItem => GetChartValue(chartValueItem)).ToList());

                    FjarrvarmeChartEntries.Clear();
                    FjarrvarmeChartEntries.AddRange(fjarrvarmeList);

                    // Same alignment of Fjarrvarme points to the El points.
                    if (CompareElWithFjarrvarmeActive || CompareWithElConsumptionActive)
                    {
                        var fjarrChartEntries = ChartEntries.FirstOrDefault(item => item.Id == 2)?.Items ?? new List<ChartValueItem>();
                        var elCompareWithFjarrEntries = ChartEntries.Where(item => item.Id == 0).
                        SelectMany(item => item.Items.Select(r =>
                        {
                            var fjarrPoint = fjarrChartEntries.FirstOrDefault(fjarrItem =>
                                fjarrItem.Date.HasValue && r.Date.HasValue && fjarrItem.Date.Value.Year == r.Date.Value.Year && fjarrItem.Label.Equals(r.Label));
                            if (fjarrPoint is null)
                            {
                                fjarrPoint = new ChartValueItem
                                {
                                    MissingValue = true,
                                    Date = r.Date
                                };
                            }

                            return fjarrPoint;
                        }
                        )).ToList();

                        var elCompareWithFjarrList = elCompareWithFjarrEntries.Select(chartValueItem => GetChartValue(chartValueItem)).ToList();

                        ElCompareWithFjarrvarmeChartEntries.Clear();
                        ElCompareWithFjarrvarmeChartEntries.AddRange(elCompareWithFjarrList);
                    }

                    var fjarrvarmeLabels = GetXLabelName(2);
                    if (fjarrvarmeLabels != null)
                    {
                        FjarrVarmeChartLabels.Clear();
                        foreach (var label in fjarrvarmeLabels)
                        {
                            FjarrVarmeChartLabels.Add(label.ToUpper());
                        }
                    }
                    // When Fjarrvarme or Produktion is compared with El, a shorter label list on
                    // those charts is replaced by the El labels so there is a label for each El
                    // value; e.g. 24 El labels and 20 Fjarrvarme labels leave the Fjarrvarme chart
                    // with the 24 El labels.
                    if (CompareWithElConsumptionActive)
                    {
                        if (ElChartLabels.Count() > FjarrVarmeChartLabels.Count())
                        {
                            FjarrVarmeChartLabels.Clear();
                            FjarrVarmeChartLabels.AddRange(ElChartLabels);
                        }
                        if (ElChartLabels.Count() > ProdChartLabels.Count())
                        {
                            ProdChartLabels.Clear();
                            ProdChartLabels.AddRange(ElChartLabels);
                        }
                    }
                    // These run after the data is in place because they read the loaded entries,
                    // the flags and the new axes.
                    HideComparerYear();
                    ChangeTableHeader();
                    SetNoDataMessages();
                    LoadTableItems();
                    // Line or bar series for all three charts are built from the shared lists and
                    // the flags, with the two date texts also passed in.
                    if (GraphType.Equals(DiagramType.Line))
                    {
                        (ElSeries, FjarrvarmeSeries, ProductionSeries) = GraphHelper.LoadLineChart(
                        ElChartEntries,
                        FjarrvarmeChartEntries,
                        ProductionChartEntries,
                        CompareElChartEntries,
                        CompareProductionChartEntries,
                        ElCompareWithProductionChartEntries,
                        ElCompareWithFjarrvarmeChartEntries,
                        CompareFjarrvarmeChartEntries,
                        CompareWithSpotPriceChartEntries,
                        CompareWithPreviousPeriodActive,
                        CompareElWithProductionActive,
                        CompareWithElConsumptionActive,
                        CompareElWithFjarrvarmeActive,
                        CompareWithSpotPricesActive,
                        SelectedDateValueText,
                        CompareDateValueText);
                    }
                    else
                    {
                        (ElSeries, FjarrvarmeSeries, ProductionSeries) = GraphHelper.LoadBarChart(
                        ElChartEntries,
                        FjarrvarmeChartEntries,
                        ProductionChartEntries,
                        CompareElChartEntries,
                        CompareProductionChartEntries,
                        ElCompareWithProductionChartEntries,
                        ElCompareWithFjarrvarmeChartEntries,
                        CompareFjarrvarmeChartEntries,
                        CompareWithSpotPriceChartEntries,
                        CompareWithPreviousPeriodActive,
                        CompareElWithProductionActive,
                        CompareWithElConsumptionActive,
                        CompareElWithFjarrvarmeActive,
                        CompareWithSpotPricesActive,
                        SelectedDateValueText,
                        CompareDateValueText);
                    }
                }
            }
            finally
            {
                isGraphEnabled = true;
                ShowActivityIndicator = false;
            }
        }
        /// <summary>
        /// On a subscription change: refresh the subscription-bound properties and the unseen
        /// events count, rebuild with Init, reload and hide any crosshair; exceptions are shown in
        /// a dialog.
        /// </summary>
        private async Task SubscriptionService_CurrentSubscriptionChanged(object sender, SubscriptionItem e)
        {
            try
            {
                TriggerUpdateOfSubscriptionRelatedProperties();
                await this.SetUnseenEventsCounter();
                Init();
                await LoadGraphAsync();
                HideCrosshairAndTooltip();
            }
            catch (Exception ex)
            {
                ShowExceptionDialog(ex, true);
            }
        }
        /// <summary>
        /// Returns one service's X labels, shortened by period: Hour drops the last three
        /// characters ("13:00" becomes "13"), Day removes ASCII letters and spaces ("12 mar"
        /// becomes "12"), other periods keep the label. A label shorter than three characters under
        /// Hour throws; the exception is logged and null returned, which callers treat as keeping
        /// the old labels.
        /// </summary>
        private List<string> GetXLabelName(int id)
        {
            List<string> list;
            try
            {
                if (SelectedPeriod.PeriodType.Equals(PeriodType.Hour))
                {
                    list = ChartEntries.Where(item => item.Id == id).
                        SelectMany(item => item.Items.Select(chartValueItem => chartValueItem.Label.Remove(chartValueItem.Label.Length - 3, 3))).ToList();
                }
                else if (SelectedPeriod.PeriodType.Equals(PeriodType.Day))
                {
                    list = ChartEntries.Where(item => item.Id == id).
                        SelectMany(item => item.Items.Select(chartValueItem => Regex.Replace(chartValueItem.Label, "[A-Za-z ]", ""))).ToList();
                }
                else
                {
                    list = ChartEntries.Where(item => item.Id == id).
                        SelectMany(item => item.Items.Select(chartValueItem => chartValueItem.Label)).ToList();
                }
            }
            catch (Exception e)
            {
                _loggerService.LogException(e, this.GetType().ToString());
                list = null;
            }

            return list;
        }
        /// <summary>
        /// With a period selected, Next is enabled from MaximumDate.IsBeforeThen(SelectedDate) and
        /// Previous from SelectedDate.IsBeforeThen(MinimumDate), both at the period's granularity;
        /// with no period nothing changes.
        /// </summary>
        private void SetDateSwitchEnabled()
        {
            if (SelectedPeriod == null) { return; }

            IsNextDateEnabled = MaximumDate.IsBeforeThen(SelectedDate, SelectedPeriod.PeriodType, false);
            IsPreviousDateEnabled = SelectedDate.IsBeforeThen(MinimumDate, SelectedPeriod.PeriodType, false);
        }
        /// <summary>
        /// Marks only the given item selected, sets SelectedPeriod so its setter logic runs, and
        /// refreshes the texts; a null item throws at IsSelected.
        /// </summary>
        private void SetSelectedPeriod(PeriodItemViewModel selectedItem)
        {
            foreach (var item in Periods)
            {
                item.IsSelected = false;
            }

            selectedItem.IsSelected = true;
            SelectedPeriod = selectedItem;

            DisplayPeriodValue();
        }
        /// <summary>
        /// Remembers that Year was entered with the previous-period comparison on, so the
        /// SelectedPeriod setter can turn it back on when leaving Year.
        /// </summary>
        private bool _yearSelectedAndPreviousPeriodActive = false;
        #endregion
        #region Periods and table
        /// <summary>
        /// Decimals are shown only for the Hour period; the table footers then round to 2 places
        /// and otherwise to 0.
        /// </summary>
        public bool AllowDecimal => SelectedPeriod?.PeriodType == PeriodType.Hour;
        /// <summary>
        /// The period name followed by a fixed hint; with no period it is the hint alone.
        /// </summary>
        public string PeriodHelpText => selectedPeriod?.PeriodName + ", periodväljare, välj för att byta period";
        /// <summary>
        /// Three table columns when any of the five comparison flags is on, otherwise two.
        /// </summary>
        public int ColumnCount => ShowComparisonInTable || CompareElWithProductionActive || CompareElWithFjarrvarmeActive ? 3 : 2;
        /// <summary>
        /// Builds a new set of period items for the subscription: Hour, Day, Month and Year when
        /// ShowHour is set; otherwise Month and Year outside the local net area and Day, Month and
        /// Year inside it. The earlier period type is kept when the new list has it; otherwise a
        /// date and period are chosen below. New instances are created each time, so only the type
        /// carries over.
        /// </summary>
        private void SetSelectablePeriods()
        {
            var keptPeriodType = SelectedPeriod?.PeriodType;

            loadingPeriods = true;
            var hourPeriod = new PeriodItemViewModel { PeriodName = Resources.Strings.Gen_Hour, PeriodType = PeriodType.Hour, IsVisible = true };
            var dayPeriod = new PeriodItemViewModel { PeriodName = Resources.Strings.Gen_Day, PeriodType = PeriodType.Day, IsVisible = true };
            var monthPeriod = new PeriodItemViewModel { PeriodName = Resources.Strings.Gen_Month, PeriodType = PeriodType.Month, IsVisible = true };
            var yearPeriod = new PeriodItemViewModel { PeriodName = Resources.Strings.Gen_Year, PeriodType = PeriodType.Year, IsVisible = true };

            if (SelectedSubscription.ShowHour)
                Periods = new ObservableRangeCollection<PeriodItemViewModel> { hourPeriod, dayPeriod, monthPeriod, yearPeriod };
            else if (!SelectedSubscription.IsLocalNetArea)
                Periods = new ObservableRangeCollection<PeriodItemViewModel> { monthPeriod, yearPeriod };
            else
                Periods = new ObservableRangeCollection<PeriodItemViewModel> { dayPeriod, monthPeriod, yearPeriod };

            loadingPeriods = false;

            // A period restored from another page, or the month sent by the consumption page, is
            // kept; otherwise the older version's starting point: external users see their months,
            // from the previous month before the 10th, internal users yesterday's month by day.
            var period = Periods.FirstOrDefault(x => x.PeriodType == keptPeriodType);
            // The date that came with navigation is kept as it is; where Day is not offered, Month
            // is used.
            if (period == null && SelectedDateSent && SelectedDate != default)
            {
                period = Periods.FirstOrDefault(x => x.PeriodType == PeriodType.Day) ?? monthPeriod;
            }
            else if (period == null && IsExternalSubscription)
            {
                // Example: on the 5th of March the date becomes the 5th of February; on the 12th
                // it stays the 12th of March.
                SelectedDate = DateTime.Now.Day < 10 ? DateTime.Now.AddMonths(-1) : DateTime.Now;
                period = monthPeriod;
            }
            else if (period == null)
            {
                SelectedDate = DateTime.Now.AddDays(-1);
                period = dayPeriod;
            }

            // Clearing the backing field means the setter's equality check cannot skip the chosen
            // period.
            selectedPeriod = null;
            SetSelectedPeriod(period);
        }
        /// <summary>
        /// The comparer is hidden only for Year with at most one service item; e.g. Year with El
        /// and Fjarrvarme keeps it, Year with El alone hides it.
        /// </summary>
        private void HideComparerYear()
        {
            ShowComparer = SelectedPeriod?.PeriodType != PeriodType.Year || ServiceItems.Count > 1;
        }
        /// <summary>
        /// The date column header is the period name; the compare header follows the flags in the
        /// order previous period (day for Hour, year otherwise), spot price, Produktion,
        /// Fjarrvarme, El, and is empty with no comparison.
        /// </summary>
        private void ChangeTableHeader()
        {
            TableDateHeader = SelectedPeriod?.PeriodName;
            TableServiceHeader = "Förbrukning (kWh)";
            TableCompareHeader = CompareWithPreviousPeriodActive ? (SelectedPeriod?.PeriodType == PeriodType.Hour ? "Föregående dag" : "Föregående år")
                : CompareWithSpotPricesActive ? "Timpris (öre/kWh)"
                : CompareElWithProductionActive ? "Produktion (kWh)"
                : CompareElWithFjarrvarmeActive ? "Fjärrvärme (kWh)"
                : CompareWithElConsumptionActive ? "El (kWh)"
                : "";
        }
        /// <summary>
        /// Builds table rows for the selected tab's service from the loaded entries, with an
        /// optional compare column, and returns at once when no period is selected.
        /// </summary>
        private void LoadTableItems()
        {
            if (SelectedPeriod == null)
                return;

            // The table shows the selected tab's service (tabs El, Fjärrvärme, Produktion) beside the
            // chosen comparison, row by row as in the chart.
            var serviceType = ServiceSelected.Equals(1d) ? ServiceType.Fjarrvarme : ServiceSelected.Equals(2d) ? ServiceType.Produktion : ServiceType.El;
            var entries = ChartEntries.FirstOrDefault(x => x.Id == (int)serviceType)?.Items ?? new List<ChartValueItem>();
            // Compare values in priority: previous-period points of the same service, spot prices,
            // Produktion or Fjarrvarme only on the El tab, El consumption only on the other tabs;
            // null means no compare column.
            var compareValues = CompareWithPreviousPeriodActive ? PreviousPeriodChartEntries.FirstOrDefault(x => x.Id == (int)serviceType)?.Items.Select(GetChartValue).ToList()
                : CompareWithSpotPricesActive ? CompareWithSpotPriceChartEntries
                : CompareElWithProductionActive && serviceType == ServiceType.El ? ElCompareWithProductionChartEntries
                : CompareElWithFjarrvarmeActive && serviceType == ServiceType.El ? ElCompareWithFjarrvarmeChartEntries
                : CompareWithElConsumptionActive && serviceType != ServiceType.El ? ElChartEntries
                : null;

            var tableItems = new List<ConsumptionTableItem>();
            double total = 0, compareTotal = 0;
            // Only points whose date is valid for the period are shown, sorted by date; index is
            // the row's position after that filtering and picks the compare value at the same
            // position.
            foreach (var (entryItem, index) in entries.Where(x => x.IsDateValid(SelectedPeriod.PeriodType)).OrderBy(x => x.Date).Select((x, i) => (x, i)))
            {
                // A missing point shows the no-data resource string instead of a value.
                var text = entryItem.MissingValue ? Resources.Strings.Gen_No_Data : $"{GetChartValue(entryItem)} kWh";
                var item = new ConsumptionTableItem
                {
                    Date = entryItem.Date.Value.GetNumberLabelName(SelectedPeriod.PeriodType),
                    ActualDate = entryItem.Date.Value
                };
                switch (serviceType)
                {
                    case ServiceType.El:
                        item.El = text;
                        item.ActualElValue = entryItem.Value;
                        // The meter number is parsed as a float with the current culture; text
                        // that does not parse gives 0.
                        item.ActualElMeterValue = float.TryParse(entryItem.HiddenValue, out var meterValue) ? meterValue : 0;
                        break;
                    case ServiceType.Fjarrvarme:
                        item.Fjarr = text;
                        item.ActualFjarrValue = entryItem.Value;
                        break;
                    default:
                        item.Prod = text;
                        item.ActualProdValue = entryItem.Value;
                        break;
                }
                // The total adds the same rounded values the rows show, so the footer matches the
                // column; missing points are skipped.
                if (!entryItem.MissingValue)
                    total += GetChartValue(entryItem);

                // A compare value is set only when one exists at this position; a missing compare
                // value shows the no-data text and stays out of compareTotal.
                if (compareValues != null && index < compareValues.Count)
                {
                    var compareValue = compareValues[index];
                    item.ActualCompare = compareValue;
                    // Spot prices get the öre unit, every other comparison kWh.
                    item.Compare = compareValue == MissingDataCheckValue ? Resources.Strings.Gen_No_Data : CompareWithSpotPricesActive ? $"{compareValue} öre" : $"{compareValue} kWh";
                    if (compareValue != MissingDataCheckValue)
                        compareTotal += compareValue;
                }
                tableItems.Add(item);
            }

            // Flags the final row.
            if (tableItems.Count > 0)
                tableItems[^1].IsLastItem = true;

            // The service total keeps 2 decimals for Hour and none for the other periods.
            TableServiceFooter = $"{total.ToRounded(AllowDecimal ? 2 : 0)} kWh";
            // The compare footer is empty with no comparison and with spot prices, where no sum of
            // prices is shown.
            TableCompareFooter = compareValues == null || CompareWithSpotPricesActive ? "" : $"{compareTotal.ToRounded(AllowDecimal ? 2 : 0)} kWh";
            // ReplaceRange swaps the rows inside the existing collection so bindings stay
            // attached.
            TableItems.ReplaceRange(tableItems);
        }
        #endregion

    }
}
