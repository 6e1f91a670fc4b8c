/*
 * Holds a current subscription and a selected date, and raises an event when either changes.
 * Subscriptions can be fetched, loaded or synced, and the last sync result is kept in a settable
 * property.
 */
using ObveDex.Core.Models.AppItems;

namespace ObveDex.Core.Interfaces.Services;

public interface ISubscriptionService
{
	/// <summary>
	/// Handlers return a Task; invoking a multicast delegate yields only the last handler's Task.
	/// </summary>
	delegate Task SubscriptionChangedEventHandler(object? sender, SubscriptionItem e);
	event SubscriptionChangedEventHandler? CurrentSubscriptionChanged;
	event EventHandler<DateTime>? SelectedDateChanged;

	Task<List<SubscriptionItem>?> GetSubscriptionsAsync();
	List<SubscriptionItem>? SubscriptionsFromLastSync { get; set; }
	Task<List<SubscriptionItem>?> LoadAllSubscriptionsAsync();
	Task SyncSubscriptionAsync();
	void SetCurrentSubscription(SubscriptionItem subscriptionItem);
	void UpdateSelectedDate(DateTime selectedDate);
	SubscriptionItem? CurrentSubscription { get; }
	SubscriptionItem EmptySubscription { get; }
}
