/*
 * Fetches the update interval with a GET to the setting endpoint and returns the deserialized
 * UpdateIntervalItem, with no caching or error handling of its own.
 */
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems.MapItems;
using System.Net.Http;
using System.Threading.Tasks;

namespace ObveDex.Core.Services
{
    public class SettingService : BaseService, ISettingService
    {
        public SettingService(IHttpClientFactory httpClientFactory) : base(httpClientFactory)
        {
        }

        public async Task<UpdateIntervalItem> GetUpdateIntervalAsync()
        {
            var updateInterval = await MakeRequestAsync<UpdateIntervalItem>(GetUrl($"/setting/operatinginfo"), HttpMethod.Get, null);
            return updateInterval;
        }
    }
}
