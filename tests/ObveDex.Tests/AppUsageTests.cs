using Microsoft.Maui.Controls;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.Enums;
using ObveDex.Maui;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views.Services;

namespace ObveDex.Tests;

/// <summary>The usage tab and the detailed graph against the backend stand-in: this month's usage with forecast,
/// comparisons and categories, consent to smart insights, hour price against variable price, and the graph's
/// periods, steps, comparisons, table and graph type.</summary>
[Collection("Backend")]
public class AppUsageTests
{
    static async Task<ConsumptionViewModel> UsageAsync()
    {
        var usage = AppSession.Get<ConsumptionViewModel>();
        usage.OnInitialize();
        // Both the status load and the consumption load must finish before anything is read from
        // the view model.
        await AppSession.Until(() => !usage.IsBusyLoadStatus && !usage.IsBusyLoadConsumption);
        return usage;
    }

    [Fact]
    public Task This_months_usage_shows_with_its_forecast_comparisons_and_categories() => AppSession.OnUiThread(async () =>
    {
        var villa = await AppSession.LoginAsync();
        // Consent is given first, so the tab loads with smart insights and a forecast.
        await AppSession.Get<ISmartInsightsService>().SetServiceConsentviceAsync(villa.Services, true);

        var usage = await UsageAsync();

        Assert.True(usage.ShowSmartInsights && usage.ShowForecast);
        // The forecast for the month is at least the usage so far.
        Assert.True(usage.Forecast >= int.Parse(usage.ElConsumption));
        Assert.Equal((DateTime.Today.AddMonths(-1).GetMonthName(), DateTime.Today.GetMonthName()), (usage.ComparesMonth.PreviousMonth, usage.ComparesMonth.CurrentMonth));
        Assert.True(usage.ComparesMonth.HasPreviousMonthValue && usage.ComparesMonth.HasPreviousYearValue);
        Assert.Equal("Uppvärmning", usage.Categories.First().Name);
    });

    [Fact]
    public Task A_customer_consents_to_smart_insights_and_the_tab_waits_for_data() => AppSession.OnUiThread(async () =>
    {
        var cottage = await AppSession.LoginAsync("Sommarstuga Kusten");
        // Consent is withdrawn first, so the tab starts in the not-approved state.
        await AppSession.Get<ISmartInsightsService>().SetServiceConsentviceAsync(cottage.Services, false);
        var usage = await UsageAsync();
        Assert.True(usage.SmartInsightsNotApproved);

        usage.AgreeToTermsCommand.Execute(null);
        (await AppSession.PopupAsync()).AcceptCommand.Execute(null);

        // The cottage has no smart-insights data, so approval leads to the waiting state.
        await AppSession.Until(() => usage.ApprovedSmartInsightsWithoutData);
        Assert.False(usage.SmartInsightsNotApproved);
    });

    [Theory]
    [InlineData("Villa Björkvägen", true)] // hour-measured: the share saved
    [InlineData("Sommarstuga Kusten", false)] // read once a month: nothing to compare
    public Task Hour_price_is_compared_with_variable_price_for_the_chosen_period(string facility, bool compared) => AppSession.OnUiThread(async () =>
    {
        var chosen = await AppSession.LoginAsync(facility);
        var usage = await UsageAsync();

        // The last period in the list is chosen before comparing hour price with variable price.
        usage.SetPeriodCommand.Execute(usage.PeriodList.Last());
        await AppSession.Until(() => usage.ShowHourCompareLabel || usage.ShowCompareEmptyState);

        var period = usage.Period;
        // The expected value spans whole months, from the first of FromDate's month to the last
        // day of ToDate's month; for example, 15 March to 10 May becomes 1 March to 31 May.
        var expected = await AppSession.Get<IConsumptionElService>().GetCompareHourVariableAsync(chosen.Services, chosen.ElAreaCode,
            new DateTime(period.FromDate.Year, period.FromDate.Month, 1), new DateTime(period.ToDate.Year, period.ToDate.Month, DateTime.DaysInMonth(period.ToDate.Year, period.ToDate.Month)));
        Assert.Equal((compared, !compared), (usage.ShowHourCompareLabel, usage.ShowCompareEmptyState));
        // Without a comparison, CompareHour stays 0.
        Assert.Equal(compared ? expected.Compare : 0, usage.CompareHour);
    });

    static async Task<(ServicesPage, ServicesViewModel)> GraphAsync()
    {
        await AppSession.LoginAsync();
        var page = AppSession.Get<ServicesPage>();
        var graph = (ServicesViewModel)page.BindingContext;
        graph.OnAppearing();
        await Settled(graph, () => graph.TableItems.Count > 0);
        return (page, graph);
    }

    // The graph loads again a second after a step or a change of date (a debounce off the UI thread): the next
    // touch waits for that, as a person waits for the graph.
    static async Task Settled(ServicesViewModel graph, Func<bool> shown)
    {
        await AppSession.Until(shown);
        // Waiting on `shown` alone can pass on the old data before the reload starts; 1.5 s covers
        // the one-second delay.
        await Task.Delay(1500);
        await AppSession.Until(() => !graph.ShowActivityIndicator && shown());
    }

    [Fact]
    public Task The_graph_steps_between_hours_and_compares_them_with_the_spot_price_in_a_table() => AppSession.OnUiThread(async () =>
    {
        var (page, graph) = await GraphAsync();
        // On the hour-measured villa every period is offered.
        Assert.All(graph.Periods, period => Assert.True(period.IsVisible));

        graph.ChangePeriodCommand.Execute(graph.Periods.Single(x => x.PeriodType == PeriodType.Hour));
        // The hour period gives one row per hour, 24 for the selected day.
        await Settled(graph, () => graph.TableItems.Count == 24);
        var day = graph.SelectedDate.Date;
        graph.PreviousPeriodValueCommand.Execute(null);
        // One step back moves the rows to the day before the selected date.
        await Settled(graph, () => graph.TableItems[0].ActualDate.Date == day.AddDays(-1));
        // The comparison is chosen through the page's own picker, as a touch would choose it.
        page.FindByName<ElTabContent>("MyElTabContentView").FindByName<Picker>("ElComparisonPicker").SelectedItem = graph.SpotPriceCompare;
        await AppSession.Until(() => graph.TableItems.All(x => x.Compare?.EndsWith(" öre") == true));
        graph.ShowTableCommand.Execute(null);

        await AppSession.Until(() => graph.ShowTableEnabled);
        // In hour view with spot-price comparison, the table headers are "Timme" and "Timpris
        // (öre/kWh)".
        Assert.Equal(("Timme", "Timpris (öre/kWh)"), (graph.TableDateHeader, graph.TableCompareHeader));
    });

    [Fact]
    public Task A_bar_graph_chosen_in_the_settings_draws_the_graph_in_bars() => AppSession.OnUiThread(async () =>
    {
        var (_, graph) = await GraphAsync();
        var settings = AppSession.Get<GraphSettingsViewModel>();
        (settings.SelectedDate, settings.SelectedPeriodType) = (graph.SelectedDate, graph.SelectedPeriod.PeriodType);

        foreach (var (type, series) in new[] { (settings.BarDiagram, "ColumnSeries"), (settings.LineDiagram, "LineSeries") })
        {
            settings.SelectedDiagramType = type;
            settings.SetGraphSettingsCommand.Execute(settings);
            // Disappearing is called after saving, as when leaving the settings page, so the graph
            // picks up the new type.
            settings.Disappearing();
            // The bar choice must draw a ColumnSeries and the line choice a LineSeries, each after
            // the graph's reload.
            await Settled(graph, () => graph.GraphType == type.Value && graph.ElSeries[0].GetType().Name.StartsWith(series));
        }
    });
}
