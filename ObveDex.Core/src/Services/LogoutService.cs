/*
 * Signs out by asking the server to end the session, then erasing the stored token and
 * credentials, the user, subscription and monitor rows, and resetting the current subscription to the empty
 * one.
 */
using System.Net.Http;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models;
using ObveDex.Core.Models.AppItems;
using static System.Threading.Tasks.Task;

namespace ObveDex.Core.Services;

public class LogoutService : BaseService, ILogoutService
{
	private readonly ISubscriptionService subscriptionService;
	private readonly ILoggerService loggerService;

	public LogoutService(
		ISubscriptionService subscriptionService,
		ILoggerService loggerService,
		IHttpClientFactory httpClientFactory) : base(httpClientFactory)
	{
		this.subscriptionService = subscriptionService;
		this.loggerService = loggerService;
	}

	
	public async Task<bool> LogoutAsync()
	{
		
		// Any failure of the server call is swallowed, so local data is still cleared when offline
		// or when no token is stored.
		try
		{
			var dst = await SecureRepository.Current.LoadAsync<string>("Token");
			var credentials = new {dst};
			var status = await MakeRequestAsync<int>(GetUrl("/Login/logout"), HttpMethod.Post, credentials);
		}
		catch (Exception exc) { }


		try
		{
			await SecureRepository.Current.DeleteAsync<string>("Token");
			await SecureRepository.Current.DeleteAsync<string>("Username");
			await SecureRepository.Current.DeleteAsync<string>("Password");

			await DatabaseRepository.Current.ClearAsync<UserItem>();
			await DatabaseRepository.Current.ClearAsync<SubscriptionItem>();
			await DatabaseRepository.Current.ClearAsync<MonitorItem>();

			subscriptionService.SetCurrentSubscription(SubscriptionService.EmptySubscription);

			return true;
		}
		catch (Exception ex)
		{
			// False is returned only when clearing local data throws, after the error is logged
			// and printed.
			loggerService.LogException(ex, GetType().ToString());
			ex.Print();
		}

		return false;
	}
}
