/*
 * Fetches consumption data for the selected subscription, turns it into chart points, and adds the
 * hourly-price comparison widget to the shared WidgetsTemp list. FetchGroupedServicesData requests
 * data only for services whose ServiceItems entry is selected. It awaits three requests one after
 * another and publishes the three chart lists together at the end.
 * FetchCompareElHourvariableWidgetData asks for a comparison over the previous calendar month. It
 * then adds either a value widget or a disabled placeholder under one fixed id, unless
 * WidgetSettings lists that id.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using CommunityToolkit.Mvvm.Input;
using MvvmHelpers;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Enums;
using ObveDex.Maui.Handlers;
using ObveDex.Maui.Services;
using ObveDex.Core.Services;
using ObveDex.Maui.Controls.Charts;
using CommunityToolkit.Maui.Views;
using System.Web;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using Plugin.Firebase.CloudMessaging;
using System.Xml.Schema;

namespace ObveDex.Maui.ViewModels;

public partial class HomePageViewModel : BaseViewModel
{
    /// <summary>
    /// Chart points for the current month, without compare entries, or null when the request gave
    /// no result. These are plain auto-properties, so replacing them raises no change notification.
    /// </summary>
    public List<ChartItem> ConsumptionsMonthly_date { get; private set; }
    /// <summary>
    /// Chart points for the month period anchored one year before today, not the calendar month
    /// before this one. Null when that request gave no result.
    /// </summary>
    public List<ChartItem> ConsumptionsLastMonth_date { get; private set; }
    /// <summary>
    /// Chart points for the year period anchored at today, or null when that request gave no
    /// result.
    /// </summary>
    public List<ChartItem> ConsumptionsLastYear_date { get; private set; }

    /// <summary>
    /// Each request goes through ExecuteRequestWithTryCatch with showConnectionAlert. A request
    /// that yields null leaves its local list null, and the matching property gets that null.
    /// </summary>
    public async Task FetchGroupedServicesData(SubscriptionItem selectedSubscription, bool showConnectionAlert = false)
    {
        List<ChartItem> consumptionsMonthly_date = null;
        List<ChartItem> consumptionsLastMonth_date = null;
        List<ChartItem> consumptionsLastYear_date = null;

        // Keeps the subscription's services whose type matches a ServiceItems entry with
        // IsSelected set, so a deselected service is left out of all three requests. The query is
        // deferred and only runs when it is enumerated.
        var serviceItemsToFetch = selectedSubscription.Services.Where(x => (
            ServiceItems.Where(a => a.IsSelected).Select(b => b.ServiceType).Contains(x.ServiceType)
        ));

        // With compare active, CompareDate is passed as the second date; otherwise null is passed.
        var consumptionsMonthly = await ExecuteRequestWithTryCatch(() => _consumptionService.GetServicesConsumptionsAsync(selectedSubscription, Core.Models.Enums.PeriodType.Month, DateTime.Today, serviceItemsToFetch.Select(x => x.ServiceType), isCompareActive ? CompareDate : null), showConnectionAlert);

        // Same month period anchored one year back. When compare is active, the compare date is
        // shifted back one year too, so both dates keep the same distance.
        var consumptionsLastMonth = await ExecuteRequestWithTryCatch(() => _consumptionService.GetServicesConsumptionsAsync(selectedSubscription, Core.Models.Enums.PeriodType.Month, DateTime.Today.AddYears(-1), serviceItemsToFetch.Select(x => x.ServiceType), isCompareActive ? CompareDate.AddYears(-1) : null), showConnectionAlert);

        var consumptionsLastYear = await ExecuteRequestWithTryCatch(() => _consumptionService.GetServicesConsumptionsAsync(selectedSubscription, Core.Models.Enums.PeriodType.Year, DateTime.Today, serviceItemsToFetch.Select(x => x.ServiceType), isCompareActive ? CompareDate : null), showConnectionAlert);

        // Entries flagged IsCompare are dropped. Each remaining entry becomes one point labelled
        // with RequestedDate in the current culture's format. A null ConsumptionValue becomes 0,
        // and ByServiceType holds that same value keyed by the entry's service type.
        if(consumptionsMonthly is not null)
            consumptionsMonthly_date = consumptionsMonthly.Where(x => !x.IsCompare).Select(x =>
                    new ChartItem
                    {
                        Label = x.RequestedDate.ToString(),
                        Value = (float)(x.ConsumptionValue ?? 0),
                        ByServiceType = new Dictionary<ServiceType, float>
                        {
                            { x.ServiceType, (float)(x.ConsumptionValue ?? 0) }
                        },
                        ValueUnit = x.Unit
                    }
                ).ToList();

        if(consumptionsLastMonth is not null)
            consumptionsLastMonth_date = consumptionsLastMonth.Where(x => !x.IsCompare).Select(x =>
                    new ChartItem
                    {
                        Label = x.RequestedDate.ToString(),
                        Value = (float)(x.ConsumptionValue ?? 0),
                        ByServiceType = new Dictionary<ServiceType, float>
                        {
                            { x.ServiceType, (float)(x.ConsumptionValue ?? 0) }
                        },
                        ValueUnit = x.Unit
                    }
                ).ToList();

        if(consumptionsLastYear is not null)
            consumptionsLastYear_date = consumptionsLastYear.Where(x => !x.IsCompare).Select(x =>
                    new ChartItem
                    {
                        Label = x.RequestedDate.ToString(),
                        Value = (float)(x.ConsumptionValue ?? 0),
                        ByServiceType = new Dictionary<ServiceType, float>
                        {
                            { x.ServiceType, (float)(x.ConsumptionValue ?? 0) }
                        },
                        ValueUnit = x.Unit
                    }
                ).ToList();

        // The three properties are replaced only after all three requests have finished; until
        // then, readers still see the previous lists.
        ConsumptionsMonthly_date = consumptionsMonthly_date;
        ConsumptionsLastMonth_date = consumptionsLastMonth_date;
        ConsumptionsLastYear_date = consumptionsLastYear_date;
    }

    /// <summary>
    /// Builds the hourly-price comparison widget and adds it to WidgetsTemp under the id
    /// savedhourpricewidget, where GetSubscriptionWidgets later picks it up by GroupId.
    /// </summary>
    public async Task FetchCompareElHourvariableWidgetData(SubscriptionItem selectedSubscription, bool showConnectionAlert = false)
    {
        try
        {
            // The range is the whole previous calendar month, from the first day to the day
            // DaysInMonth gives. Run in January, AddMonths(-1) also rolls the year back, so the
            // range is December of the prior year.
            var fromDate = new DateTime(DateTime.Now.AddMonths(-1).Year, DateTime.Now.AddMonths(-1).Month, 1);
            var toDate = new DateTime(DateTime.Now.AddMonths(-1).Year, DateTime.Now.AddMonths(-1).Month, DateTime.DaysInMonth(DateTime.Now.AddMonths(-1).Year, DateTime.Now.AddMonths(-1).Month));

            var compareElHourVariablePriceItem = await ExecuteRequestWithTryCatch(() => _consumptionElService.GetCompareHourVariableAsync(selectedSubscription.Services, selectedSubscription?.ElAreaCode, fromDate, toDate), showConnectionAlert);

            // A value widget needs both a non-null Compare and IsSatisfied. A null result, a null
            // Compare or an unsatisfied result all fall to the placeholder branch.
            if (compareElHourVariablePriceItem?.Compare is not null && compareElHourVariablePriceItem.IsSatisfied)
            {
                // An id listed in WidgetSettings gets no widget from any branch of this method.
                if (!WidgetSettings.Contains("savedhourpricewidget"))
                {
                    WidgetsTemp.Add(new WidgetItemViewModel
                    {
                        Id = "savedhourpricewidget",
                        GroupId = selectedSubscription.GroupId,
                        Value = compareElHourVariablePriceItem.Compare.ToString(),
                        Unit = "%",
                        Icon = Application.Current.Resources["PiggyBankIcon"].ToString(),
                        Color = compareElHourVariablePriceItem.Compare.Value > 0 ? Application.Current.WidgetGreenColor() : Application.Current.PrimaryColor(),
                        Text = "Timpris",
                        ShowValue = compareElHourVariablePriceItem.Compare.HasValue,
                        LabelTextColor = Application.Current.TextColor(),
                        IsVisible = true,
                        PageName = Core.Models.Enums.PageName.ConsumptionPage
                    });
                }
            }
            else
            {
                // The placeholder uses disabled colors and no value, but the same id, so it fills
                // the slot the value widget would take.
                if (!WidgetSettings.Contains("savedhourpricewidget"))
                {
                    WidgetsTemp.Add(new WidgetItemViewModel
                    {
                        Id = "savedhourpricewidget",
                        GroupId = selectedSubscription.GroupId,
                        Value = "",
                        Unit = "",
                        Icon = Application.Current.Resources["PiggyBankIcon"].ToString(),
                        Color = Application.Current.DisabledColor(),
                        Text = "Inväntar data för jämförelse.",
                        ShowValue = false,
                        LabelTextColor = Application.Current.DisabledColor(),
                        IsVisible = true,
                        PageName = Core.Models.Enums.PageName.ConsumptionPage
                    });
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception inside the try, including one thrown while building the value widget,
            // ends in the same placeholder plus a log entry.
            if (!WidgetSettings.Contains("savedhourpricewidget"))
            {
                WidgetsTemp.Add(new WidgetItemViewModel
                {
                    Id = "savedhourpricewidget",
                    GroupId = selectedSubscription.GroupId,
                    Value = "",
                    Unit = "",
                    Icon = Application.Current.Resources["PiggyBankIcon"].ToString(),
                    Color = Application.Current.DisabledColor(),
                    Text = "Inväntar data för jämförelse.",
                    ShowValue = false,
                    LabelTextColor = Application.Current.DisabledColor(),
                    IsVisible = true,
                    PageName = Core.Models.Enums.PageName.ConsumptionPage
                });
            }

            Logger.LogException(ex, this.GetType()?.Name);
        }
    }
}
