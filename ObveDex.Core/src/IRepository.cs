/*
 * Generic keyed store contract: save with a day count defaulting to -1 or with a TimeSpan, load
 * and delete by key, list all or filtered by a predicate, and clear.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ObveDex.Core
{
	public interface IRepository
	{
		Task SaveAsync<T>(string id, T model, int expirationDays = -1);

		Task SaveAsync<T>(string cacheKey, T value, TimeSpan timeSpan);

		Task<T> LoadAsync<T>(string id);

		Task DeleteAsync<T>(string id);

		Task DeleteAllAsync<T>();

		Task<IEnumerable<T>> GetAllAsync<T>();

		Task<IEnumerable<T>> GetAllAsync<T>(Func<T, bool> predExpr);

		Task ClearAsync();
	}
}
