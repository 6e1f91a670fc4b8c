/*
 * Stores and reads the app version string under the "AppVersionKey" entry in StorageRepository;
 * the getter returns the value SetAppVersion last saved.
 */
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace ObveDex.Core.Services
{
    public class AppSettingsService : BaseService, IAppSettingsService
    {
        private readonly ILoggerService loggerService;

        public AppSettingsService(
            ILoggerService loggerService,
            IHttpClientFactory httpClientFactory) : base(httpClientFactory)
        {
            this.loggerService = loggerService;
        }

        public async Task SetAppVersion(string versionNumber)
        {
            try
            {
                await StorageRepository.Current.SaveAsync("AppVersionKey", versionNumber);
            }
            catch (Exception)
            {
                // Rethrows with the stack trace kept, so a storage failure reaches the caller
                // unchanged.
                throw;
            }
        }

        public async Task<string> GetAppVersion()
        {
            try
            {
                var appVersion = await StorageRepository.Current.LoadAsync<string>("AppVersionKey");

                // Both a missing value and an empty one come back as "", so callers never get
                // null.
                if (string.IsNullOrEmpty(appVersion))
                {
                    return "";
                }

                return appVersion;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
