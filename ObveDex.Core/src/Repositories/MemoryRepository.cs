/*
 * An in-process cache, shared as MemoryRepository.Current: values are kept as they are until the
 * app closes or their time runs out (expireIn in days, as IRepository counts it; -1 keeps them).
 */
using System.Collections.Concurrent;

namespace ObveDex.Core;

public class MemoryRepository
{
    public static MemoryRepository Current { get; } = new MemoryRepository();

    private readonly ConcurrentDictionary<string, (object Value, DateTime? ExpiresAt)> entries = new();

    public Task<T> LoadAsync<T>(string key)
    {
        if (!entries.TryGetValue(key, out var entry))
            return Task.FromResult<T>(default);

        if (entry.ExpiresAt <= DateTime.UtcNow)
        {
            entries.TryRemove(key, out _);
            return Task.FromResult<T>(default);
        }
        return Task.FromResult(entry.Value is T value ? value : default);
    }

    public Task SaveAsync<T>(string key, T value, int expireIn = -1)
    {
        entries[key] = (value, expireIn < 0 ? null : DateTime.UtcNow.AddDays(expireIn));
        return Task.CompletedTask;
    }
}
