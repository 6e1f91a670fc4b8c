/*
 * Fetches a subscription's agreements from the /Agreement/allv2 endpoint and keeps them in
 * MemoryRepository. SyncAgreementsAsync is the only writer: it caches each agreement under its id
 * plus title, and the whole list under subscription number plus "agreements". GetAgreementsAsync
 * reads that list and syncs when it is absent, empty or a refresh is forced. GetAgreementAsync
 * only reads the cache, so it finds an agreement only after a sync has stored it.
 */
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos;
using System;
using System.Linq;

namespace ObveDex.Core.Services
{
    public class AgreementService : BaseService, IAgreementService
    {
        public AgreementService(IHttpClientFactory httpClientFactory) : base(httpClientFactory)
        {
        }

        /// <summary>
        /// Looks up id + title, the same key SyncAgreementsAsync writes; a miss throws
        /// NullReferenceException, not a null return.
        /// </summary>
        public async Task<AgreementItem> GetAgreementAsync(string id, string title)
        {
            var agreement = await MemoryRepository.Current.LoadAsync<AgreementItem>(id + title);

            if (agreement == null)
            {
                throw new NullReferenceException();
            }

            return agreement;
        }

        public async Task<List<AgreementItem>> GetAgreementsAsync(List<ServiceItem> serviceItems, bool requestForCacheRefresh = false)
        {
            // The key comes from the first service's subscription number, e.g. "123" gives
            // "123agreements"; an empty list gives just "agreements".
            var cacheKey = serviceItems.FirstOrDefault()?.SubscriptionNr + "agreements";
            var agreements = await MemoryRepository.Current.LoadAsync<List<AgreementItem>>(cacheKey);

            // An empty cached list counts as a miss, the same as a null one.
            if (agreements is null or { Count: 0 } || requestForCacheRefresh)
            {
                await SyncAgreementsAsync(serviceItems);
                // Reads the list back from the cache after the sync rather than taking a return
                // value, because SyncAgreementsAsync returns nothing.
                agreements = await MemoryRepository.Current.LoadAsync<List<AgreementItem>>(cacheKey);
            }

            return agreements;
        }

        public async Task SyncAgreementsAsync(List<ServiceItem> serviceItems)
        {
            var cacheKey = serviceItems.FirstOrDefault()?.SubscriptionNr + "agreements";
            // The stored token is sent in the request body as dataSourceToken; all services are
            // sent together in one call.
            var token = await SecureRepository.Current.LoadAsync<string>("Token");
            var creds = new
            {
                dataSourceToken = token,
                services = serviceItems.ToArray()
            };

            var url = GetUrl("/Agreement/allv2");
            var agreementDtos = await MakeRequestAsync<List<AgreementDto>>(url, HttpMethod.Post, creds, ParseType.JSON);
            var agreements = new List<AgreementItem>();

            foreach (var dto in agreementDtos)
            {
                var item = Mapper.ToAgreementItem(dto);

                agreements.Add(item);

                // Caching each item here is what lets GetAgreementAsync find it later by id and
                // title.
                await MemoryRepository.Current.SaveAsync(item.AgreementId + item.Title, item);
            }

            await MemoryRepository.Current.SaveAsync(cacheKey, agreements, 1);
        }
    }
}
