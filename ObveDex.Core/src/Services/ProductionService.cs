/*
 * Electricity production figures are fetched from the server at four resolutions: hours of a day,
 * days of a month, months of a year, and years. Each method loads the stored token and posts it to
 * one "/Production/..." endpoint. The body also carries the subscription number, the utility as an
 * integer and the customer id, plus the period fields for that resolution. Each returned
 * ConsumptionElDto is then mapped through Mapper into a ConsumptionItem.
 */
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Services
{
    public class ProductionService : BaseService, IProductionService
    {
        #region Constructor

        public ProductionService(IHttpClientFactory httpClientFactory) : base(httpClientFactory) { }

        #endregion

        /// <summary>
        /// Posts year and month to "/Production/days"; for example, year 2023 and month 5 ask for
        /// the days of that month.
        /// </summary>
        public async Task<List<ConsumptionItem>> GetProductionElDays(string subscriptionNr, UtilityType utility, string customerId, int year, int month)
        {
            var token = await SecureRepository.Current.LoadAsync<string>("Token");
            // The utility enum is sent as its integer value, and the property names form the JSON
            // body.
            var credentials = new { Token = token, SubscriptionNr = subscriptionNr, Utility = (int)utility, CustomerId = customerId, Year = year, Month = month };
            var production = await MakeRequestAsync<List<ConsumptionElDto>>(GetUrl("/Production/days"), HttpMethod.Post, credentials);

            List<ConsumptionItem> consumptionList = new();
            // Each DTO is mapped one to one in server order, so the result has the same length as
            // the response.
            foreach(var dto in production) {
                var item = Mapper.ToConsumptionItem(dto);
                consumptionList.Add(item);
            }
            return consumptionList;
        }

        /// <summary>
        /// Posts the whole DateTime as Day; the server is asked for the hours of that day.
        /// </summary>
        public async Task<List<ConsumptionItem>> GetProductionElHours(string subscriptionNr, UtilityType utility, string customerId, DateTime day)
        {
            var token = await SecureRepository.Current.LoadAsync<string>("Token");
            var credentials = new { Token = token, SubscriptionNr = subscriptionNr, Utility = (int)utility, CustomerId = customerId, Day = day };
            var production = await MakeRequestAsync<List<ConsumptionElDto>>(GetUrl("/Production/hours"), HttpMethod.Post, credentials);

            List<ConsumptionItem> consumptionList = new();
            // The mapping matches the other resolutions, so callers get one item type whatever the
            // period.
            foreach (var dto in production) {
                var item = Mapper.ToConsumptionItem(dto);
                consumptionList.Add(item);
            }
            return consumptionList;
        }

        /// <summary>
        /// Only the year is sent; the server is asked for the months of that year.
        /// </summary>
        public async Task<List<ConsumptionItem>> GetProductionElMonths(string subscriptionNr, UtilityType utility, string customerId, int year)
        {
            var token = await SecureRepository.Current.LoadAsync<string>("Token");
            var credentials = new { Token = token, SubscriptionNr = subscriptionNr, Utility = (int)utility, CustomerId = customerId, Year = year };
            var production = await MakeRequestAsync<List<ConsumptionElDto>>(GetUrl("/Production/months"), HttpMethod.Post, credentials);

            List<ConsumptionItem> consumptionList = new();
            foreach (var dto in production) {
                var item = Mapper.ToConsumptionItem(dto);
                consumptionList.Add(item);
            }
            return consumptionList;
        }

        /// <summary>
        /// No period fields are sent; the endpoint alone selects yearly figures.
        /// </summary>
        public async Task<List<ConsumptionItem>> GetProductionElYears(string subscriptionNr, UtilityType utility, string customerId)
        {
            var token = await SecureRepository.Current.LoadAsync<string>("Token");
            var credentials = new { Token = token, SubscriptionNr = subscriptionNr, Utility = (int)utility, CustomerId = customerId };
            var production = await MakeRequestAsync<List<ConsumptionElDto>>(GetUrl("/Production/years"), HttpMethod.Post, credentials);

            List<ConsumptionItem> consumptionList = new();
            // An empty response gives an empty list.
            foreach (var dto in production) {
                var item = Mapper.ToConsumptionItem(dto);
                consumptionList.Add(item);
            }
            return consumptionList;
        }
    }
}
