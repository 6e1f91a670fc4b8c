/*
 * Fetches electricity spot prices from a remote service and keeps the day-ahead set in local
 * storage under the "NordPoolSpotPrices" key. GetNordPoolSpotPricesAsync loads that cache, syncs
 * from "/spotprices/nordpool" when the cache is empty or judged stale, and reloads it after each
 * sync. GetNordPoolSpotHourItemsAsync builds on it by picking one area's hour list. The period
 * overload (hour, day or month) goes to the server on every call and stores nothing. Each request
 * reads the token from secure storage and posts it together with its own parameters.
 */
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos;
using ObveDex.Core.Models.Enums;
using System.Collections.Concurrent;
using ObveDex.Core.Exceptions;

namespace ObveDex.Core.Services;


public class SpotPricesService : BaseService, ISpotPricesService
{
	private readonly ILoggerService loggerService;

	public SpotPricesService(ILoggerService loggerService, IHttpClientFactory httpClientFactory) : base(httpClientFactory)
	{
		this.loggerService = loggerService;
	}

	/// <summary>
	/// Only the first cached item is read, so "SE3" returns that item's LiSpotHoursEA3; an unknown
	/// code, an empty cache or a null list all give an empty list.
	/// </summary>
	public async Task<List<SpotHourItem>> GetNordPoolSpotHourItemsAsync(string elAreaCode)
	{
		List<NordPoolSpotPricesItem>? localSpotPrices = await GetNordPoolSpotPricesAsync();
		
		return elAreaCode switch
		{
			"SE1" => localSpotPrices?.FirstOrDefault()?.LiSpotHoursEA1,
			"SE2" => localSpotPrices?.FirstOrDefault()?.LiSpotHoursEA2,
			"SE3" => localSpotPrices?.FirstOrDefault()?.LiSpotHoursEA3,
			"SE4" => localSpotPrices?.FirstOrDefault()?.LiSpotHoursEA4,
			_ => new List<SpotHourItem>()
		} ?? new List<SpotHourItem>();
	}

	public async Task<List<NordPoolSpotPricesItem>> GetNordPoolSpotPricesAsync()
	{
		List<NordPoolSpotPricesItem>? localSpotPrices = await LoadAllCachedNordPoolSpotPricesAsync();

		// The empty-cache sync runs before the staleness check, so one call can sync twice if the
		// freshly loaded data still counts as stale.
		if (localSpotPrices == null || !localSpotPrices.Any())
		{
			await SyncNordPoolSpotPricesAsync();
			localSpotPrices = await LoadAllCachedNordPoolSpotPricesAsync();
		}

		//Hämtar senaste timmen som finns i databasen
		DateTime? dateTimeLastStoredHour = localSpotPrices?.FirstOrDefault()?.PriceAtDate;

		//Måste kolla om sparade timmar är dagens eller äldre
		//Om timmar är äldre, exempelvis från igår, då ska dagens timmar hämtas ner 
		//Vi hämtas timmar om det är efter 15 på dagen, innan den tiden periodpriser som inte ska sparas
		DateTime isoDateTime = DateTime.Now.AddDays(-1);
		TimeSpan dayAheadResyncTime = new(15, 0, 0);
		// Subtracting a day does not change the time of day, so this is true from 15:00 local time
		// onwards.
		bool validDayAheadResyncTime = isoDateTime.TimeOfDay >= dayAheadResyncTime;

		// Example with a shifted now of day 10 16:00: a last stored hour of day 9 14:00 is 26
		// hours back, which is at least one day, so this is true.
		bool resyncBecauseOldData = dateTimeLastStoredHour.HasValue && (isoDateTime.Ticks - dateTimeLastStoredHour.Value.Ticks >= TimeSpan.TicksPerDay);
		// With the same shifted now, a stored day 10 12:00 resyncs because it is past 15:00 and
		// 12:00 is before it, and a stored day 9 20:00 resyncs because the Day differs. Only Day
		// is compared, not month. With no stored hour, neither flag is set.
		bool resyncBecauseNewDayAheadPricesAreComingIn = dateTimeLastStoredHour.HasValue && (isoDateTime.Ticks - dateTimeLastStoredHour.Value.Ticks < TimeSpan.TicksPerDay) &&
			(dateTimeLastStoredHour.Value.Day != isoDateTime.Day || (dateTimeLastStoredHour.Value.Day == isoDateTime.Day && (validDayAheadResyncTime && dateTimeLastStoredHour.Value.TimeOfDay < dayAheadResyncTime)));

		// Hämta ner nya spotpriser om de gamla inte är aktuella!
		if (resyncBecauseOldData || resyncBecauseNewDayAheadPricesAreComingIn)
		{
			await SyncNordPoolSpotPricesAsync();
			localSpotPrices = await LoadAllCachedNordPoolSpotPricesAsync();
		}

		// Callers get an empty list, never null.
		return localSpotPrices ?? new List<NordPoolSpotPricesItem>();
	}

	public async Task<List<NordPoolSpotPricesItem>> LoadAllCachedNordPoolSpotPricesAsync()
	{
		try
		{
			List<NordPoolSpotPricesItem>? spotPrices = await StorageRepository.Current.LoadAsync<List<NordPoolSpotPricesItem>>("NordPoolSpotPrices");
			
			if (spotPrices == null || !spotPrices.Any())
				return new List<NordPoolSpotPricesItem>();

			return spotPrices.ToList();
		}
		catch (Exception ex)
		{
			loggerService.LogException(ex, GetType().ToString());
			// The exception is logged and rethrown, so storage failures reach the caller.
			throw;
		}
	}

	public async Task SyncNordPoolSpotPricesAsync()
	{
		try
		{
			string? token = await SecureRepository.Current.LoadAsync<string>("Token");
			var credentials = new { Token = token, Date = DateTime.Now.AddDays(-1) };

			List<NordPoolSpotPricesDto>? spDtos = await MakeRequestAsync<List<NordPoolSpotPricesDto>>(GetUrl("/spotprices/nordpool"), HttpMethod.Post, credentials, ParseType.JSON, 60, true);

			// A null response leaves the existing cache untouched.
			if (spDtos != null)
			{
				List<NordPoolSpotPricesItem> spItems = new(spDtos.Select(x => x.ToNordPoolSpotPricesItem()));
				// The old items are deleted only after the conversion has succeeded, and just
				// before the new list is saved.
				await StorageRepository.Current.DeleteAllAsync<NordPoolSpotPricesItem>();
				await StorageRepository.Current.SaveAsync<List<NordPoolSpotPricesItem>>("NordPoolSpotPrices", spItems);
			}
		}
		catch (Exception ex)
		{
			loggerService.LogException(ex, GetType().ToString());
			throw;
		}
	}

	/// <summary>
	/// Hour uses the full date, Day uses its year and month, and Month uses its year. Any other
	/// period leaves the empty list, so the result is empty.
	/// </summary>
	public async Task<List<SpotHourItem>> GetNordPoolSpotPricesAsync(string elAreaCode, PeriodType periodType, DateTime date)
	{
		List<SpotHourItem> spItems = new();
		List<SpotPriceDto> spDtos = new();

		if (periodType == PeriodType.Hour)
		{
			spDtos = (await GetNordPoolSpotPriceHoursAsync(elAreaCode, date))!;
		}
		else if (periodType == PeriodType.Day)
		{
			spDtos = (await GetNordPoolSpotPriceDaysAsync(elAreaCode, date.Year, date.Month))!; 
		}
		else if (periodType == PeriodType.Month)
		{
			spDtos = (await GetNordPoolSpotPriceMonthsAsync(elAreaCode, date.Year))!;
		}

		// The ! operators do not stop a null response, and this check turns a null into an empty
		// result.
		if (spDtos != null)
			spItems = new(spDtos.Select(x => x.ToSpotHourItem()));

		return spItems;
	}

	private async Task<List<SpotPriceDto>?> GetNordPoolSpotPriceHoursAsync(string elAreaCode, DateTime day)
	{
		string? token = await SecureRepository.Current.LoadAsync<string>("Token");
		var credentials = new { Token = token, ElAreaCode = elAreaCode, Day = day };
		List<SpotPriceDto>? spDtos = await MakeRequestAsync<List<SpotPriceDto>>(GetUrl("/spotprices/hours"), HttpMethod.Post, credentials, ParseType.JSON, 60, true);
		return spDtos;
	}

	private async Task<List<SpotPriceDto>?> GetNordPoolSpotPriceDaysAsync(string elAreaCode, int year, int month)
	{
		string? token = await SecureRepository.Current.LoadAsync<string>("Token");
		var credentials = new { Token = token, ElAreaCode = elAreaCode, Year = year, Month = month };
		List<SpotPriceDto>? spDtos = await MakeRequestAsync<List<SpotPriceDto>>(GetUrl("/spotprices/days"), HttpMethod.Post, credentials, ParseType.JSON, 60, true);
		return spDtos;
	}

	private async Task<List<SpotPriceDto>?> GetNordPoolSpotPriceMonthsAsync(string elAreaCode, int year)
	{
		string? token = await SecureRepository.Current.LoadAsync<string>("Token");
		var credentials = new { Token = token, ElAreaCode = elAreaCode, Year = year };
		List<SpotPriceDto>? spDtos = await MakeRequestAsync<List<SpotPriceDto>>(GetUrl("/spotprices/months"), HttpMethod.Post, credentials, ParseType.JSON, 60, true);
		return spDtos;
	}
}
