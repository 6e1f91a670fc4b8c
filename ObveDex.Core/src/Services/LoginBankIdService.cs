/*
 * Runs the electronic ID sign-in against the server: start an order, optionally fetch a QR code
 * for it, poll or wait for completion, then sign in as one of the returned users and replace the
 * locally stored session. The service keeps the last order reference and the cancellation source
 * of the pending completion request, so CancelBankIdRequest can end both the local wait and the
 * server order. The start, completion, check and cancel calls rethrow dropped-connection
 * WebExceptions as OperationCanceledException; the QR and final login calls let errors propagate
 * unchanged.
 */
using System.Net;
using System.Net.Http;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos;
using static System.Threading.Tasks.Task;

namespace ObveDex.Core.Services;

public class LoginBankIdService : BaseService, ILoginBankIdService
{
	/// <summary>
	/// Created anew by each CompleteAuthBankIdAsync call; CancelBankIdRequest cancels it and
	/// DisposeToken disposes it.
	/// </summary>
	private CancellationTokenSource CancellationTokenSource { set; get; }
	/// <summary>
	/// Set by both completion and check calls, so a later cancel targets the most recent order.
	/// </summary>
	private string LastBankIdOrderRef { set; get; }

	private readonly ISubscriptionService subscriptionService;
	private readonly IRefreshDstService refreshDstService;

	public LoginBankIdService(
		ISubscriptionService subscriptionService,
		IRefreshDstService refreshDstService,
		IHttpClientFactory httpClientFactory) : base(httpClientFactory)
	{
		this.subscriptionService = subscriptionService;
		this.refreshDstService = refreshDstService;
	}

	public async Task<AuthenticateBankIdDto> AutostartAuthBankIdAsync()
	{
		try
		{
			// The start call needs no input, so an empty object is posted as the body.
			var credentials = new
			{
			};
			var authBankId = await MakeRequestAsync<AuthenticateBankIdDto>(GetUrl("/Login/autostartauthbankidv3"),
				HttpMethod.Post, credentials, ParseType.JSON);
			return authBankId;
		}
		catch (WebException webEx)
		{
			// Matching on message text turns these dropped-connection errors into
			// OperationCanceledException for the caller; any other WebException is rethrown
			// unchanged.
			if (webEx.Message.ToLower().Contains("unexpected end of stream on connection")
			    || webEx.Message.ToLower().Contains("socket closed")
			    || webEx.Message.ToLower().Contains
				    ("connection reset")) // I think this means there is no internet, or it works after retry
				throw new
					OperationCanceledException("Android - end of stream OR socket closed OR connection reset");

			throw;
		}
		catch (Exception exc)
		{
			throw;
		}
	}

	public async Task<List<SimpleUserDto>> CompleteAuthBankIdAsync(string autostartToken, string bankIdOrderRef,
		string responseDate)
	{
		try
		{
			// A fresh source per completion call, so a cancel from an earlier attempt does not
			// abort this request.
			CancellationTokenSource = new CancellationTokenSource();
			LastBankIdOrderRef = bankIdOrderRef;
			var param = new
			{
				autostartToken = autostartToken,
				bankIdOrderRef = bankIdOrderRef,
				responseDate = responseDate
			};
			var userList = new List<SimpleUserDto>();
			// Passing the source lets CancelBankIdRequest abort this request; the empty list above
			// is simply overwritten by the response.
			userList = await MakeRequestAsync<List<SimpleUserDto>>(GetUrl("/Login/completeauthbankidv3"),
				HttpMethod.Post, param, ParseType.JSON, 60, true, CancellationTokenSource);

			return userList;
		}
		catch (WebException webEx)
		{
			if (webEx.Message.ToLower().Contains("unexpected end of stream on connection")
			    || webEx.Message.ToLower().Contains("socket closed")
			    || webEx.Message.ToLower().Contains
				    ("connection reset")) // I think this means there is no internet, or it works after retry
				throw new
					OperationCanceledException("Android - end of stream OR socket closed OR connection reset");

			throw;
		}
		catch (Exception exc)
		{
			throw;
		}
	}

	public async Task<BankIdAuthInfoDto> CheckAuthBankIdAsync(string bankIdOrderRef)
	{
		try
		{
			// Polling also records the order, so a cancel during polling reaches the server.
			LastBankIdOrderRef = bankIdOrderRef;
			var param = new
			{
				bankIdOrderRef
			};
			var result = new BankIdAuthInfoDto();
			result = await MakeRequestAsync<BankIdAuthInfoDto>(GetUrl("/Login/checkauthbankidv3"), HttpMethod.Post,
				param, ParseType.JSON);
			return result;
		}
		catch (WebException webEx)
		{
			if (webEx.Message.ToLower().Contains("unexpected end of stream on connection")
			    || webEx.Message.ToLower().Contains("socket closed")
			    || webEx.Message.ToLower().Contains
				    ("connection reset")) // I think this means there is no internet, or it works after retry
				throw new
					OperationCanceledException("Android - end of stream OR socket closed OR connection reset");

			throw;
		}
		catch (Exception exc)
		{
			throw;
		}
	}


	public async Task<string> GenerateQrCodeAsync(string autostartToken, string bankIdOrderRef, string responseDate)
	{
		var param = new
		{
			autostartToken = autostartToken,
			bankIdOrderRef = bankIdOrderRef,
			responseDate = responseDate
		};
		// No ParseType is passed here, unlike the other calls, so the parameter's default applies.
		var qrCode = await MakeRequestAsync<string>(GetUrl("/login/generateqrcode"), HttpMethod.Post, param);
		return qrCode;
	}

	public async Task<bool> BankIdLoginAsync(int userId, string bankIdOrderRef)
	{
		var bankIdLoginParams = new
		{
			userId = userId,
			bankIdOrderRef = bankIdOrderRef
		};
		var user = await MakeRequestAsync<UserDto>(GetUrl("/Login/loginbankid"), HttpMethod.Post, bankIdLoginParams,
			ParseType.JSON);

		// An error description means the server refused, and nothing local is changed.
		if (!string.IsNullOrEmpty(user.ErrDescription)) return false;

		// The token is saved first, then all three tables are emptied so no rows from a previous
		// account remain before the new user row is written.
		await SecureRepository.Current.SaveAsync("Token", user.Dst);

		var userItem = Mapper.ToUserItem(user);

		await DatabaseRepository.Current.ClearAsync<UserItem>();
		await DatabaseRepository.Current.ClearAsync<SubscriptionItem>();
		await DatabaseRepository.Current.ClearAsync<ServiceItem>();
		await DatabaseRepository.Current.InsertOrReplaceAsync<UserItem>(userItem);
		// Subscriptions are synced only after the user row exists; the token refresh is started
		// without being awaited.
		await subscriptionService.SyncSubscriptionAsync();
		refreshDstService.Run();

		return true;
	}


	public async Task CancelBankIdRequest()
	{
		// The local wait is cancelled first, so a pending completion request ends even if the
		// server call below fails; with no recorded order only this happens.
		CancellationTokenSource?.Cancel();

		if (!string.IsNullOrEmpty(LastBankIdOrderRef))
		{
			try
			{
				var param = new
				{
					bankIdOrderRef = LastBankIdOrderRef
				};
				// The server's boolean reply is not inspected; only exceptions reach the caller.
				var success = await MakeRequestAsync<bool>(GetUrl("/Login/cancelbankid"), HttpMethod.Post, param,
					ParseType.JSON);
			}
			catch (WebException webEx)
			{
				if (webEx.Message.ToLower().Contains("unexpected end of stream on connection")
				    || webEx.Message.ToLower().Contains("socket closed")
				    || webEx.Message.ToLower().Contains
					    ("connection reset")) // I think this means there is no internet, or it works after retry
					throw new
						OperationCanceledException("Android - end of stream OR socket closed OR connection reset");

				throw;
			}
			catch (Exception exc)
			{
				throw;
			}
		}
	}

	public void DisposeToken()
	{
		CancellationTokenSource?.Dispose();
	}
}
