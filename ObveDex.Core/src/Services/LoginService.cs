/*
 * Signs in with username and password or restores the last session, then brings local data in line
 * with the signed-in account. A successful password login stores the token and credentials
 * securely, replaces the user, subscription and service tables, syncs subscriptions and starts the
 * token refresh; a refused login becomes a LoginFailedException carrying a user-facing message and
 * title.
 */
using System.Net.Http;
using System.Net.Http.Json;
using ObveDex.Core.Exceptions;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos;
using static System.Threading.Tasks.Task;

namespace ObveDex.Core.Services;

public class LoginService : BaseService, ILoginService
{
	private readonly ISubscriptionService _subscriptionService;
	private readonly IRefreshDstService _refreshDstService;

	/// <summary>
	/// The last instance made, through which BaseService logs in again when the token has expired.
	/// </summary>
	public static LoginService Current { get; private set; }

	public LoginService(ISubscriptionService subscriptionService, IRefreshDstService refreshDstService, IHttpClientFactory httpClientFactory) : base(httpClientFactory)
	{
		Current = this;
		_subscriptionService = subscriptionService;
		_refreshDstService = refreshDstService;
	}

	public async Task<bool> LoginAsync(string username, string password)
	{
		var credentials = new
		{
			username, password
		};
		var user = await MakeRequestAsync<UserDto>(GetUrl("/Login"), HttpMethod.Post, credentials);

		if (!string.IsNullOrEmpty(user.ErrDescription))
		{
			var message = user.ErrDescription;

			// Error number 2 keeps the server text and appends a hint on the expected username and
			// password formats; number 3 replaces the text with a generic technical-error message;
			// any other number shows the server text as is.
			if (user.ErrNumber == 2)
				message =
					message + "\n\nAnvändarnamn är personnummer (ÅÅÅÅMMDDXXXX) eller ditt egenvalda.\n\nLösenord är kundnummer eller ditt egenvalda.";

			if (user.ErrNumber == 3)
				message =
					"Ett tekniskt fel uppstod. Försök logga in igen.";
			
			throw new LoginFailedException(message) {Title = "Kunde inte logga in", ShowCustomErrorMessage = true};
		}
		
		// Username and password are stored alongside the token; LogoutAsync deletes all three.
		await SecureRepository.Current.SaveAsync("Token", user.Dst);
		await SecureRepository.Current.SaveAsync("Username", username);
		await SecureRepository.Current.SaveAsync("Password", password);

		var userItem = Mapper.ToUserItem(user);

		await DatabaseRepository.Current.ClearAsync<UserItem>();
		await DatabaseRepository.Current.ClearAsync<SubscriptionItem>();
		await DatabaseRepository.Current.ClearAsync<ServiceItem>();
		await DatabaseRepository.Current.InsertOrReplaceAsync<UserItem>(userItem);
		await _subscriptionService.SyncSubscriptionAsync();
		_refreshDstService.Run();

		return true;
	}

	/// <summary>
	/// Logs in again with the stored username and password and stores the new token; null when the
	/// server refuses them.
	/// </summary>
	public async Task<UserDto> SilentLoginAsync(string username, string password)
	{
		var user = await MakeRequestAsync<UserDto>(GetUrl("/Login"), HttpMethod.Post, new { username, password }, updateDst: false);
		if (user == null || !string.IsNullOrEmpty(user.ErrDescription))
			return null;

		await SecureRepository.Current.SaveAsync("Token", user.Dst);
		return user;
	}

	public async Task<bool> LoginLastUserAsync()
	{
		var res = await MakeSilentLoginAsync();

		// Sync and token refresh run only when the silent login succeeded; its result is returned
		// either way.
		if (res)
		{
			await _subscriptionService.SyncSubscriptionAsync();
			_refreshDstService.Run();
		}

		return res;
	}
}
