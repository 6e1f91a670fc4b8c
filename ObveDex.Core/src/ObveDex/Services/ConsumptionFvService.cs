/*
 * Fetches monthly, yearly or multi-year consumption readings for one subscription from the API
 * service and turns them into a date-sorted list of ConsumptionItem. All three methods follow the
 * same path. They build a RequestMinHourDay with a fixed service type and utility code, send it
 * through IApiService.GetConsumptionMinHourDay, and map each result row to an item. The return
 * value tells callers what happened: null means the response was null or something threw, and an
 * empty list means the API answered but had no rows.
 */
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Enums;
using ObveDex.Enums;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Models.ApiModels.Consumption;
using ObveDex.Models.Apiwrappers.Requests;

namespace ObveDex.Services
{
    public class ConsumptionFvService : IConsumptionFvService
    {
        private readonly IApiService apiService;
        public ConsumptionFvService(IApiService apiService)
        {
            this.apiService = apiService;
        }
        /// <summary>
        /// Requests day-level readings covering one calendar month and returns one item per
        /// returned row, ordered by date.
        /// </summary>
        public async Task<List<ConsumptionItem>> GetConsumptionFvDaysAsync(string subscriptionNr, string customerId, int year, int month)
        {
            try
            {
                // For month 2 of a leap year, the start is day 1 at 00:00 and the end is day 29 at
                // 00:00, since going one month forward and one day back lands on the last day of
                // the requested month.
                DateTime startDate = new DateTime(year, month, 1, 0, 0, 0);
                DateTime endDate = startDate.AddMonths(1).AddDays(-1);

                var request = new RequestMinHourDay()
                {
                    CustomerID = customerId,
                    AggregationLevel = AggregationLevel.Day,
                    ServiceTypesList = new List<int>() { (int)ServiceType.Fjarrvarme },
                    SubscriptionNumber = subscriptionNr,
                    UtilityCompanyCode = (int)UtilityType.Lannoza,

                    StartDateTime = startDate.ToString("yyyy-MM-dd HH:mm:ss"),
                    EndDateTime = endDate.ToString("yyyy-MM-dd HH:mm:ss")
                };

                var response = await apiService.GetConsumptionMinHourDay(request);

                // A null response becomes null rather than an empty list, so callers can tell a
                // failed call apart from a period without data.
                if (response == null) return null;
                if (response.Results == null || response.Results.Count == 0)
                {
                    // The toast naming the requested year and month is shown only while the device
                    // reports internet access; the empty list is returned either way.
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                        await Toast.Make($"Ingen förbrukning funnen för {year}-{month}. Vänligen testa tidigare datum.", CommunityToolkit.Maui.Core.ToastDuration.Long).Show();

                    return new List<ConsumptionItem>();
                }
                var returnItems = new List<ConsumptionItem>();
                foreach (var responseFvConsumption in response.Results)
                {
                    // The row's date text, hour and minute are joined and parsed with the HH
                    // pattern, so the hour must arrive as two digits (07, not 7). Any row that
                    // does not parse throws, which makes the whole call return null.
                    var date = DateTime.ParseExact($"{responseFvConsumption.ReadingDateTime} {responseFvConsumption.ReadingHour}:{responseFvConsumption.ReadingMinute}:00", "yyyy-MM-dd HH:mm:ss", null);

                    // Missing readings are stored as 0, so a zero value here cannot be told apart
                    // from an absent one.
                    var consumptionItem = new ConsumptionItem()
                    {
                        Date = date,
                        ValueBetweenDates = responseFvConsumption.Value ?? 0,
                        ValueBegin = responseFvConsumption.ReadingBegin ?? 0,
                        ValueEnd = responseFvConsumption.ReadingValue ?? 0,
                    };
                    returnItems.Add(consumptionItem);
                }
                // Results are sorted by the parsed timestamp because the API row order is not
                // relied on.
                return returnItems.OrderBy(x => x.Date).ToList();
            }
            catch (Exception ex)
            {
                // Every exception, including parse failures and invalid year or month arguments,
                // is printed and turned into null.
                ex.Print();
                return null;
            }
        }

        /// <summary>
        /// Requests month-level readings for the whole of one year; the mapping, empty handling and
        /// error handling are the same as in the day method.
        /// </summary>
        public async Task<List<ConsumptionItem>> GetConsumptionFvMonthsAsync(string subscriptionNr, string customerId, int year)
        {
            try
            {
                DateTime startDate = new DateTime(year, 1, 1, 0, 0, 0);
                // Going one year forward and one day back gives the last day of the year, so the
                // range runs from day 1 of month 1 to day 31 of month 12 at 00:00.
                DateTime endDate = startDate.AddYears(1).AddDays(-1);

                var request = new RequestMinHourDay()
                {
                    CustomerID = customerId,
                    AggregationLevel = AggregationLevel.Month,
                    ServiceTypesList = new List<int>() { (int)ServiceType.Fjarrvarme },
                    SubscriptionNumber = subscriptionNr,
                    UtilityCompanyCode = (int)UtilityType.Lannoza,

                    StartDateTime = startDate.ToString("yyyy-MM-dd HH:mm:ss"),
                    EndDateTime = endDate.ToString("yyyy-MM-dd HH:mm:ss")
                };

                var response = await apiService.GetConsumptionMinHourDay(request);

                if (response == null) return null;
                if (response.Results == null || response.Results.Count == 0)
                {
                    if(Connectivity.NetworkAccess == NetworkAccess.Internet)
                        await Toast.Make($"Ingen förbrukning funnen för {year}. Vänligen testa tidigare datum.", CommunityToolkit.Maui.Core.ToastDuration.Long).Show();

                    return new List<ConsumptionItem>();
                }
                var returnItems = new List<ConsumptionItem>();
                foreach (var responseFvConsumption in response.Results)
                {
                    var date = DateTime.ParseExact($"{responseFvConsumption.ReadingDateTime} {responseFvConsumption.ReadingHour}:{responseFvConsumption.ReadingMinute}:00", "yyyy-MM-dd HH:mm:ss", null);

                    var consumptionItem = new ConsumptionItem()
                    {
                        Date = date,
                        ValueBetweenDates = responseFvConsumption.Value ?? 0,
                        ValueBegin = responseFvConsumption.ReadingBegin ?? 0,
                        ValueEnd = responseFvConsumption.ReadingValue ?? 0,
                    };
                    returnItems.Add(consumptionItem);
                }
                return returnItems.OrderBy(x => x.Date).ToList();
            }
            catch (Exception ex)
            {
                ex.Print();
                return null;
            }
        }

        /// <summary>
        /// Requests year-level readings. The year is used only to build the request range and the
        /// toast text, and rows are mapped the same way as in the other two methods.
        /// </summary>
        public async Task<List<ConsumptionItem>> GetConsumptionFvYearsAsync(string subscriptionNr, string customerId, int year)
        {
            try
            {
                // The bounds are written directly as text, running from 01:00 on the first day of
                // the year to 00:00 on the first day of the next year. A year of 2023, for
                // example, becomes 2023-01-01 01:00:00 to 2024-01-01 00:00:00.
                var request = new RequestMinHourDay()
                {
                    CustomerID = customerId,
                    AggregationLevel = AggregationLevel.Year,
                    ServiceTypesList = new List<int>() { (int)ServiceType.Fjarrvarme },
                    SubscriptionNumber = subscriptionNr,
                    UtilityCompanyCode = (int)UtilityType.Lannoza,

                    StartDateTime = $"{year}-01-01 01:00:00",
                    EndDateTime = $"{year + 1}-01-01 00:00:00"
                };

                var response = await apiService.GetConsumptionMinHourDay(request);

                if (response == null) return null;
                if (response.Results == null || response.Results.Count == 0)
                {
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                        await Toast.Make($"Ingen förbrukning funnen för {year}. Vänligen testa tidigare datum.", CommunityToolkit.Maui.Core.ToastDuration.Long).Show();

                    return new List<ConsumptionItem>();
                }
                var returnItems = new List<ConsumptionItem>();
                foreach (var responseFvConsumption in response.Results)
                {
                    var date = DateTime.ParseExact($"{responseFvConsumption.ReadingDateTime} {responseFvConsumption.ReadingHour}:{responseFvConsumption.ReadingMinute}:00", "yyyy-MM-dd HH:mm:ss", null);

                    var consumptionItem = new ConsumptionItem()
                    {
                        Date = date,
                        ValueBetweenDates = responseFvConsumption.Value ?? 0,
                        ValueBegin = responseFvConsumption.ReadingBegin ?? 0,
                        ValueEnd = responseFvConsumption.ReadingValue ?? 0,
                    };
                    returnItems.Add(consumptionItem);
                }
                return returnItems.OrderBy(x => x.Date).ToList();
            }
            catch (Exception ex)
            {
                ex.Print();
                return null;
            }
        }
    }
}
