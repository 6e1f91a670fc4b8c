/*
 * Returns the service-disturbance notices that are active right now, reading first from local
 * storage and falling back to the server. GetDataAsync serves stored items only if at least one is
 * inside its show window; otherwise it fetches, maps and stores the full list before filtering.
 * FirstTitleAndNumberOfItemsAsync builds a one-line summary from that result.
 */
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models;
using ObveDex.Core.Models.Dtos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace ObveDex.Core.Services
{
    public class ServerDisturbancesService : BaseService, IServerDisturbanceService
    {
        public ServerDisturbancesService(IHttpClientFactory httpClientFactory) : base(httpClientFactory)
        {
        }

        public async Task<List<ServerDisturbanceItem>> GetDataAsync(string appVersion)
        {
            // Stored items are read under the same key that the save below writes to.
            var items = await StorageRepository.Current.LoadAsync<List<ServerDisturbanceItem>>("serverdisturbances");
            if (items != null && items.Count() > 0)
            {
                // Stored entries that exist but are all outside their window still fall through to
                // a fresh server request.
                var itmesToReturn = GetItemsToShowToday(items);
                if (itmesToReturn.Count() > 0)
                {
                    return itmesToReturn;
                }

            }

            // The app version goes into the query string.
            var response = await MakeRequestAsync<List<ServerDisturbanceDto>>(GetUrl($"/serverdisturbances?appver={appVersion}"), HttpMethod.Get, null);
            if (response != null)
            {
                var items2 = new List<ServerDisturbanceItem>(response.Select(x => Mapper.ToServerDisturbanceItem(x)));
                if (items2 != null && items2.Count() > 0)
                {
                    // The whole mapped list is saved, not just today's items, with a 20-minute
                    // TimeSpan.
                    await StorageRepository.Current.SaveAsync("serverdisturbances", items2, TimeSpan.FromMinutes(20));

                    var itmesToReturn = GetItemsToShowToday(items2);
                    if (itmesToReturn.Count() > 0)
                    {
                        return itmesToReturn;
                    }
                }
            }

            // Callers always get a list, empty when nothing applies.
            return new List<ServerDisturbanceItem>();
        }

        private List<ServerDisturbanceItem> GetItemsToShowToday(List<ServerDisturbanceItem> items)
        {
            // Remove all items which should not be shown
            var now = DateTime.Now;
            // Both bounds are inclusive and compared against local time.
            return items.Where(item => now >= item.ShowFrom && now <= item.ShowTo).ToList();
        }

        public async Task<string> FirstTitleAndNumberOfItemsAsync(string appVersion)
        {
            // Sorting by ShowFrom descending puts the most recently started notice first.
            var items = (await this.GetDataAsync(appVersion)).OrderByDescending(x => x.ShowFrom).ToList();
            var firstItem = items.FirstOrDefault();
            if (firstItem == null)
            {
                return string.Empty;
            }

            var titleInfo = firstItem.Title;
            // With three items and the newest titled "Outage", the result is "Outage (+2)"; a
            // single item gives just its title.
            var numberOfItemsInfo = items.Count > 1 ? $" (+{items.Count - 1})" : string.Empty;
            return $"{firstItem.Title}{numberOfItemsInfo}";
        }
    }
}
