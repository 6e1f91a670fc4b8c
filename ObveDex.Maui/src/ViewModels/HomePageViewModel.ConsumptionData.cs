/*
 * Loads consumption series and the current spot price for the selected subscription, turns the
 * series into per-service chart items, derives the home page's headline figures from them and
 * queues home-page widgets. FetchConsumptionData makes three sequential requests and converts each
 * result with ToChartItems, so all three lists share ServiceItems' order. It then hands the lists
 * to SetConsumptionValues, which fills ElConsumption, Fjarrvarme, ElProduction and their label
 * strings. Those figures, where -1 means no data, decide each widget's value, colours and text.
 * FetchSpotHourPriceAsync can sync the spot-price cache before reading it, and adds the spot-price
 * widget; every widget here goes into WidgetsTemp only when its id is absent from WidgetSettings.
 */
using ObveDex.Maui.Controls.Charts;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.AppItems.SmartInsightsItems;
using ObveDex.Core.Models.Enums;
using ObveDex.Core.Services;

namespace ObveDex.Maui.ViewModels;

public partial class HomePageViewModel : BaseViewModel
{
    /// <summary>
    /// WidgetsTemp is only appended to here; nothing in this method checks it for an id already
    /// added.
    /// </summary>
    private async Task FetchConsumptionData(SubscriptionItem selectedSubscription, bool showConnectionAlert = false)
    {
        try
        {
            SetServiceType(selectedSubscription);

            // This year's months, last year's months and this month's days of every service.
            var serviceTypes = ServiceItems.Select(x => x.ServiceType).ToList();

            // The three requests are awaited one after another, each through
            // ExecuteRequestWithTryCatch with the same alert flag; a null result is tolerated
            // further on because ToChartItems turns it into empty item lists.
            var thisYearResult = await ExecuteRequestWithTryCatch(() => _consumptionService.GetServicesConsumptionsAsync(selectedSubscription, PeriodType.Month, DateTime.Today, serviceTypes), showConnectionAlert);
            var lastYearResult = await ExecuteRequestWithTryCatch(() => _consumptionService.GetServicesConsumptionsAsync(selectedSubscription, PeriodType.Month, DateTime.Today.AddYears(-1), serviceTypes), showConnectionAlert);
            var thisMonthDaysResult = await ExecuteRequestWithTryCatch(() => _consumptionService.GetServicesConsumptionsAsync(selectedSubscription, PeriodType.Day, DateTime.Today, serviceTypes), showConnectionAlert);

            // Argument order matters: this year's months, last year's months, this month's days;
            // SetConsumptionValues reads the previous-year list only in January, to reach
            // December.
            SetConsumptionValues(ToChartItems(thisYearResult, PeriodType.Month), ToChartItems(lastYearResult, PeriodType.Month), ToChartItems(thisMonthDaysResult, PeriodType.Day));

            // A figure of -1 from SetConsumptionValues still adds the widget but greys it out:
            // e.g. ElConsumption -1 gives DisabledColor for icon colour and label and ShowValue
            // false, while 0 is shown as a normal value.
            if (!WidgetSettings.Contains("consumptionwidget") && HasElConsumption)
            {
                WidgetsTemp.Add(new WidgetItemViewModel
                {
                    Id = "consumptionwidget",
                    GroupId = selectedSubscription.GroupId,
                    Value = $"{ElConsumption}",
                    Unit = "kWh",
                    Icon = Microsoft.Maui.Controls.Application.Current!.Resources["BoltDiagonalIcon"]!.ToString()!,
                    Color = ElConsumption > -1 ? ApplicationExtension.PrimaryColor(Microsoft.Maui.Controls.Application.Current) : ApplicationExtension.DisabledColor(Microsoft.Maui.Controls.Application.Current),
                    Text = ConsumptionString,
                    LabelTextColor = ElConsumption > -1 ? ApplicationExtension.TextColor(Microsoft.Maui.Controls.Application.Current) : ApplicationExtension.DisabledColor(Microsoft.Maui.Controls.Application.Current),
                    ShowValue = ElConsumption > -1 ? true : false,
                    IsVisible = true,
                    PageName = PageName.ServicesPageEl
                });
            }

            // Same pattern as the consumption widget, keyed on HasFjarrvarme and the Fjarrvarme
            // figure, opening ServicesPageFjarrvarme.
            if (!WidgetSettings.Contains("fjarrvarmewidget") && HasFjarrvarme)
            {
                WidgetsTemp.Add(new WidgetItemViewModel
                {
                    Id = "fjarrvarmewidget",
                    GroupId = selectedSubscription.GroupId,
                    Value = $"{Fjarrvarme}",
                    Unit = "kWh",
                    Icon = Microsoft.Maui.Controls.Application.Current!.Resources["FjarrvarmeIcon"]!.ToString()!,
                    Color = Fjarrvarme > -1 ? ApplicationExtension.PrimaryColor(Microsoft.Maui.Controls.Application.Current) : ApplicationExtension.DisabledColor(Microsoft.Maui.Controls.Application.Current),
                    Text = FjarrvarmeString,
                    LabelTextColor = Fjarrvarme > -1 ? ApplicationExtension.TextColor(Microsoft.Maui.Controls.Application.Current) : ApplicationExtension.DisabledColor(Microsoft.Maui.Controls.Application.Current),
                    ShowValue = Fjarrvarme > -1 ? true : false,
                    IsVisible = true,
                    PageName = PageName.ServicesPageFjarrvarme
                });
            }

            // Same pattern for ElProduction, opening ServicesPageProduction.
            if (!WidgetSettings.Contains("productionwidget") && HasElProduction)
            {
                WidgetsTemp.Add(new WidgetItemViewModel
                {
                    Id = "productionwidget",
                    GroupId = selectedSubscription.GroupId,
                    Value = $"{ElProduction}",
                    Unit = "kWh",
                    Icon = Microsoft.Maui.Controls.Application.Current!.Resources["SolarPanelIcon"]!.ToString()!,
                    Color = ElProduction > -1 ? ApplicationExtension.PrimaryColor(Microsoft.Maui.Controls.Application.Current) : ApplicationExtension.DisabledColor(Microsoft.Maui.Controls.Application.Current),
                    Text = ProductionString,
                    ShowValue = ElProduction > -1 ? true : false,
                    LabelTextColor = ElProduction > -1 ? ApplicationExtension.TextColor(Microsoft.Maui.Controls.Application.Current) : ApplicationExtension.DisabledColor(Microsoft.Maui.Controls.Application.Current),
                    IsVisible = true,
                    PageName = PageName.ServicesPageProduction
                });
            }
        }
        catch (Exception)
        {
            // A bare throw keeps the original stack trace, so failures reach the caller unchanged.
            throw;
        }
    }

    /// <summary>
    /// One chart item per service, in ServiceItems' order (the order SetConsumptionValues indexes).
    /// </summary>
    private List<ChartItem> ToChartItems(IList<ConsumptionData> consumptionData, PeriodType periodType)
    {
        var chartItems = new List<ChartItem>();

        // Iterating ServiceItems rather than the response keeps one entry per service even when
        // nothing came back for it.
        foreach (var service in ServiceItems)
        {
            // Compare series are skipped and only the first match is used; a null consumptionData
            // makes this null too.
            var consumption = consumptionData?.FirstOrDefault(x => x.ServiceType == service.ServiceType && !x.IsCompare);
            // Items is empty when there is no matching series or it has no points; otherwise it
            // holds one point per entry in response order, with the value narrowed to float and
            // the meter number carried as HiddenValue.
            chartItems.Add(new ChartItem
            {
                Id = (int)service.ServiceType,
                IsVisible = service.IsSelected,
                Items = consumption?.Consumption?.Any() == true ?
                    [.. consumption.Consumption.Select(consumptionItem => new ChartValueItem
                    {
                        Label = consumptionItem.Date.GetLabelName(periodType),
                        Tag = consumptionItem.Date.GetTag(periodType),
                        Date = consumptionItem.Date,
                        Value = (float)consumptionItem.Value,
                        HiddenValue = consumptionItem.MeterNumber,
                        UseRoundValue = false,
                        MissingValue = consumptionItem.MissingValue
                    })] :
                    []
            });
        }

        return chartItems;
    }

    /// <summary>
    /// Today's, yesterday's and tomorrow's hour prices of the facility's price area (the spot-price
    /// page gets them from the widget), and the spot-price widget with the current hour's price.
    /// </summary>
    private async Task FetchSpotHourPriceAsync(SubscriptionItem selectedSubscription, bool refreshCache, bool showConnectionAlert = false)
    {
        // The sync is awaited before the read below, so the read starts only after the sync
        // request has completed.
        if (refreshCache)
        {
            await ExecuteRequestWithTryCatch(() => _spotPricesService.SyncNordPoolSpotPricesAsync(), showConnectionAlert);
        }

        // SpotHourItems may be null after the request; the null-conditional lookup below then
        // finds no current hour.
        SpotHourItems = await ExecuteRequestWithTryCatch(() => _spotPricesService.GetNordPoolSpotHourItemsAsync(selectedSubscription.ElAreaCode), showConnectionAlert);

        // Matches on today's date and the current clock hour, e.g. at 14:37 the entry dated today
        // with Hour 14.
        var currentSpotHour = SpotHourItems?.FirstOrDefault(x => x.SpotDate.Date == DateTime.Today && x.SpotDate.Hour == DateTime.Now.Hour);
        // With no match, CurrentSpotPrice and the related properties keep whatever they held
        // before; the widget below tests currentSpotHour instead of reading them.
        if (currentSpotHour != null)
        {
            CurrentSpotPrice = currentSpotHour.PriceFormatted?.Trim();
            CurrentSpotPriceRounded = Math.Round(currentSpotHour.Price);
            // The label spans the hour, e.g. a SpotDate at 14:00 gives "Timpris 14-15" and one at
            // 23:00 gives "Timpris 23-00".
            CurrentSpotPriceString = $"Timpris {currentSpotHour.SpotDate:HH}-{currentSpotHour.SpotDate.AddHours(1):HH}";
        }

        if (!WidgetSettings.Contains("spotpricewidget"))
        {
            // Without a current hour the widget is still added, greyed out, with empty value and
            // unit and the text "Inväntar timpris".
            WidgetsTemp.Add(new WidgetItemViewModel
            {
                Id = "spotpricewidget",
                GroupId = selectedSubscription.GroupId,
                Value = currentSpotHour != null ? CurrentSpotPrice : "",
                Unit = currentSpotHour != null ? "öre" : "",
                Icon = Microsoft.Maui.Controls.Application.Current!.Resources["CoinsIcon"]!.ToString()!,
                Color = currentSpotHour != null ? ApplicationExtension.PrimaryColor(Microsoft.Maui.Controls.Application.Current) : ApplicationExtension.DisabledColor(Microsoft.Maui.Controls.Application.Current),
                Text = currentSpotHour != null ? CurrentSpotPriceString : "Inväntar timpris",
                LabelTextColor = currentSpotHour != null ? ApplicationExtension.TextColor(Microsoft.Maui.Controls.Application.Current) : ApplicationExtension.DisabledColor(Microsoft.Maui.Controls.Application.Current),
                ShowValue = currentSpotHour != null,
                IsVisible = true,
                PageName = PageName.SpotPricePage
            });
        }
    }
}
