using ObveDex.Maui.Controls.Charts;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.AppItems.SmartInsightsItems;
using ObveDex.Core.Models.Enums;
using ObveDex.Core.Services;
using ObveDex.Maui.ViewModels.BaseModels;
using CommunityToolkit.Mvvm.ComponentModel;
using ObveDex.Maui.Controls;

namespace ObveDex.Maui.ViewModels;

public partial class HomePageViewModel : BaseViewModel
{
    private async Task FetchConsumptionData(SubscriptionItem selectedSubscription, bool showConnectionAlert = false)
    {
        try
        {
            SetServiceType(selectedSubscription);

            List<ChartItem> chartItemsElectricity = [];
            List<ChartItem> chartItemsDistricHeating = [];
            List<ChartItem> chartItemsProduction = [];

            var serviceItemsToFetch = selectedSubscription.Services.Where(serviceItem => true);

            var electricityConsumptionResult = await ExecuteRequestWithTryCatch(() => ObveDexService.FetchLatestConsumptionDataAsync(selectedSubscription.GroupId, PeriodType.Month), showConnectionAlert);
            var districHeatingResult = await ExecuteRequestWithTryCatch(() => ObveDexService.FetchLatestConsumptionDataAsync(selectedSubscription.GroupId, PeriodType.Month, (ServiceType.Fjarrvarme).ToString()));
            var prodictionResult = await ExecuteRequestWithTryCatch(() => ObveDexService.FetchLatestConsumptionDataAsync(selectedSubscription.GroupId, PeriodType.Month, (ServiceType.Production).ToString()));


            var consumptionDataElectricity = electricityConsumptionResult;
            var consumptionDataDistrictHeating = districHeatingResult;
            var consumptionDataProduction = prodictionResult;

            foreach (var service in ServiceItems)
            {
                var electricityConsumption = consumptionDataElectricity?.FirstOrDefault(x => x.ServiceType == service.ServiceType);
                chartItemsElectricity.Add(new ChartItem
                {
                    Id = (int)service.ServiceType,
                    IsVisible = service.IsSelected,
                    Items = electricityConsumption?.Consumption?.Any() == true ?
                        [.. electricityConsumption.Consumption.Select(consumptionItem => new ChartValueItem
                        {
                            Label = consumptionItem.Date.GetLabelName(PeriodType.Month),
                            Tag = consumptionItem.Date.GetTag(PeriodType.Month),
                            Date = consumptionItem.Date,
                            Value = (float)consumptionItem.Value,
                            HiddenValue = consumptionItem.MeterNumber,
                            UseRoundValue = false,
                            MissingValue = consumptionItem.MissingValue
                        })] :
                        []
                });
            }

            foreach (var service in ServiceItems)
            {
                var distriHeatingConsumption = consumptionDataDistrictHeating?.FirstOrDefault(x => x.ServiceType == service.ServiceType);
                chartItemsDistricHeating.Add(new ChartItem
                {
                    Id = (int)service.ServiceType,
                    IsVisible = service.IsSelected,
                    Items = distriHeatingConsumption?.Consumption?.Any() == true ?
                        [.. distriHeatingConsumption.Consumption.Select(consumptionItem => new ChartValueItem
                        {
                            Label = consumptionItem.Date.GetLabelName(PeriodType.Month),
                            Tag = consumptionItem.Date.GetTag(PeriodType.Month),
                            Date = consumptionItem.Date,
                            Value = (float)consumptionItem.Value,
                            HiddenValue = consumptionItem.MeterNumber,
                            UseRoundValue = false,
                            MissingValue = consumptionItem.MissingValue
                        })] :
                        []
                });
            }

            foreach (var service in ServiceItems)
            {
                var productionConsumption = consumptionDataProduction?.FirstOrDefault(x => x.ServiceType == service.ServiceType);
                chartItemsProduction.Add(new ChartItem
                {
                    Id = (int)service.ServiceType,
                    IsVisible = service.IsSelected,
                    Items = productionConsumption?.Consumption?.Any() == true ?
                        [.. productionConsumption.Consumption.Select(consumptionItem => new ChartValueItem
                        {
                            Label = consumptionItem.Date.GetLabelName(PeriodType.Month),
                            Tag = consumptionItem.Date.GetTag(PeriodType.Month),
                            Date = consumptionItem.Date,
                            Value = (float)consumptionItem.Value,
                            HiddenValue = consumptionItem.MeterNumber,
                            UseRoundValue = false,
                            MissingValue = consumptionItem.MissingValue
                        })] :
                        []
                });
            }

            SetConsumptionValues(chartItemsElectricity, chartItemsDistricHeating, chartItemsProduction);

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
                    PageName = PageName.ElforbrukningWidgetPage
                });
            }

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
                    PageName = PageName.FjarrvarmeWidgetPage
                });
            }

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
                    PageName = PageName.ProduktionWidgetPage
                });
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    private async Task FetchSpotHourPriceAsync(SubscriptionItem selectedSubscription, bool refreshCache, bool showConnectionAlert = false)
    {
        var result = await ExecuteRequestWithTryCatch(async () =>
        {
            return await ObveDexService.FetchSpotPricesAsync((ApiType)selectedSubscription.Site?.SiteApiType, selectedSubscription.Site.GridSupplierName, selectedSubscription.Site.GridArea, CurrencyType.SEK.ToString(), refreshCache);
        }, showConnectionAlert);

        if (result?.SpotHourPricesToday?.Count > 0)
        {
            CalculateSpotPricePerHour(
              ObveDexService.GetCurrentSpotHour(result.SpotHourPricesToday)!,
              ObveDexService.GetNextSpotHour(result.SpotHourPricesToday)!,
              GetSelectedGridFee(selectedSubscription.GridFee.HourlyRates),
              selectedSubscription.PersonalSettings!.PriceFormula!,
              selectedSubscription.PersonalSettings.TaxFormula!
              );

            FetchSpotHourValues(result.SpotHourPricesToday!);
        }
    }

    private async Task FetchSIDataAsync(SubscriptionItem selectedSubscription, bool showConnectionAlert = false)
    {
        var siConnectStatus = await ExecuteRequestWithTryCatch(() => ObveDexService.FetchSIConnectStatus(selectedSubscription.GroupId));

        if (siConnectStatus is SIConnectStatusType.Connected || siConnectStatus is SIConnectStatusType.Done)
        {
            var currentMonth = DateTime.Now.Month;
            var lastMonth = DateTime.Now.AddMonths(-1).Month;
            var dayOfYear = DateTime.Now.DayOfYear;

            var electricityConsumption = await ExecuteRequestWithTryCatch(() => ObveDexService.FetchEstimatedYearLoad(selectedSubscription.GroupId), showConnectionAlert);
            var compareCurrentMonth = await ExecuteRequestWithTryCatch(() => ObveDexService.FetchCompareForecastSimilarHomes(selectedSubscription.GroupId, currentMonth), showConnectionAlert);
            var compareLastMonth = await ExecuteRequestWithTryCatch(() => ObveDexService.FetchCompareForecastSimilarHomes(selectedSubscription.GroupId, lastMonth), showConnectionAlert);

            if (electricityConsumption is not null)
            {
                ElectricityConsumption = electricityConsumption;
            }

            if (compareCurrentMonth is not null)
            {
                CompareCurrentMonth = compareCurrentMonth;
                HasCompareCurrentMonthHomes = !(compareCurrentMonth.National is null &&
                                                compareCurrentMonth.City is null &&
                                                compareCurrentMonth.Region is null &&
                                                compareCurrentMonth.GridOwner is null);
            }

            if (compareLastMonth is not null)
            {
                CompareLastMonth = compareLastMonth;
                HasCompareLastMonthHomes = !(compareLastMonth.National is null &&
                                             compareLastMonth.City is null &&
                                             compareLastMonth.Region is null &&
                                             compareLastMonth.GridOwner is null);
            }

            if (!WidgetSettings.Contains("forecastwidget"))
            {
                WidgetsTemp.Add(new WidgetItemViewModel
                {
                    Id = "forecastwidget",
                    GroupId = selectedSubscription.GroupId,
                    Value = $"{(int)(electricityConsumption?.Value ?? 0)}",
                    Color = ApplicationExtension.PrimaryColor(Microsoft.Maui.Controls.Application.Current),
                    Icon = Microsoft.Maui.Controls.Application.Current!.Resources["WarehouseIcon"]!.ToString()!,
                    Text = "ESTIMATED_ANUAL",
                    LabelTextColor = ApplicationExtension.TextColor(Microsoft.Maui.Controls.Application.Current),
                    Unit = "kWh",
                    ShowValue = true,
                    IsVisible = true,
                    PageName = PageName.ForecastWidgetPage
                });
            }
        }
    }
}
