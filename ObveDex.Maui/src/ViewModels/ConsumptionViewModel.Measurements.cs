/*
 * Loads energy consumption for a selected date range and feeds it into the chart tabs of the
 * consumption page. UpdateConsumption, reached through the UpdateContent command, asks the
 * measurements service for a comparison period and titles. It then awaits four refreshes in order:
 * cumulative series into tab slot 0, relative series plus daily list into slot 1, bar items into
 * the bar-period tab, and percentage data into the tab found by its localized name.
 * ConsumptionTabViews must already hold those tabs, because slots are indexed and lookup results
 * are dereferenced without checks. IsBusy is raised at the start and cleared on every exit path of
 * UpdateConsumption.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using ObveDex.Core.Model;
using ObveDex.Core.Services;
using ObveDex.Core.Services.FeatureManager;
using ObveDex.Core.Services.Measurements;
using System.Globalization;
using System.Text.Json;

namespace ObveDex.Maui.ViewModels;

public partial class ConsumptionViewModel : ObservableRecipient, IDisposable
{
    /// <summary>
    /// Set from the measurements service title for the start date of the current period, each time
    /// UpdateConsumption gets past its null-date check.
    /// </summary>
    [ObservableProperty]
    public partial string CurrentPeriodTitle { get; set; }

    /// <summary>
    /// Set from the title the service gives for the start of the computed comparison period, not
    /// for the current one.
    /// </summary>
    [ObservableProperty]
    public partial string PreviousPeriodTitle { get; set; } 

    [ObservableProperty]
    public partial double CurrentPeriodConsumption { get; set; }

    [ObservableProperty]
    public partial double PreviousPeriodConsumption { get; set; }

    /// <summary>
    /// Start of the current period; when null, UpdateConsumption returns false before any title or
    /// chart is touched.
    /// </summary>
    [ObservableProperty]
    public partial DateTime? StartConsumptionDate { get; set; }

    /// <summary>
    /// Optional end of the current period; when null, the start date is used for both ends, so a
    /// single date becomes the range.
    /// </summary>
    [ObservableProperty]
    public partial DateTime? EndConsumptionDate { get; set; }

    [ObservableProperty]
    public partial List<EnergyCategoryItemViewModel> EnergyCategories { get; set; } = [];

    /// <summary>
    /// Slot 0 receives the cumulative chart and slot 1 the relative chart, while the bar and
    /// percentage tabs are located by template type and by name, so the list must be filled with
    /// these entries before any refresh runs.
    /// </summary>
    [ObservableProperty]
    public partial List<ConsumptionChartViewModel> ConsumptionTabViews { get; set; }

    [ObservableProperty]
    public partial List<ConsumptionTabViewModel> ConsumptionTabViewModels { get; set; }

    /// <summary>
    /// Chosen in UpdateConsumption from the year-alignment flag returned with the comparison
    /// period.
    /// </summary>
    [ObservableProperty]
    public partial string Description { get; set; }

    [ObservableProperty]
    public partial double HappyModeMaxValue { get; set; }
    [ObservableProperty]
    public partial bool IsHappyModeEnabled { get; set; }
    /// <summary>
    /// Evaluated once in the constructor, so a feature flag changed later has no effect on this
    /// instance.
    /// </summary>
    [ObservableProperty]
    public partial bool IsCompetitionFeatureEnabled { get; set; }

    /// <summary>
    /// Stores the injected services, creates a private StatisticsEngine for this instance and reads
    /// the remote config value once, so later option changes are not seen here.
    /// </summary>
    public ConsumptionViewModel(
        INavigationService navigationService,
        IFusionAuthService fusionAuthService,
        IInvoicesService invoicesService,
        ICompetitionService competitionService,
        IMeasurementsService measurementsService,
        IMessageDialogService messageDialogService,
        IPreferenceService preferenceService,
        IFeatureManager featureManager,
        IOptions<AppConfigRemote> config,
        ILogger<ConsumptionViewModel> logger)
    {
        _navigationService = navigationService;
        _measurementsService = measurementsService;
        _competitionService = competitionService;
        _invoicesService = invoicesService;
        _messageDialogService = messageDialogService;
        _preferenceService = preferenceService;
        _fusionAuthService = fusionAuthService;
        _featureManager = featureManager;
        _logger = logger;
        _statisticsEngine = new StatisticsEngine();

        _config = config.Value;

        IsCompetitionFeatureEnabled = _featureManager.IsEnabled(AppFeature.CompetitionFeature);
    }

    public async Task<bool> IsNumericMeterAsync()
    {
        // Returns whatever Barcodes.IsNumericMeterAsync reports, with no extra logic in this view
        // model.
        return await Barcodes.IsNumericMeterAsync();
    }

    public async Task<bool> IsCompetitionEnabled()
    {
        // Short-circuits before any service call, so a disabled feature never triggers a figures
        // request.
        if (!IsCompetitionFeatureEnabled)
            return false;

        _logger.LogInformation($"Enter {nameof(IsCompetitionEnabled)}");

        var figures = await _competitionService.GetFigures();
        // A null figures result is treated the same as no running competition.
        if (figures is null)
            return false;

        // Check that there is active competition (every active competition has more then one participant)
        var isCompetitionEnabled = figures.Count > 1;

        // For example, figures.Count of 1 gives false and 2 or more gives true.
        _logger.LogDebug($"IsCompetitionEnabled: [{isCompetitionEnabled}]");

        return isCompetitionEnabled;
    }

    /// <summary>
    /// Opens the competition page whatever string is passed as sender.
    /// </summary>
    [RelayCommand]
    private async Task ChevronTapped(string sender)
    {
        await _navigationService.NavigateToAsync<CompetitionPage>();
    }

    /// <summary>
    /// Command entry point for the page; a false result from UpdateConsumption is only logged here,
    /// because UpdateConsumption itself shows the error dialog when it catches an exception.
    /// </summary>
    [RelayCommand]
    private async Task UpdateContent()
    {
        _logger.LogDebug($"Enter {nameof(UpdateContent)}");

        var successResult = true;

        successResult = await UpdateConsumption();
        if (!successResult)
            _logger.LogDebug($"{nameof(UpdateConsumption)} failed!");

        return;
    }

    /// <summary>
    /// Target July 2024 or other month
    /// </summary>
    /// <param name="date"></param>
    /// <returns></returns> 
    public string GetTitleFromSelectedDate(DateTime date)
    {
        // A new CultureInfo is built from the current culture's name so that its DateTimeFormat
        // can be written; the current culture object may be read-only and would throw on
        // assignment.
        var currentCulture = CultureInfo.CurrentCulture;
        var firstLetterUpperCulture = new CultureInfo(currentCulture.Name);
        // Capitalises the first letter of every month name, and the length guard skips empty
        // entries such as the trailing thirteenth slot of the MonthNames array.
        firstLetterUpperCulture.DateTimeFormat.MonthNames =
            firstLetterUpperCulture.DateTimeFormat.MonthNames.Select(c => c.Length > 0 ? char.ToUpper(c[0]) + c.Substring(1) : c).ToArray();

        // The time part is dropped and only month and year are printed, so 15 July 2024 at 10:30
        // becomes "July 2024", and in a culture with lowercase names such as "juli" it becomes
        // "Juli 2024".
        return date.Date.ToString("MMMM yyyy", firstLetterUpperCulture); 
    }

    public async Task<bool> UpdateConsumption()
    {
        _logger.LogInformation($"Enter {nameof(UpdateConsumption)}()");

        // Set before any await so the page shows activity for the whole update.
        IsBusy = true;

        var startCurrentPeriod = StartConsumptionDate;
        var endCurrentPeriod = EndConsumptionDate ?? startCurrentPeriod;
        // Always true here, so relative series are always requested with temperature comparison.
        var compareTemperature = true;

        bool result;

        try
        {
            // The comparison period is computed before the null check, so the service also
            // receives a null start when none is selected.
            var (startPreviousPeriod, endPreviousPeriod, isDataAlignedYear) = _measurementsService.CalculateComparePeriod(startCurrentPeriod, endCurrentPeriod);

            _logger.LogInformation($"StartCurrentPeriod: [{startCurrentPeriod}] - EndCurrentPeriod: [{endCurrentPeriod}] | StartPreviousPeriod: [{startPreviousPeriod}] - EndPreviousPeriod: [{endPreviousPeriod}]");

            // All four dates must be present; if any is missing, nothing on the page changes and
            // the method reports failure.
            if (!startCurrentPeriod.HasValue || !endCurrentPeriod.HasValue || !startPreviousPeriod.HasValue || !endPreviousPeriod.HasValue)
            {
                // Cleared here because this return skips the reset at the end of the try block.
                IsBusy = false;

                return false;
            }

            var currentPeriodTitle = _measurementsService.GetTitleByPeriod(startCurrentPeriod.Value);
            CurrentPeriodTitle = currentPeriodTitle;

            var previousPeriodTitle = _measurementsService.GetTitleByPeriod(startPreviousPeriod.Value);
            PreviousPeriodTitle = previousPeriodTitle;

            // When the flag is false, the description is the two-line text joined with a newline;
            // in every other case it is the same-year text.
            Description = isDataAlignedYear == false ?
                ConsumptionPageResources.ConsumptionPeriodFirstLineText + Environment.NewLine + ConsumptionPageResources.ConsumptionPeriodSecondLineText :
                ConsumptionPageResources.ConsumptionPeriodSameYearText;

            var previousPeriodConsumption = PreviousPeriodConsumption;
            var currentPeriodConsumption = CurrentPeriodConsumption;

            _logger.LogInformation($"RefreshCumulativeSeries()");

            // The refreshes run one after another; a refresh whose data is null only logs and
            // returns, so the method can still report true with some charts left unchanged, while
            // an exception from any of them jumps to the catch block.
            await RefreshCumulativeSeries(startCurrentPeriod, endCurrentPeriod);

            _logger.LogInformation($"RefreshRelativeSeriesAsync({startCurrentPeriod}, {endCurrentPeriod}, {compareTemperature})");

            await RefreshRelativeSeries(startCurrentPeriod.Value, endCurrentPeriod.Value, compareTemperature);

            // Unlike the other refreshes, this one updates its tab without going through the
            // dispatcher.
            await UpdateBarPeriodConsumptions(startCurrentPeriod.Value, endCurrentPeriod.Value);

            await UpdatePercentageChartEnergy(startCurrentPeriod.Value, endCurrentPeriod.Value);
                
            result = true;

            IsBusy = false;

            _logger.LogInformation($"Exited {nameof(UpdateConsumption)}()");
        }
        catch (Exception ex)
        {
            // Any exception is logged, reported to the user with a dialog, and turned into a false
            // result rather than propagated.
            _logger.LogError(ex, "Error while updating consumption.");
            await _messageDialogService.ShowAsync(ConsumptionPageResources.Error, ConsumptionPageResources.UpdateMeasurementDataError, ConsumptionPageResources.OK);
            result = false;

            IsBusy = false;
        }

        return result;
    }

    private async Task RefreshCumulativeSeries(DateTime? startDate = null, DateTime? endDate = null)
    {
        _logger.LogInformation($"Enter {nameof(RefreshCumulativeSeries)}");

        var cumulativeSeries = await GetCumulativeSeriesAsync(startDate, endDate);
        if (cumulativeSeries == null)
        {
            _logger.LogError("Value could not be extracted, since cumulativeSeries == null");
            return;
        }

        // Month labels are zero-padded through a literal '0' in the format string, so July becomes
        // "07" and November stays "11".
        var dateSeriesByMonth = new CumulativeSeriesViewModel()
        {
            CathegoryPoints = cumulativeSeries.CumulativeSeriesByMonth.Select(x => new CathegoryPointViewModel(x.Date.Month.ToString(x.Date.Month < 10 ? "'0'#" : "#", System.Globalization.CultureInfo.CurrentCulture), x.Consumption)).ToList(),
            Title = cumulativeSeries.Title
        };

        // A zero point labelled "0" is put first so the cumulative line starts from zero.
        dateSeriesByMonth.CathegoryPoints.Insert(0, new CathegoryPointViewModel("0", 0));

        // After the previous insert the list always has entries, so a blank-labelled zero point is
        // also placed ahead; a series with January 120 and February 250 ends up as ("",0),
        // ("0",0), ("01",120), ("02",250).
        if (dateSeriesByMonth.CathegoryPoints.Count > 0)
        {
            // Add x value to start the curve on zero
            dateSeriesByMonth.CathegoryPoints.Insert(0, new CathegoryPointViewModel("", 0));
        }

        var cumulativeChartViewModel = new ConsumptionChartViewModel
        {
            Name = dateSeriesByMonth.Title,
            DateValues = dateSeriesByMonth.CathegoryPoints,
            ChartTemplateType = ConsumptionChartTemplateType.CumulativeSeries,
            Title = ConsumptionPageResources.DevelopmentMonthByMonth
        };
        // Dispatch queues the slot replacement on the UI thread and returns at once, so the exit
        // log can be written before the new chart is actually in place.
        Application.Current.Dispatcher.Dispatch(() =>
        {
            ConsumptionTabViews[0] = cumulativeChartViewModel;
        });

        _logger.LogInformation($"Exit {nameof(RefreshCumulativeSeries)}");
    }

    private async Task RefreshRelativeSeries(DateTime startPeriod, DateTime endPeriod, bool compareTemperature = false)
    {
        _logger.LogInformation($"Enter {nameof(RefreshRelativeSeries)}");

        var relativeSeries = await GetRelativeSeriesAsync(startPeriod, endPeriod, compareTemperature);
        if (relativeSeries is null)
        {
            _logger.LogCritical($"Received no relativeSeries.");
            return;
        }

        // Daily consumptions are fetched separately from the relative series and wrapped together
        // with the period bounds for the list shown inside the same tab.
        var dailyConsumptions = await _measurementsService.GetDailyConsumptions(startPeriod, endPeriod);
        var dailyConsumptionsView = new ConsumptionListChartViewModel(dailyConsumptions.DailyConsumptions, dailyConsumptions.Title, new DateTime?[] { startPeriod, endPeriod }, ConsumptionPageResources.ConsumptionsDay);

        Application.Current.Dispatcher.Dispatch(() =>
        {
            // Slot 1 is replaced with a new tab object built from the relative series and daily
            // list, rather than having the existing tab updated.
            ConsumptionTabViews[1] = CreateConsumptionTabChartViewModel(relativeSeries, dailyConsumptionsView);
        });

        _logger.LogInformation($"Exit {nameof(RefreshRelativeSeries)}");
    }

    private async Task UpdateBarPeriodConsumptions(DateTime startDate, DateTime endDate)
    {
        _logger.LogInformation("UpdateBarPeriodConsumptions started");

        var chartBarItems = await GetBarChartData(startDate, endDate);
        if (chartBarItems is null)
        {
            _logger.LogCritical($"Received no chartBarItems.");
            return;
        }

        // Takes the first tab with the bar-period template; that tab must exist, because the
        // result is used without a null check.
        var barChartTabView = ConsumptionTabViews.Find(x => x.ChartTemplateType == ConsumptionChartTemplateType.BarPeriodConsumption);
        barChartTabView.BarChartItems = chartBarItems; 

        _logger.LogInformation("UpdateBarPeriodConsumptions ended");
    }

    private async Task UpdatePercentageChartEnergy(DateTime startDate, DateTime endDate)
    {
        _logger.LogInformation($"Enter {nameof(UpdatePercentageChartEnergy)}");

        var percentageChartItems = await GetPercentageChartData(startDate, endDate);

        if (percentageChartItems is null)
        {
            _logger.LogCritical($"Received no percentageChartItems.");
            return;
        }

        // The tab is found by ordinal equality with the localized title, so its Name must match
        // that resource string for the current language.
        var percentageChartPeriodEnergy = ConsumptionTabViews.Find(x => string.Equals(x.Name, ConsumptionPageResources.PercentageChartPeriodEnergyTitle));
        // The found tab's Name is reused as the chart title, together with the localized
        // explanatory message.
        var consumptionPercentageChartViewModel = new ConsumptionPercentageChartViewModel(percentageChartItems, percentageChartPeriodEnergy.Name, ConsumptionPageResources.PercentageChartPeriodEnergyMessage);

        Application.Current.Dispatcher.Dispatch(() =>
        {
            // The existing tab object is changed in place on the UI thread instead of being
            // replaced in the list.
            percentageChartPeriodEnergy.ConsumptionPercentageChartViewModel = consumptionPercentageChartViewModel;
        });

        _logger.LogInformation($"Exit {nameof(UpdatePercentageChartEnergy)}");
    }

    /// <summary>
    /// Copies only the series that matches the active preference tab type: day to hourly, week to
    /// daily, month to monthly, year to monthly bars; any other type falls back to monthly date
    /// values. Name is not copied, so the new tab keeps its default Name.
    /// </summary>
    private ConsumptionChartViewModel CreateConsumptionTabChartViewModel(ConsumptionChartViewModel relativeSeriesView, ConsumptionListChartViewModel dailyConsumptionsView)
    {
        var tabView = new ConsumptionChartViewModel();

        switch (relativeSeriesView.ActivePreferenceTabType)
        {
            case PreferenceResources.ConsumptionDay:
                tabView.HourValues = relativeSeriesView.HourValues;
                tabView.ChartTemplateType = ConsumptionChartTemplateType.HourlySeries;
                break;
            case PreferenceResources.ConsumptionWeek:
                tabView.DayPointValues = relativeSeriesView.DayPointValues;
                tabView.ChartTemplateType = ConsumptionChartTemplateType.DailySeries;
                break;
            case PreferenceResources.ConsumptionMonth:
                tabView.DateValues = relativeSeriesView.DateValues;
                tabView.ChartTemplateType = ConsumptionChartTemplateType.MonthlySeries;
                break;
            case PreferenceResources.ConsumptionYear:
                tabView.SeriesBarValues = relativeSeriesView.SeriesBarValues;
                tabView.ChartTemplateType = ConsumptionChartTemplateType.MonthlyBarSeries;
                break;
            default:
                tabView.DateValues = relativeSeriesView.DateValues;
                tabView.ChartTemplateType = ConsumptionChartTemplateType.MonthlySeries;
                break;
        }

        tabView.Title = ConsumptionPageResources.RelativeSeriesTitle;
        tabView.ActivePreferenceTabType = relativeSeriesView.ActivePreferenceTabType;
        tabView.ConsumptionListChartViewModel = dailyConsumptionsView;

        return tabView;
    }

    /// <summary>
    /// This method is used to get the cumulative series for the given start and end dates.
    /// </summary>
    /// <param name="startDate">The start date for the cumulative series.</param>
    /// <param name="endDate"> The end date for the cumulative series.</param>
    /// <returns>A <see cref="CumulativeSeriesViewModel"/> object containing the cumulative series data.</returns>
    public async Task<CumulativeSeriesViewModel> GetCumulativeSeriesAsync(DateTime? startDate = null, DateTime? endDate = null)
    {
        // A missing start date yields null, which RefreshCumulativeSeries treats as no data and
        // leaves slot 0 unchanged.
        if (startDate is null)
        {
            _logger.LogError("Value could not be extracted, since cumulativeSeries == null");
            return null;
        }

        // Same defaulting as UpdateConsumption: with no end date, the period covers only the start
        // date.
        endDate = endDate ?? startDate;

        // A reversed range such as start 1 July and end 30 June is rejected with null before the
        // service is called.
        if (endDate < startDate)
        {
            _logger.LogError("EndDate was smaller than StartDate. Error occured on loading cumulative series.");
            return null;
        }

        // The service result is copied field by field into a view model; its four fields are
        // passed through unchanged.
        var cumulativeSeries = await _measurementsService.GetCumulativeSeries(startDate.Value, endDate.Value);

        return new CumulativeSeriesViewModel
        {
            CumulativeSeriesByMonth = cumulativeSeries.CumulativeSeriesByMonth,
            StartDate = cumulativeSeries.StartDate,
            EndDate = cumulativeSeries.EndDate,
            Title = cumulativeSeries.Title
        }; 
    }

    /// <summary>
    /// Asynchronously gets the relative series data based on the provided arguments.
    /// </summary>
    /// <param name="startConsumptionPeriod">The start date of the consumption period.</param>
    /// <param name="endConsumptionPeriod">The end date of the consumption period.</param>
    /// <param name="comparingTemperature">Indicates whether comparing temperature is required. Defaults to false.</param>
    /// <returns>A task that represents the asynchronous operation.
    /// The task result contains the relative series data as a <see cref="ConsumptionChartViewModel"/> instance.</returns>
    public async Task<ConsumptionChartViewModel> GetRelativeSeriesAsync(DateTime startConsumptionPeriod, DateTime endConsumptionPeriod, bool comparingTemperature = false)
    {
        // Returns a chart model whose series property and template type depend on the runtime type
        // of the service result, or null when that type is unknown or its series data is missing.
        _logger.LogInformation($"Enter {nameof(GetRelativeSeriesAsync)}");

        var result = await _measurementsService.GetRelativeSeries(startConsumptionPeriod, endConsumptionPeriod, comparingTemperature);

        _logger.LogInformation($"Exited {nameof(GetRelativeSeriesAsync)}");

        // Daily results fill DayPointValues and use the daily template.
        if (result is RelativeSeriesByDayViewModel relativeSeriesByDay)
        {
            if (relativeSeriesByDay.DayPointValues is null)
            {
                _logger.LogCritical($"Received no DayPointValues.");
                return null;
            }               

            return new ConsumptionChartViewModel
            {
                Name = "relativeseries" + relativeSeriesByDay.Title,
                DayPointValues = relativeSeriesByDay.DayPointValues,
                Title = relativeSeriesByDay.Title,
                ChartTemplateType = ConsumptionChartTemplateType.DailySeries,
                ActivePreferenceTabType = relativeSeriesByDay.ActivePreferenceTabType
            }; 
        }
        else if(result is RelativeSeriesByHourViewModel relativeSeriesByHour)
        {
            // Hourly results must carry HourValues; otherwise the caller gets null and slot 1 is
            // left as it was.
            if (relativeSeriesByHour.HourValues is null)
            {
                _logger.LogCritical($"Received no HourValues.");
                return null;
            }

            return new ConsumptionChartViewModel
            {
                Name = "relativeseries" + relativeSeriesByHour.Title,
                HourValues = relativeSeriesByHour.HourValues,
                Title = relativeSeriesByHour.Title,
                ChartTemplateType = ConsumptionChartTemplateType.HourlySeries,
                ActivePreferenceTabType = relativeSeriesByHour.ActivePreferenceTabType
            }; 
        }
        else if (result is RelativeSeriesByMonthViewModel relativeSeriesByMonth)
        {
            // Monthly line results need DateValues; a null list aborts with null.
            if (relativeSeriesByMonth.DateValues is null)
            {
                _logger.LogCritical($"Received no DateValues.");
                return null;
            }        

            return new ConsumptionChartViewModel
            {
                Name = "relativeseries" + relativeSeriesByMonth.Title,
                DateValues = relativeSeriesByMonth.DateValues,
                Title = relativeSeriesByMonth.Title,
                ChartTemplateType = ConsumptionChartTemplateType.MonthlySeries,
                ActivePreferenceTabType = relativeSeriesByMonth.ActivePreferenceTabType
            }; 
        }
        else if(result is RelativeSeriesByMonthBarViewModel relativeSeriesByMonthBar)
        {
            // Only DateValues are checked here, even though SeriesBarValues are copied too and are
            // the values the yearly tab later shows.
            if (relativeSeriesByMonthBar.DateValues is null)
            {
                _logger.LogCritical($"Received no DateValues.");
                return null;
            }       

            return new ConsumptionChartViewModel
            {
                Name = "relativeseries" + relativeSeriesByMonthBar.Title,
                DateValues = relativeSeriesByMonthBar.DateValues,
                SeriesBarValues = relativeSeriesByMonthBar.SeriesBarValues,
                Title = relativeSeriesByMonthBar.Title,
                ChartTemplateType = ConsumptionChartTemplateType.MonthlyBarSeries,
                ActivePreferenceTabType = relativeSeriesByMonthBar.ActivePreferenceTabType
            }; 
        }

        // Reached for a null service result or for a series type with no branch above.
        _logger.LogCritical($"Could not find result.");

        return null;
    }

    /// <summary>
    /// Asynchronously gets the bar chart data for the active preference tab type.
    /// </summary>
    /// <param name="startDate">The start date of the consumption period.</param>
    /// <param name="endDate">The end date of the consumption period.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the bar chart data as a <see cref="ConsumptionIndicatorViewModel"/>.</returns>
    public async Task<ConsumptionIndicatorViewModel> GetBarChartData(DateTime startDate, DateTime endDate)
    {
        // Passes the range straight to the measurements service; a null result makes
        // UpdateBarPeriodConsumptions log and return without changes.
        return await _measurementsService.GetBarChartData(startDate, endDate);
    }

    public async Task<ConsumptionIndicatorViewModel> GetPercentageChartData(DateTime startDate, DateTime endDate)
    {
        // Straight pass-through; a null result leaves the percentage tab unchanged.
        return await _measurementsService.GetPercentageChartData(startDate, endDate);
    }
}
