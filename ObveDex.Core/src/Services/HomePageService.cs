/*
 * Persists per-facility widget choices and widget order in StorageRepository, and raises events
 * that tell listeners to refresh. Settings keys are a fixed prefix followed by the facility id, so
 * reads and writes must use the same id.
 */
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.AppItems.SmartControlItems;

namespace ObveDex.Core.Services;
public class HomePageService : BaseService, IHomePageService
{
    /// <summary>
    /// Raised by UpdateAllData with a new, empty DeviceItem, so listeners should treat it as a
    /// signal rather than read data from the argument.
    /// </summary>
    public event EventHandler<DeviceItem> AllDataChanged;
    public event EventHandler<bool> WidgetSettingsChanged;
    public bool ShowForecastDate { get; set; } = false;

    private readonly ILoggerService loggerService;

    public HomePageService(ILoggerService loggerService, IHttpClientFactory httpClientFactory) : base(httpClientFactory)
    {
        this.loggerService = loggerService;
    }

    public async Task SetWidgetSettings(List<string> settings, string facilityId)
    {
        try
        {
            // For facility id "42" the key is "WidgetSettings42"; order settings use a separate
            // prefix, so the two lists are stored independently.
            await StorageRepository.Current.SaveAsync(key: $"WidgetSettings{facilityId}", value: settings);
        }
        catch (Exception)
        {
            throw;
        }
    }

    public async Task SetWidgetOrderSettings(List<string> settings, string facilityId)
    {
        try
        {
            await StorageRepository.Current.SaveAsync(key: $"WidgetOrderSettings{facilityId}", value: settings);
        }
        catch (Exception)
        {
            throw;
        }
    }

    public async Task<List<string>> GetWidgetSettings(string facilityId)
    {
        try
        {
            var settings = await StorageRepository.Current.LoadAsync<List<string>>(key: $"WidgetSettings{facilityId}");
            if (settings == null)
            {
                // A facility with nothing saved yields an empty list, so callers can enumerate the
                // result without a null check.
                return [];
            }
            return settings;
        }
        catch (Exception)
        {
            throw;
        }
    }

    public async Task<List<string>> GetWidgetOrderSettings(string facilityId)
    {
        try
        {
            var settings = await StorageRepository.Current.LoadAsync<List<string>>(key: $"WidgetOrderSettings{facilityId}");
            // Unlike GetWidgetSettings, no empty-list fallback is applied; the loaded value is
            // returned as it comes.
            return settings;
        }
        catch (Exception)
        {
            throw;
        }
    }

    public void UpdateAllData()
    {
        AllDataChanged?.Invoke(this, new DeviceItem());
    }

    public void UpdateHomePageData()
    {
        WidgetSettingsChanged?.Invoke(this, true);
    }
}
