/*
 * Keeps monitor triggers and operating information in step with the chosen subscription. The
 * constructor hooks the subscription-change event, and each change runs SyncEvents, which syncs
 * both in turn and logs any failure instead of rethrowing it.
 */
using ObveDex.Core.Exceptions;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;

namespace ObveDex.Core.Services;
public partial class EventService : BaseService, IEventService
{
    private readonly ILoggerService loggerService;
    private readonly ISubscriptionService subscriptionService;
    private readonly IMonitorService monitorService;
    private readonly IOperatingInfoService operatingInfoService;

    public EventService(IMonitorService monitorService, IOperatingInfoService operatingInfoService, ILoggerService loggerService, ISubscriptionService subscriptionService, IHttpClientFactory httpClientFactory) : base(httpClientFactory)
    {
        this.monitorService = monitorService;
        this.operatingInfoService = operatingInfoService;
        this.loggerService = loggerService;
        this.subscriptionService = subscriptionService;
        // Hooked in the constructor, so the service reacts to subscription changes as soon as it
        // is built.
        this.subscriptionService.CurrentSubscriptionChanged += SubscriptionService_CurrentSubscriptionChanged;
    }

    private async Task SubscriptionService_CurrentSubscriptionChanged (object sender, SubscriptionItem e)
    {
        await this.SyncEvents();
    }

    /// <summary>
    /// Fetches the events of the signed-in user (triggered monitors and operating information);
    /// nothing is fetched before a subscription is chosen, and failures are logged.
    /// </summary>
    public async Task SyncEvents()
    {
        if (subscriptionService.CurrentSubscription == SubscriptionService.EmptySubscription)
            return;

        try
        {
            // Awaited one after the other inside a single try, so if the monitor sync throws, the
            // operating-info sync is skipped for that round.
            await monitorService.SyncMonitorTriggedItemsAsync();
            await operatingInfoService.SyncOperatingInfoAsync();
        }
        catch (Exception ex)
        {
            // Swallowed after logging with the type name as source, so a failed sync does not
            // fault the change handler.
            loggerService.LogException(ex, GetType().ToString());
        }
    }
}
