/*
 * Keeps the user's subscriptions, each with its child services, in the local database and tracks
 * which one is currently selected. GetSubscriptionsAsync reads the database and syncs from
 * "/Subscription/all" only when it finds nothing. A sync clears the subscription and service
 * tables, inserts each subscription with its children and records the list as
 * SubscriptionsFromLastSync. It then subscribes notification topics, using whether any
 * subscription is a local net area. Changes to the selection and to the selected date are passed
 * to listeners through events.
 */
using ObveDex.Core.Exceptions;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Services;

public class SubscriptionService : BaseService, ISubscriptionService
{
	public List<SubscriptionItem> SubscriptionsFromLastSync { get; set; } = new();
	public SubscriptionItem CurrentSubscription { get; private set; } = EmptySubscription;
	/// <summary>
	/// The property is static, so every instance shares this one placeholder, and assigning it
	/// changes the placeholder for all of them.
	/// </summary>
	public static SubscriptionItem EmptySubscription { get; set; } = new() { Name = "Empty" };
	SubscriptionItem ISubscriptionService.EmptySubscription => EmptySubscription;

	public event ISubscriptionService.SubscriptionChangedEventHandler? CurrentSubscriptionChanged;
	public event EventHandler<DateTime>? SelectedDateChanged;

	private readonly INotificationService notificationService;
	private readonly INotificationTopicsService notificationTopicsService;

	public SubscriptionService(INotificationTopicsService notificationTopicsService, INotificationService notificationService, IHttpClientFactory httpClientFactory) : base(httpClientFactory)
	{
		this.notificationTopicsService = notificationTopicsService;
		this.notificationService = notificationService;
	}

	public async Task<List<SubscriptionItem>> GetSubscriptionsAsync()
	{
		List<SubscriptionItem>? localSubscriptions = await LoadAllSubscriptionsWithServices();

		// A load that fails is swallowed and returns an empty list, so a storage error also leads
		// to a sync.
		if (localSubscriptions == null || !localSubscriptions.Any())
		{
			await SyncSubscriptionAsync();
			localSubscriptions = await LoadAllSubscriptionsWithServices();
		}

		// After a start on a stored login nothing has synced yet: the stored list is the last sync's.
		if (SubscriptionsFromLastSync?.Count == 0) SubscriptionsFromLastSync = localSubscriptions;

		return localSubscriptions;
	}

	public async Task SyncSubscriptionAsync()
	{
		string? token = await SecureRepository.Current.LoadAsync<string>("Token");
		var credentials = new { Token = token, GroupId = "", IncludeServices = true };

		List<GroupedSubscriptionDto>? subscriptionDtos = await MakeRequestAsync<List<GroupedSubscriptionDto>>(
			GetUrl("/Subscription/all"),
			HttpMethod.Post,
			credentials,
			ParseType.JSON,
			60,
			true
			);

		List<SubscriptionItem> subscriptions = new(subscriptionDtos.Select(x => x.ToSubscriptionItem()));

		//Remove all data
		await DatabaseRepository.Current.ClearAsync<SubscriptionItem>();
		await DatabaseRepository.Current.ClearAsync<ServiceItem>();

		//Create new data
		foreach (var item in subscriptions)
		{
			await DatabaseRepository.Current.InsertOrReplaceWithChildrenAsync(item);
		}
		
		SubscriptionsFromLastSync = subscriptions;

		NotificationSettingItem? userTopicSettings = await notificationService.GetNotificationValues();
		// Topics are updated only after the database holds the new subscriptions.
		await notificationTopicsService.SubscribeToTopicsAsync(subscriptions.Any(s => s.IsLocalNetArea), userTopicSettings!);
	}

	private async Task<List<SubscriptionItem>> LoadAllSubscriptionsWithServices()
	{
		List<SubscriptionItem> subscriptionsWithServices = new();

		try
		{
			List<SubscriptionItem> subscriptionsWithoutServices = await LoadAllSubscriptionsAsync();

			foreach (var sub in subscriptionsWithoutServices)
			{
				// Each subscription is reloaded by GroupId so that its child services come with
				// it, with one query per subscription. If one load fails, the list gathered up to
				// that point is returned.
				SubscriptionItem? subWithChildren = await DatabaseRepository.Current.LoadWithChildrenAsync<SubscriptionItem>(sub.GroupId);
				subscriptionsWithServices.Add(subWithChildren);
			}
		}
		catch (Exception ex)
		{
			ex.Print();
		}

		return subscriptionsWithServices;
	}

	public async Task<List<SubscriptionItem>> LoadAllSubscriptionsAsync()
	{
		try
		{
			var subscriptions = await DatabaseRepository.Current.LoadAllAsync<SubscriptionItem>();
			return subscriptions.ToList();
		}
		catch (Exception ex)
		{
			ex.Print();
		}

		return new();
	}

	public void SetCurrentSubscription(SubscriptionItem subscriptionItem)
	{
		if (subscriptionItem == null)
		{
			CurrentSubscription = EmptySubscription;
		}

		// The event fires only when the GroupId changes, so selecting the same group again raises
		// nothing.
		if (CurrentSubscription?.GroupId != subscriptionItem?.GroupId)
		{
			CurrentSubscription = subscriptionItem;
			CurrentSubscriptionChanged?.Invoke(this, CurrentSubscription);
		}
	}

	public void UpdateSelectedDate(DateTime selectedDate)
	{
		// The date is not stored here; it is only forwarded to subscribers.
		SelectedDateChanged?.Invoke(this, selectedDate);
	}
}
