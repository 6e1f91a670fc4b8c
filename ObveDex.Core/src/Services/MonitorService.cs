/*
 * Builds the list of monitors shown for a user's subscriptions by joining the subscriptions with
 * monitors cached in the local database, and refills that cache from the server when it is empty.
 * The sync methods post the stored token to the monitor endpoints, map the returned DTOs through
 * Mapper and replace local rows. SetMonitorAsync saves one monitor on the server and then locally.
 * Triggered items are cached in key-value storage by SyncMonitorTriggedItemsAsync, which is
 * throttled by a timestamp and a busy flag kept on the instance across calls. Items marked as seen
 * are kept as database rows whose ids are passed to Mapper when triggered items are loaded.
 */
using ObveDex.Core.Exceptions;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos;
using ObveDex.Core.Models.Enums;
using System.Linq;

namespace ObveDex.Core.Services;

public class MonitorService(ISubscriptionService subscriptionService, IHttpClientFactory httpClientFactory) 
	: BaseService(httpClientFactory), IMonitorService
{
	private readonly ISubscriptionService subscriptionService = subscriptionService;
	/// <summary>
	/// Starts at DateTime.MinValue, so the first sync on an instance is never held back by the
	/// interval check.
	/// </summary>
	private DateTime _lastFetchMonitorTriggedItemsTimestamp;

	private const int RefreshMonitorTriggedItemsInterval = 1; // Refresh interval in minutes

	/// <summary>
	/// Set while a fetch is in flight so overlapping calls return at once; the finally block clears
	/// it even when the fetch throws.
	/// </summary>
	private bool _isFetchingMonitorTriggedItems = false;

	/// <summary>
	/// Each subscription whose services include an El service adds either one item per cached
	/// monitor with that service's SubscriptionNr or a single placeholder. Subscriptions without an
	/// El service add nothing, and a null subscription list gives an empty result. Only the first
	/// El service of a subscription is matched.
	/// </summary>
	public async Task<List<MonitorItem>> GetMonitorsAsync()
	{
		var subscriptionItems = await subscriptionService.GetSubscriptionsAsync();

		var localMonitors = await LoadAllMonitorsAsync();

		// An empty cache triggers a full server sync and a reload. If the server also has no
		// monitors, every qualifying subscription ends up with a placeholder.
		if (localMonitors == null || !localMonitors.Any())
		{
			await SyncMonitorsAsync();

			localMonitors = await LoadAllMonitorsAsync();
		}

		var monitorList = new List<MonitorItem>();
		if (subscriptionItems != null)
		{
			foreach (var subscriptionItem in subscriptionItems)
			{
				var service = subscriptionItem.Services.FirstOrDefault(i => i.ServiceType == ServiceType.El);
				if (service != null)
				{
					var monitors = 
						localMonitors?.Where(x => !string.IsNullOrWhiteSpace(x.SubscriptionNr) && x.SubscriptionNr.Equals(service.SubscriptionNr));

					if(monitors != null && monitors.Count() >= 1)
					{
						foreach (var monitor in monitors)
						{
							// CanHaveMonitor needs IsLocalNetArea plus an El service that is
							// either hour-measured or has ShowDay set.
							var mItem = new MonitorItem
							{
								Name = subscriptionItem.DisplayName,
								CanHaveMonitor = subscriptionItem.IsLocalNetArea && subscriptionItem.Services.Any(x => x.ServiceType.Equals(ServiceType.El) && (x.IsHourMeasured || x.ShowDay)),
								Active = monitor.Active,
								SavedId = monitor.SavedId,
								LowerLimit = monitor.LowerLimit,
								UpperLimit = monitor.UpperLimit,
								SubscriptionNr = monitor.SubscriptionNr
							};

							// Skips a SubscriptionNr and SavedId pair that is already listed. For
							// example, if subscriptions A and B both have El number 123 and there
							// is a cached monitor with SavedId 5, A adds (123, 5) and B's copy is
							// dropped.
							if(monitorList.Where(x => x.SubscriptionNr.Equals(mItem.SubscriptionNr) && x.SavedId.Equals(mItem.SavedId)).Count() == 0)
							{
								monitorList.Add(mItem);
							}
						}
					}
					else
					{
						// Placeholder with SavedId -1, inactive and with no limits.
						// SetMonitorAsync replaces the id with the one the server returns.
						monitorList.Add(new MonitorItem
						{
							Name = subscriptionItem.DisplayName,
							CanHaveMonitor = subscriptionItem.IsLocalNetArea && subscriptionItem.Services.Any(x => x.ServiceType.Equals(ServiceType.El) && (x.IsHourMeasured || x.ShowDay)),
							Active = false,
							SavedId = -1,
							LowerLimit = null,
							UpperLimit = null,
							SubscriptionNr = service.SubscriptionNr
						});
					}
				}
			}
		}

		return monitorList;
	}

	/// <summary>
	/// Returns a list of zero or one item. On a cache miss it syncs only that id and reads it
	/// again.
	/// </summary>
	public async Task<List<MonitorItem>?> GetMonitorAsync(int savedId)
	{
		var localMonitors = await LoadMonitorAsync(savedId);

		if (localMonitors == null || !localMonitors.Any())
			{
			await SyncMonitorAsync(savedId);
			localMonitors = await LoadMonitorAsync(savedId);
		}
		
		return localMonitors;
	}

	public async Task<List<MonitorItem>?> LoadAllMonitorsAsync()
	{
		// A null or empty load becomes an empty list, so callers never get null despite the
		// nullable return type.
		var monitors = await DatabaseRepository.Current.LoadAllAsync<MonitorItem>();

		if (monitors == null || !monitors.Any())
		{
			return [];
		}

		return monitors.ToList();
	}

	public async Task<List<MonitorItem>?> LoadMonitorAsync(int savedId)
	{
		var monitor = await DatabaseRepository.Current.LoadAsync<MonitorItem>(savedId);
		return monitor is null ? new List<MonitorItem>() : new List<MonitorItem> { monitor };
	}

	public async Task SyncMonitorsAsync()
	{
		var token = await SecureRepository.Current.LoadAsync<string>("Token");

		var credentials = new { token };

		var monitorDtos = await MakeRequestAsync<List<MonitorDto>>(
			url: GetUrl("/monitor/getall"),
			httpMethod: HttpMethod.Post,
			param: credentials
		);

		var monitors = new List<MonitorItem>(monitorDtos.Select(x => Mapper.ToMonitorItem(x)));
		// The clear runs only after the request and the mapping have finished, so an exception
		// from either leaves the existing cache in place. Monitors the server no longer returns
		// are dropped.
		await DatabaseRepository.Current.ClearAsync<MonitorItem>();
		foreach (var item in monitors)
		{
			await DatabaseRepository.Current.InsertOrReplaceAsync(item);
		}
	}

	public async Task SyncMonitorAsync(int savedId)
	{
		var token = await SecureRepository.Current.LoadAsync<string>("Token");

		var credentials = new { token, savedId };

		var monitorDtos = await MakeRequestAsync<List<MonitorDto>>(
			url: GetUrl("/monitor/get"),
			httpMethod: HttpMethod.Post,
			param: credentials
		);

		var monitors = new List<MonitorItem>(monitorDtos.Select(x => Mapper.ToMonitorItem(x)));

		// Only the row for this savedId is removed before the server's results are inserted.
		await DatabaseRepository.Current.DeleteAsync<MonitorItem>(savedId);

		foreach (var item in monitors)
		{
			await DatabaseRepository.Current.InsertOrReplaceAsync(item);
		}
	}

	public async Task<SetOutputResponseDto> SetMonitorAsync(MonitorItem monitorItem)
	{
		var token = await SecureRepository.Current.LoadAsync<string>("Token");

		var credentials = new 
		{ 
			token, 
			monitorItem.SavedId, 
			monitorItem.SubscriptionNr,
			monitorItem.Name,
			monitorItem.LowerLimit,
			monitorItem.UpperLimit,
			monitorItem.Active
		};

		var monitorDto = await MakeRequestAsync<SetOutputResponseDto>(
			url: GetUrl("/monitor/set"),
			httpMethod: HttpMethod.Post,
			param: credentials
		);

		// Saving counts as successful only when IsSaved is true and Message is blank. In that case
		// the server's SavedId is copied into the item before the local write. Any other reply
		// throws and writes nothing locally.
		if (monitorDto.IsSaved && string.IsNullOrWhiteSpace(monitorDto.Message))
		{
			monitorItem.SavedId = monitorDto.SavedId;

			await DatabaseRepository.Current.InsertOrReplaceAsync(monitorItem);
		} 
		else
		{
			throw new MonitorCannotBeSavedException("Bevakningen kan inte sparas");
		}

		return monitorDto;
	}

	public async Task<List<MonitorTriggedItem>> GetAllMonitorTriggedItemsAsync()
	{
		var triggedItems = await LoadAllMonitorTriggedItemsAsync();

		if (triggedItems == null || !triggedItems.Any())
		{
			// The sync may return early because of the busy flag or the interval, so the reload
			// can still be empty.
			await SyncMonitorTriggedItemsAsync();

			triggedItems = await LoadAllMonitorTriggedItemsAsync();
		}

		return triggedItems;
	}

	public async Task<List<MonitorTriggedItem>> LoadAllMonitorTriggedItemsAsync()
	{
		var triggedMonitors = await StorageRepository.Current.LoadAsync<List<MonitorTriggedItem>>("MonitorTriggedItems");
		if (triggedMonitors == null || !triggedMonitors.Any())
		{
			return [];
		}

		var alreadySeenMonitorTriggedItems = await DatabaseRepository.Current.LoadAllAsync<MonitorTriggedItem>();

		if (alreadySeenMonitorTriggedItems == null || !alreadySeenMonitorTriggedItems.Any())
		{
			// With no seen rows, the stored items are returned without being passed through
			// Mapper.
			await DatabaseRepository.Current.ClearAsync<MonitorTriggedItem>();
			return [.. triggedMonitors];
		}

		var seenIds = alreadySeenMonitorTriggedItems?.Select(x => x.Id) ?? [];

		return [.. triggedMonitors.Select(x => Mapper.ToMonitorTriggedItem(x, seenIds))];
	}

	/// <summary>
	/// Two guards run before fetching. If the last fetch was at 10:00:30 and this call comes at
	/// 10:01:10, 0.67 minutes is less than 1, so nothing is fetched.
	/// </summary>
	public async Task SyncMonitorTriggedItemsAsync()
	{
		if (_isFetchingMonitorTriggedItems)
			return;

		var currentTime = DateTime.UtcNow;
		var timeSinceLastFetch = currentTime - _lastFetchMonitorTriggedItemsTimestamp;

		if (timeSinceLastFetch.TotalMinutes < RefreshMonitorTriggedItemsInterval)
			return;

		_isFetchingMonitorTriggedItems = true;

		try
		{
			var token = await SecureRepository.Current.LoadAsync<string>("Token");
			var credentials = new { token };

			var monitorTriggedDto = await MakeRequestAsync<List<MonitorTriggedDto>>(
				url: GetUrl("/monitor/getalltrigged"),
				httpMethod: HttpMethod.Post,
				param: credentials
			);

			var triggedMonitors = new List<MonitorTriggedItem>(
				monitorTriggedDto.Select(x => Mapper.ToMonitorTriggedItem(x))
			);

			// Stored items are deleted before the new list is saved under the key that
			// LoadAllMonitorTriggedItemsAsync reads.
			await StorageRepository.Current.DeleteAllAsync<MonitorTriggedItem>();
			await StorageRepository.Current.SaveAsync("MonitorTriggedItems", triggedMonitors, RefreshMonitorTriggedItemsInterval);

			// The timestamp is updated only after a successful save, so a failed fetch does not
			// delay the next attempt.
			_lastFetchMonitorTriggedItemsTimestamp = DateTime.UtcNow;
		}
		catch
		{
			throw;
		}
		finally
		{
			_isFetchingMonitorTriggedItems = false;
		}
	}

	/// <summary>
	/// Fire-and-forget: the caller cannot await the write, so an immediate load may not yet include
	/// this id. Errors are printed, not rethrown. The row holds only Id and IsSeen.
	/// </summary>
	public void MarkMonitorTriggedItemAsSeen(string id)
	{
		try
		{
			_ = Task.Run(async () =>
			{
				try
				{
				await DatabaseRepository.Current.InsertOrReplaceAsync(new MonitorTriggedItem
				{
					Id = id,
					IsSeen = true
					});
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
}
