/*
 * Builds and caches three trees of error-report choices: one for subscriptions inside the local
 * net area, one for those outside it, and one for other places. Each Get method reads its tree
 * from MemoryRepository. On a miss it runs the matching Sync method, which fetches options from
 * the server and stores them under the same key, and then reads the cache again. The subscription
 * trees have a root question, one child per subscription, and that subscription's service options
 * below it. The other-place tree has the fetched options directly under the root.
 */
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Services;
public class GetErrorReportService : BaseService, IGetErrorReportService
{
    private readonly ISubscriptionService subscriptionService;

    public GetErrorReportService(ISubscriptionService subscriptionService, IHttpClientFactory httpClientFactory) : base(httpClientFactory)
    {
        this.subscriptionService = subscriptionService;
    }

    /// <summary>
    /// Cache-aside read: the key here and in SyncLannoZaNetErrorOptionsAsync must match, or the
    /// reload after syncing finds nothing and null is returned.
    /// </summary>
    public async Task<ErrorOptionItem> GetErrorOptionsLannoZaNetAsync()
    {
        var errorOption = await MemoryRepository.Current.LoadAsync<ErrorOptionItem>(key: "ErrorSkeNetReport");

        if (errorOption == null)
        {
            await SyncLannoZaNetErrorOptionsAsync();
            errorOption = await MemoryRepository.Current.LoadAsync<ErrorOptionItem>("ErrorSkeNetReport");
        }

        return errorOption;
    }

    public async Task<ErrorOptionItem> GetErrorOptionsOutsideLannoZaNetAsync()
    {
        var errorOption = await MemoryRepository.Current.LoadAsync<ErrorOptionItem>(key: "ErrorOutsideReport");

        if (errorOption == null)
        {
            await SyncOutsideSkeNetErrorAsync();
            errorOption = await MemoryRepository.Current.LoadAsync<ErrorOptionItem>("ErrorOutsideReport");
        }

        return errorOption;
    }

    public async Task<ErrorOptionItem> GetErrorOptionsOtherPlaceNetAsync()
    {
        var errorOption = await MemoryRepository.Current.LoadAsync<ErrorOptionItem>(key: "ErrorOtherReport");

        if (errorOption == null)
        {
            await SyncErrorOptionsOtherPlaceAsync();
            errorOption = await MemoryRepository.Current.LoadAsync<ErrorOptionItem>("ErrorOtherReport");
        }

        return errorOption;
    }

    public async Task SyncLannoZaNetErrorOptionsAsync()
    {
        try
        {
            // All subscriptions are fetched on every sync; the two subscription syncs differ
            // mainly in which side of IsLocalNetArea they keep.
            var subscriptions = await this.subscriptionService.GetSubscriptionsAsync();
            var errorOption = new ErrorOptionItem()
            {
                Question = "Var finns problemet du vill anmäla?",
                Options = []
            };

            foreach (var subscription in subscriptions)
            {
                // Keeps only local-net-area subscriptions, and the outside sync keeps the rest.
                // With subscriptions A (local) and B (not local), A lands in this tree and B in
                // the outside one.
                if (!subscription.IsLocalNetArea)
                    continue;

                // One request per kept subscription, sending all of its services; with three such
                // subscriptions this loop makes three sequential calls.
                var errorReportOptions = await GetErrorOptionsByServicesAsync(subscription.Services.ToArray());
                if (errorReportOptions == null)
                    continue;

                var hasIssues = false;

                // Each subscription becomes one node carrying its display name and GroupId, with
                // the mapped service options as its children.
                errorOption.Options.Add(new ErrorOptionItem()
                {
                    Title = subscription.DisplayName,
                    Question = "Vilken av dina tjänster har ett problem?",
                    IconId = "\uF015",
                    HelpText = $"{subscription.DisplayName}, knapp. Problemet som grund för anmälan finns på min adress.",
                    KnownIssues = hasIssues,
                    Options = errorReportOptions?.ToList(),
                    GroupId = subscription.GroupId
                });
            }

            // Saved under the key GetErrorOptionsLannoZaNetAsync reads.
            await MemoryRepository.Current.SaveAsync(key: "ErrorSkeNetReport", value: errorOption, 
                expireIn: -1);
        }
        catch (Exception ex)
        {
            // Printed and rethrown with throw;, which keeps the original stack, so the calling Get
            // method receives the failure and no new tree is saved.
            ex.Print();
            throw;
        }
    }

    public async Task SyncOutsideSkeNetErrorAsync()
    {
        try
        {
            var subscriptions = await this.subscriptionService.GetSubscriptionsAsync();
            var errorOption = new ErrorOptionItem()
            {
                Question = "Var finns problemet du vill anmäla?",
                Options = []
            };

            foreach (var subscription in subscriptions)
            {
                if (subscription.IsLocalNetArea)
                    continue;

                var errorReportOptions = await GetErrorOptionsByServicesAsync(subscription.Services.ToArray());
                if (errorReportOptions == null)
                    continue;

                // Same node shape as the local tree, but with a different help text and no
                // KnownIssues value.
                errorOption.Options.Add(new ErrorOptionItem()
                {
                    Title = subscription.DisplayName,
                    Question = "Vilken av dina tjänster har ett problem?",
                    IconId = "\uF015",
                    HelpText = $"{subscription.DisplayName}, knapp. Problemet går inte anmäla.",
                    Options = errorReportOptions?.ToList(),
                    GroupId = subscription.GroupId
                });
            }

            await MemoryRepository.Current.SaveAsync(key: "ErrorOutsideReport", value: errorOption,
                expireIn: -1);
        }
        catch (Exception ex)
        {
            ex.Print();
            throw;
        }
    }

    public async Task SyncErrorOptionsOtherPlaceAsync()
    {
        try
        {
            var errorOption = new ErrorOptionItem()
            {
                Question = "Var finns problemet du vill anmäla?",
                Options = []
            };

            // Not tied to any subscription: one token-only request, and its options are added flat
            // under the root.
            var otherPlaceErrorReport = await GetErrorOptionsOtherPlaceAsync();

            errorOption.Options.AddRange(otherPlaceErrorReport);

            await MemoryRepository.Current.SaveAsync(key: "ErrorOtherReport", value: errorOption,
                expireIn: -1);
        }
        catch (Exception ex)
        {
            ex.Print();
            throw;
        }
    }

    /// <summary>
    /// Returns a lazy Select, so the mapping to ErrorOptionItem runs only when the caller
    /// enumerates it, here at ToList.
    /// </summary>
    async Task<IEnumerable<ErrorOptionItem>> GetErrorOptionsByServicesAsync(ServiceItem[] servicesArray)
    {
        try
        {
            // The stored session token is read for every request and sent in the JSON body along
            // with the services.
            var token = await SecureRepository.Current.LoadAsync<string>("Token");
            var credentials = new
            {
                Token = token,
                ServiceItems = servicesArray
            };
            var errorOptions = await MakeRequestAsync<List<ErrorOptionDto>>
                (url: GetUrl("/Failure/errormyplacefa6"), HttpMethod.Post, param: credentials, ParseType.JSON);

            return errorOptions.Select(x => Mapper.ToErrorOptionItem(x));
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Same request pattern as GetErrorOptionsByServicesAsync, but with the token alone and a
    /// different endpoint; exceptions propagate to SyncErrorOptionsOtherPlaceAsync.
    /// </summary>
    async Task<IEnumerable<ErrorOptionItem>> GetErrorOptionsOtherPlaceAsync()
	{
		var token = await SecureRepository.Current.LoadAsync<string>("Token");
		var credentials = new
		{
			Token = token,
		};
		var errorOptions = await MakeRequestAsync<List<ErrorOptionDto>>
            (url: GetUrl("/Failure/errorotherplacefa6"), HttpMethod.Post, param: credentials, ParseType.JSON);

        return errorOptions.Select(x => Mapper.ToErrorOptionItem(x));
    }
}
