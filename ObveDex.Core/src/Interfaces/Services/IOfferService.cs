/*
 * Declares one async call that returns offer products for a list of service items and a
 * subscription type.
 */
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Interfaces.Services;

public interface IOfferService
{
	Task<List<OfferProductItem>> GetOffersAsync(List<ServiceItem> serviceItems, SubscrType subscriptionType);
}
