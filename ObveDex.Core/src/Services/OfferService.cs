/*
 * Posts the stored token, the given services and a subscription type to the server's offer
 * endpoint. Each returned DTO is mapped to an OfferProductItem, with the subscription type passed
 * to Mapper as well.
 */
using ObveDex.Core.Exceptions;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Services;

public class OfferService(IHttpClientFactory httpClientFactory) : BaseService(httpClientFactory), IOfferService
{
	public async Task<List<OfferProductItem>?> GetOffersAsync(List<ServiceItem> serviceItems, SubscrType subscriptionType) 
	{
		var token = await SecureRepository.Current.LoadAsync<string>("Token");

		// The token is already loaded before a null list is rejected. An empty list is still sent
		// to the server.
		if(serviceItems == null)
		{
			throw new SubscriptionServicesLoadException("Kan inte ladda erbjudanden just nu. Försök igen senare.");
		}

		var services = serviceItems.ToArray();

		var credentials = new
		{
			token,
			services,
			subscriptionType
		};

		var offerDtos = await MakeRequestAsync<List<OfferProductDto>>(
			url: GetUrl("/OfferProduct/allv3"),
			httpMethod: HttpMethod.Post,
			param: credentials
		);

		List<OfferProductItem> offers = [];
		foreach (var item in offerDtos)
		{
			offers.Add(Mapper.ToOfferProductItem(item, subscriptionType));
		}

		return offers;
	}
}
