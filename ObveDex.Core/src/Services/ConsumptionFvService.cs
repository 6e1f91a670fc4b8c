/*
 * District heating consumption queries against the /ConsumptionFv endpoints at day, month and year
 * resolution. Each method loads the stored token, posts it with subscription, customer and date
 * fields as JSON, and maps every DTO to a ConsumptionItem. Unlike the electricity calls, these
 * send no utility or hour-measured flag. Only the months call filters the reply on the client.
 */
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos;
using System;

namespace ObveDex.Core.Services
{
    public class ConsumptionFvService : BaseService, IConsumptionFvService
    {
        public ConsumptionFvService(IHttpClientFactory httpClientFactory) : base(httpClientFactory)
        {
        }

        /// <summary>
        /// Daily points for one month, chosen by year and month, returned in reply order without
        /// filtering.
        /// </summary>
        public async Task<List<ConsumptionItem>> GetConsumptionFvDaysAsync(string subscriptionNr, string customerId, int year, int month)
        {
            var token = await SecureRepository.Current.LoadAsync<string>("Token");

            var credentials = new
            {
                dataSourceToken = token,
                subscriptionNr,
                customerId,
                year,
                month
            };

            var url = GetUrl("/ConsumptionFv/days");
            var consumptionFv = await MakeRequestAsync<List<ConsumptionDto>>(url, HttpMethod.Post, credentials, ParseType.JSON);
            var consumptionList = new List<ConsumptionItem>();

            foreach (var dto in consumptionFv)
            {
                var item = Mapper.ToConsumptionItem(dto);

                consumptionList.Add(item);
            }

            return consumptionList;
        }

        /// <summary>
        /// Monthly points for the given year.
        /// </summary>
        public async Task<List<ConsumptionItem>> GetConsumptionFvMonthsAsync(string subscriptionNr, string customerId, int year)
        {
            var token = await SecureRepository.Current.LoadAsync<string>("Token");

            var credentials = new
            {
                dataSourceToken = token,
                subscriptionNr,
                customerId,
                year
            };

            var url = GetUrl("/ConsumptionFv/months");
            var consumptionFv = await MakeRequestAsync<List<ConsumptionDto>>(url, HttpMethod.Post, credentials, ParseType.JSON);
            var consumptionList = new List<ConsumptionItem>();

            foreach (var dto in consumptionFv)
            {
                var item = Mapper.ToConsumptionItem(dto);

                // Keeps only items dated in the requested year: with year 2023, an item dated
                // December 2022 is dropped. The endpoint's reply can therefore hold months outside
                // that year without them reaching the caller.
                if (item.Date.Year == year)
                {
                    consumptionList.Add(item);
                }
            }

            return consumptionList;
        }

        /// <summary>
        /// Sends a year, but unlike the months call does no client-side filtering, so every year in
        /// the reply is returned.
        /// </summary>
        public async Task<List<ConsumptionItem>> GetConsumptionFvYearsAsync(string subscriptionNr, string customerId, int year)
        {
            var token = await SecureRepository.Current.LoadAsync<string>("Token");

            var credentials = new
            {
                dataSourceToken = token,
                subscriptionNr,
                customerId,
                year
            };

            var url = GetUrl("/ConsumptionFv/years");
            var consumptionFv = await MakeRequestAsync<List<ConsumptionDto>>(url, HttpMethod.Post, credentials, ParseType.JSON);
            var consumptionList = new List<ConsumptionItem>();

            foreach (var dto in consumptionFv)
            {
                // Uses the same mapper overload as the other two methods, so items look the same
                // at every resolution.
                var item = Mapper.ToConsumptionItem(dto);

                consumptionList.Add(item);
            }

            return consumptionList;
        }
    }
}
