/*
 * Electricity consumption queries against the /consumptionel endpoints. Each method loads the
 * stored token, posts it as dataSourceToken together with the query fields in a JSON body, and
 * maps the reply through Mapper. Four methods return consumption lists at hour, day, month and
 * year resolution; the narrower the resolution, the more date fields the request carries. The
 * fifth returns a single hourly variable price comparison. Nothing is cached: every call makes a
 * new request.
 */
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos;
using ObveDex.Core.Models.Enums;
using System;
using System.Linq;

namespace ObveDex.Core.Services
{
    public class ConsumptionElService : BaseService, IConsumptionElService
    {
        public ConsumptionElService(IHttpClientFactory httpClientFactory) : base(httpClientFactory)
        {
        }

        /// <summary>
        /// Sends all the services together with the area code and date range and returns one
        /// comparison object rather than a list.
        /// </summary>
        public async Task<CompareElHourVariablePriceItem> GetCompareHourVariableAsync(List<ServiceItem> serviceItems, string elAreaCode, DateTime startDate, DateTime endDate)
        {
            var token = await SecureRepository.Current.LoadAsync<string>("Token");

            var credentials = new
            {
                dataSourceToken = token,
                services = serviceItems.ToArray(),
                elAreaCode,
                startDate,
                endDate
            };

            var url = GetUrl("/consumptionel/comparehourvariable");
            var hourVariableDto = await MakeRequestAsync<CompareElHourVariablePriceDto>(url, HttpMethod.Post, credentials, ParseType.JSON);
            // A null reply gives a new empty item instead of null, so callers always get an object
            // back.
            var hourVariableItem = hourVariableDto != null ? Mapper.ToCompareElHourVariablePriceItem(hourVariableDto) : new CompareElHourVariablePriceItem();

            return hourVariableItem;
        }

        /// <summary>
        /// Hourly points for one day: only day is sent, and the server decides which hours fall in
        /// it.
        /// </summary>
        public async Task<List<ConsumptionItem>> GetConsumptionElHoursAsync(string subscriptionNr, UtilityType utility, DateTime day, string customerId, bool isHourMeasured)
        {
            var token = await SecureRepository.Current.LoadAsync<string>("Token");

            // The utility enum is sent as its integer value, not its name; the same holds in the
            // day, month and year methods.
            var credentials = new
            {
                dataSourceToken = token,
                utility = (int)utility,
                subscriptionNr,
                day,
                customerId,
                isHourMeasured
            };

            var url = GetUrl("/ConsumptionEl/hours");
            var consumptionEl = await MakeRequestAsync<List<ConsumptionElDto>>(url, HttpMethod.Post, credentials, ParseType.JSON);
            var consumptionList = new List<ConsumptionItem>();

            // One item is produced per DTO, in reply order; no filtering by date is done here.
            foreach (var dto in consumptionEl)
            {
                var item = Mapper.ToConsumptionItem(dto);

                consumptionList.Add(item);
            }

            return consumptionList;
        }

        /// <summary>
        /// Daily points for one calendar month, chosen by year and month; the body otherwise
        /// matches the hourly request.
        /// </summary>
        public async Task<List<ConsumptionItem>> GetConsumptionElDaysAsync(string subscriptionNr, UtilityType utility, int year, int month, string customerId, bool isHourMeasured)
        {
            var token = await SecureRepository.Current.LoadAsync<string>("Token");

            var credentials = new
            {
                dataSourceToken = token,
                utility = (int)utility,
                subscriptionNr,
                year,
                month,
                customerId,
                isHourMeasured
            };

            var url = GetUrl("/ConsumptionEl/days");
            // Uses the same DTO and mapper as the hourly method, so the resulting items have the
            // same shape at every resolution.
            var consumptionEl = await MakeRequestAsync<List<ConsumptionElDto>>(url, HttpMethod.Post, credentials, ParseType.JSON);
            var consumptionList = new List<ConsumptionItem>();

            foreach (var dto in consumptionEl)
            {
                var item = Mapper.ToConsumptionItem(dto);

                consumptionList.Add(item);
            }

            return consumptionList;
        }

        /// <summary>
        /// Monthly points for one year; unlike the district heating months call, items are not
        /// filtered by year on the client.
        /// </summary>
        public async Task<List<ConsumptionItem>> GetConsumptionElMonthsAsync(string subscriptionNr, UtilityType utility, int year, string customerId, bool isHourMeasured)
        {
            var token = await SecureRepository.Current.LoadAsync<string>("Token");

            var credentials = new
            {
                dataSourceToken = token,
                utility = (int)utility,
                subscriptionNr,
                year,
                customerId,
                isHourMeasured
            };

            var url = GetUrl("/ConsumptionEl/months");
            var consumptionEl = await MakeRequestAsync<List<ConsumptionElDto>>(url, HttpMethod.Post, credentials, ParseType.JSON);

            var consumptionList = new List<ConsumptionItem>();

            foreach (var dto in consumptionEl)
            {
                var item = Mapper.ToConsumptionItem(dto);

                consumptionList.Add(item);
            }

            return consumptionList;
        }

        /// <summary>
        /// Yearly points across all available years: no date field is sent, only subscription,
        /// customer, utility and the hour-measured flag.
        /// </summary>
        public async Task<List<ConsumptionItem>> GetConsumptionElYearsAsync(string subscriptionNr, UtilityType utility, string customerId, bool isHourMeasured)
        {
            var token = await SecureRepository.Current.LoadAsync<string>("Token");

            var credentials = new
            {
                dataSourceToken = token,
                utility = (int)utility,
                subscriptionNr,
                customerId,
                isHourMeasured
            };

            var url = GetUrl("/ConsumptionEl/years");
            var consumptionEl = await MakeRequestAsync<List<ConsumptionElDto>>(url, HttpMethod.Post, credentials, ParseType.JSON);

            var consumptionList = new List<ConsumptionItem>();

            foreach (var dto in consumptionEl)
            {
                var item = Mapper.ToConsumptionItem(dto);

                consumptionList.Add(item);
            }

            return consumptionList;
        }
    }
}
