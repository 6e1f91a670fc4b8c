/*
 * Wraps the smart-insights HTTP endpoints for an electricity subscription. Most request methods
 * load the stored token, take the first service item whose subscription type is EL, post an
 * anonymous credentials object through MakeRequestAsync and map the returned DTO to an app item.
 * Energy advice is cached in the storage entry "SIEnergyAdviceItems" for all subscriptions, told
 * apart by a "{subscriptionNr}_" SeenId prefix, while seen flags are kept in the database.
 * GetEnergyAdvisorAsync reads that cache and calls SyncEnergyAdviceItemsAsync only when it holds
 * nothing for the subscription. Syncs are throttled by a per-subscription timestamp map and one
 * busy flag shared by all subscriptions.
 */
using System.Globalization;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.AppItems.SmartInsightsItems;
using ObveDex.Core.Models.Dtos;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Services;

public class SmartInsightsService : BaseService, ISmartInsightsService
{
    /// <summary>
    /// Used both as the minimum number of minutes between two syncs of one subscription and as the
    /// third argument to SaveAsync for the advice cache.
    /// </summary>
    private const int RefreshEnergyAdviceItemsInterval = 1;

    /// <summary>
    /// UTC time of the last completed sync per subscription. A missing key reads as
    /// default(DateTime), so the first sync of a subscription always passes the throttle.
    /// </summary>
    private Dictionary<string, DateTime> _lastFetchEnergyAdviceItemsTimestampList = new Dictionary<string, DateTime>();
    /// <summary>
    /// Shared by every subscription: while one sync runs, a sync call for any subscription returns
    /// at once without fetching.
    /// </summary>
    private bool _isFetchingEnergyAdviceItems = false;

    /// <summary>
    /// Raised only by UpdateSmartInsightsData.
    /// </summary>
    public event EventHandler<HomeProfileItem>? SmartInsightsChanged;

    public SmartInsightsService(IHttpClientFactory httpClientFactory) : base(httpClientFactory) { }

    #region HomeProfile

    public async Task<int?> CompletionHomeProfileAsync(List<ServiceItem> serviceItems)
    {
        var token = await SecureRepository.Current.LoadAsync<string>("Token");
        // With no EL service item the subscription number is null, and the request is still sent.
        var credentials = new { Token = token, SubscriptionNr = serviceItems.FirstOrDefault(x => x.SubscriptionType.Equals(SubscrType.EL))?.SubscriptionNr };

        var httpCode = await MakeRequestAsync<int?>(
            url: GetUrl("/smartinsights/completionhomeprofile"),
            httpMethod: HttpMethod.Post,
            credentials,
            ParseType.JSON);

        return httpCode;
    }

    /// <summary>
    /// Converts the item to a DTO for the request body and converts the response back, returning
    /// null when the response parses to null.
    /// </summary>
    public async Task<HomeProfileItem?> UpdateHomeProfileAsync(List<ServiceItem> serviceItems, HomeProfileItem homeProfileItem)
    {
        var token = await SecureRepository.Current.LoadAsync<string>("Token");
        var homeProfileDto = SmartInsightsMapper.ToHomeProfileDto(homeProfileItem);
        var credentials = new { Token = token, SubscriptionNr = serviceItems.FirstOrDefault(x => x.SubscriptionType.Equals(SubscrType.EL))?.SubscriptionNr, HomeProfile = homeProfileDto };

        var updatedHomeProfileDto = await MakeRequestAsync<HomeProfileDto>(
            url: GetUrl("/smartinsights/updatehomeprofile"),
            httpMethod: HttpMethod.Post,
            credentials,
            ParseType.JSON);

        var updatedHomeProfileItem = updatedHomeProfileDto is not null
            ? SmartInsightsMapper.ToHomeProfileItem(updatedHomeProfileDto)
            : null;

        return updatedHomeProfileItem;
    }

    public async Task<HomeProfileItem?> GetHomeProfileAsync(List<ServiceItem> serviceItems) 
    {
        var token = await SecureRepository.Current.LoadAsync<string>("Token");
        var credentials = new { Token = token, SubscriptionNr = serviceItems.FirstOrDefault(x => x.SubscriptionType.Equals(SubscrType.EL))?.SubscriptionNr };

        var homeProfileDto = await MakeRequestAsync<HomeProfileDto>(
            url: GetUrl("/smartinsights/homeprofile"),
            httpMethod: HttpMethod.Post,
            credentials,
            ParseType.JSON);

        // The response is handed to the mapper without a null check, so a null response reaches
        // ToHomeProfileItem as is.
        var homeProfileItem = SmartInsightsMapper.ToHomeProfileItem(homeProfileDto);

        return homeProfileItem;
    }

    public async Task<List<EnergyCategoryItem>?> GetEnergyCategoriesAsync(List<ServiceItem> serviceItems, DateTime fromDate, DateTime toDate)
    {
        var token = await SecureRepository.Current.LoadAsync<string>("Token");
        var credentials = new
        {
            Token = token,
            SubscriptionNr = serviceItems.FirstOrDefault(x => x.SubscriptionType.Equals(SubscrType.EL))?.SubscriptionNr,
            FromDate = fromDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            ToDate = toDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
        };

        var categoriesDtos = await MakeRequestAsync<EnergyUsageCategoriesDto>(
            url: GetUrl("/smartinsights/energyusagecategories"),
            httpMethod: HttpMethod.Post,
            credentials,
            ParseType.JSON);

        if (categoriesDtos is not null)
        {
            var categories = SmartInsightsMapper.ToCategoriesItem(categoriesDtos);

            // Only the Categories list of the mapped item is returned; a null response gives null.
            return categories.Categories;
        }

        return null;
    }

    public async Task<CompareForecastSimilarHomeItem?> GetCompareForecastSimilarHomeAsync(List<ServiceItem> serviceItems, DateTime fromDate, DateTime toDate)
    {
        var token = await SecureRepository.Current.LoadAsync<string>("Token");
        var credentials = new
        {
            Token = token,
            SubscriptionNr = serviceItems.FirstOrDefault(x => x.SubscriptionType.Equals(SubscrType.EL))?.SubscriptionNr,
            FromDate = fromDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            ToDate = toDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
        };

        var dto = await MakeRequestAsync<CompareForecastSimilarHomeDto>(
            url: GetUrl("/smartinsights/compforecastsimilarhomes"),
            httpMethod: HttpMethod.Post,
            credentials,
            ParseType.JSON);

        if (dto is not null)
        {
            return SmartInsightsMapper.ToCompareForecastSimilarHomeItem(dto);
        }

        return null;
    }
    #endregion

    #region EnergyAdviceItem

    /// <summary>
    /// Posts the status change, then copies the returned status fields into the matching entry of
    /// the cached advice list.
    /// </summary>
    public async Task<EnergyAdviceItem?> UpdateEnergyAdviceAsync(List<ServiceItem> serviceItems, string adviceId, EnergyAdviceStatus adviceStatus)
    {
        var token = await SecureRepository.Current.LoadAsync<string>("Token");
        var subscriptionNr = serviceItems.FirstOrDefault(x => x.SubscriptionType.Equals(SubscrType.EL))?.SubscriptionNr;
        var credentials = new
        {
            Token = token,
            SubscriptionNr = subscriptionNr,
            AdviceId = adviceId,
            AdviceStatus = adviceStatus
        };

        var updatedAdviceDto = await MakeRequestAsync<EnergyAdviceDto>(
            url: GetUrl("/smartinsights/updateenergyadvice"),
            httpMethod: HttpMethod.Post,
            credentials,
            ParseType.JSON);

        // The subscription number goes to the mapper together with the DTO, and the SeenId of the
        // result is what the cached entries are compared against below.
        var updatedEnergyAdviceItem = updatedAdviceDto is not null
            ? SmartInsightsMapper.ToEnergyAdviceItem(updatedAdviceDto, subscriptionNr)
            : null;

        // The cache must be read before the delete below, or its contents would be lost. If it is
        // empty or missing it is not saved again, so the storage stays cleared.
        var loadedItems = await StorageRepository.Current.LoadAsync<IEnumerable<EnergyAdviceItem>>("SIEnergyAdviceItems");
        await StorageRepository.Current.DeleteAllAsync<EnergyAdviceItem>(); // Delete "all"
        if (loadedItems?.Any() ?? false)
        {
            var items = loadedItems.ToList();

#pragma warning disable S3267 // Not converted to LINQ
            foreach (var item in items)
            {
                // Only the first entry with an equal SeenId is changed. When the response was null
                // nothing matches, but the list is still saved back.
                if (updatedEnergyAdviceItem is not null && item.SeenId.Equals(updatedEnergyAdviceItem.SeenId))
                {
                    item.Status = updatedEnergyAdviceItem.Status;
                    item.ActivatedAt = updatedEnergyAdviceItem.ActivatedAt;
                    item.UpdatedStatusAt = updatedEnergyAdviceItem.UpdatedStatusAt;
                    break;
                }
            }
#pragma warning restore S3267

            await StorageRepository.Current.SaveAsync("SIEnergyAdviceItems", items, RefreshEnergyAdviceItemsInterval);
        }

        return updatedEnergyAdviceItem;
    }

    /// <summary>
    /// Goes to the network only when nothing is cached for the subscription. If the sync is skipped
    /// because another sync is running or this subscription was fetched less than a minute ago, the
    /// reload returns the same empty list.
    /// </summary>
    public async Task<List<EnergyAdviceItem>?> GetEnergyAdvisorAsync(List<ServiceItem> serviceItems)
    {
        var subscriptionNr = serviceItems.FirstOrDefault(x => x.SubscriptionType.Equals(SubscrType.EL))?.SubscriptionNr;
        var advices = await LoadEnergyAdviceItemsAsync(subscriptionNr);
        if (advices is null || !advices.Any())
        {
            await SyncEnergyAdviceItemsAsync(subscriptionNr);
            advices = await LoadEnergyAdviceItemsAsync(subscriptionNr);
        }

        return advices;
    }

    /// <summary>
    /// Never returns null: either an empty list, the cached items as they are, or the cached items
    /// converted with the seen ids.
    /// </summary>
    public async Task<List<EnergyAdviceItem>?> LoadEnergyAdviceItemsAsync(string subscriptionNr)
    {
        var energyAdviceItems = await StorageRepository.Current.LoadAsync<List<EnergyAdviceItem>>("SIEnergyAdviceItems");
        // The trailing underscore keeps subscriptions apart: for subscription "123", the SeenId
        // "123_7" matches but "1234_7" does not.
        var energyAdviceItemsBySubcriptionNr = energyAdviceItems?.Where(x => x.SeenId.StartsWith($"{subscriptionNr}_"))?.ToList();
        if (energyAdviceItemsBySubcriptionNr is null || !energyAdviceItemsBySubcriptionNr.Any())
        {
            return [];
        }
        // Seen markers written by MarkEnergyAdviceItemAsSeen are read back here and filtered by
        // the same prefix.
        var alreadySeenEnergyAdviceItems = await DatabaseRepository.Current.LoadAllAsync<EnergyAdviceItem>();
        var alreadySeenEnergyAdviceItemsBySubscriptionNr = alreadySeenEnergyAdviceItems?.Where(x => x.SeenId.StartsWith($"{subscriptionNr}_"))?.ToList();
        if (alreadySeenEnergyAdviceItemsBySubscriptionNr is null || !alreadySeenEnergyAdviceItemsBySubscriptionNr.Any())
        {
            return energyAdviceItemsBySubcriptionNr;
        }

        var seenIds = alreadySeenEnergyAdviceItemsBySubscriptionNr?.Select(x => x.SeenId) ?? new List<string>();
        // Each cached item is passed, together with the seen ids of this subscription, to
        // ToEnergyAdviceItem.
        return energyAdviceItemsBySubcriptionNr.Select(x => x.ToEnergyAdviceItem(seenIds)).ToList();
    }

    public async Task SyncEnergyAdviceItemsAsync(string subscriptionNr)
    {
        // A null subscription number makes the call a no-op.
        if (!_isFetchingEnergyAdviceItems && subscriptionNr is not null)
        {
            var now = DateTime.UtcNow;
            var lastUpdate = _lastFetchEnergyAdviceItemsTimestampList.ContainsKey(subscriptionNr) ? _lastFetchEnergyAdviceItemsTimestampList[subscriptionNr] : default;

            // For example, a sync 30 seconds ago gives 0.5 minutes, which is below 1, so the fetch
            // is skipped.
            if ((now - lastUpdate).TotalMinutes >= RefreshEnergyAdviceItemsInterval)
            {
                _isFetchingEnergyAdviceItems = true;
                try
                {
                    var token = await SecureRepository.Current.LoadAsync<string>("Token");
                    var credentials = new { Token = token, SubscriptionNr = subscriptionNr };

                    var energyAdvisorDto = await MakeRequestAsync<EnergyAdvisorDto>(
                        url: GetUrl("/smartinsights/energyadvisor"),
                        httpMethod: HttpMethod.Post,
                        credentials,
                        ParseType.JSON);

                    // A null DTO or a null Advices list yields an empty list, which then replaces
                    // this subscription's cached advice.
                    var fetchedEnergyAdviceItems = new List<EnergyAdviceItem>(energyAdvisorDto?.Advices?.Select(x => x.ToEnergyAdviceItem(subscriptionNr)) ?? []);
                    var loadedItems = await StorageRepository.Current.LoadAsync<List<EnergyAdviceItem>>("SIEnergyAdviceItems");
                    await StorageRepository.Current.DeleteAllAsync<EnergyAdviceItem>(); // Delete "all"
                    if (loadedItems?.Any() ?? false)
                    {
                        // Entries of other subscriptions are carried over, while this
                        // subscription's old entries are dropped in favour of the fetched ones.
                        fetchedEnergyAdviceItems.AddRange(loadedItems.Where(item => !item.SeenId.StartsWith($"{subscriptionNr}_")));
                    }

                    await StorageRepository.Current.SaveAsync("SIEnergyAdviceItems", fetchedEnergyAdviceItems, RefreshEnergyAdviceItemsInterval);

                    // Set only after the save succeeds, so an exception earlier leaves the old
                    // timestamp in place and the next call retries.
                    _lastFetchEnergyAdviceItemsTimestampList[subscriptionNr] = DateTime.UtcNow;
                }
                finally
                {
                    // Reset even when the request or storage throws, so later syncs are not
                    // blocked.
                    _isFetchingEnergyAdviceItems = false;
                }
            }
        }
    }

    /// <summary>
    /// Fire-and-forget: the method returns before the database write finishes. Failures inside the
    /// task are printed, not thrown to the caller.
    /// </summary>
    public void MarkEnergyAdviceItemAsSeen(string seenId)
    {
        try
        {
            _ = Task.Run(async () =>
            {
                try
                {
                    // The record carries only the SeenId and the seen flag, which is all
                    // LoadEnergyAdviceItemsAsync reads from the database.
                    await DatabaseRepository.Current.InsertOrReplaceAsync(new EnergyAdviceItem() { SeenId = seenId, IsSeen = true });
                }
                catch (Exception ex)
                {
                    ex.Print();
                }
            });
        }
        catch (Exception ex)
        {
            ex.Print();
        }
    }
    #endregion

    #region Services
    public async Task<SIConnectStatusType> GetServiceConnectStatusAsync(List<ServiceItem> serviceItems)
    {
        var token = await SecureRepository.Current.LoadAsync<string>("Token");
        var credentials = new { Token = token, SubscriptionNr = serviceItems.FirstOrDefault(x => x.SubscriptionType.Equals(SubscrType.EL))?.SubscriptionNr };

        // The response is parsed straight into the enum and returned unchanged.
        var status = await MakeRequestAsync<SIConnectStatusType>(
            url: GetUrl("/smartinsights/serviceconnectstatus"),
            httpMethod: HttpMethod.Post,
            credentials,
            ParseType.JSON);

        return status;
    }

    public async Task<bool?> SetServiceConsentviceAsync(List<ServiceItem> serviceItems, bool consentviceApproved)
    {
        // Unlike the other methods, the whole service item is kept, because customer id and
        // utility are sent as well. All three values are null when there is no EL item.
        var service = serviceItems
            .Where(s => s.SubscriptionType == SubscrType.EL)
            .FirstOrDefault();

        var token = await SecureRepository.Current.LoadAsync<string>("Token");
        var credentials = new
        {
            Token = token,
            CustomerId = service?.CustomerId,
            SubscriptionNr = service?.SubscriptionNr,
            UtilityType = service?.Utility,
            ConsentviceApproved = consentviceApproved
        };

        var status = await MakeRequestAsync<SetOutputResponseDto>(
            url: GetUrl("/smartinsights/setserviceconsentvice"),
            httpMethod: HttpMethod.Post,
            credentials,
            ParseType.JSON);

        if (status is not null)
        {
            // True only when the server saved the consent and sent an empty or whitespace message.
            // IsSaved with any message text gives false, and no response gives null.
            return status.IsSaved && string.IsNullOrWhiteSpace(status.Message);
        }

        return null;
    }


    /// <summary>
    /// Fetches nothing: it only notifies subscribers, passing a new empty HomeProfileItem.
    /// </summary>
    public void UpdateSmartInsightsData()
    {
        SmartInsightsChanged?.Invoke(this, new HomeProfileItem());
    }
    #endregion
}
