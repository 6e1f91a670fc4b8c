/*
 * Persistent settings and caches, shared as StorageRepository.Current: each value is kept as JSON
 * under its key in one file in the app's data folder (MAUI FileSystem.AppDataDirectory), with the
 * time it runs out (expireIn in days, as IRepository counts it; -1 keeps it) and the type of item it
 * holds, so that DeleteAllAsync<T> removes every value of T or of a list of T.
 */
using Microsoft.Maui.Storage;
using Newtonsoft.Json;

namespace ObveDex.Core;

public class StorageRepository
{
    public static StorageRepository Current { get; } = new StorageRepository();

    private readonly object gate = new();
    private Dictionary<string, Entry> entries;

    private class Entry
    {
        public string ItemType { get; set; }
        public DateTime? ExpiresAt { get; set; }
        public string Json { get; set; }
    }

    public Task<T> LoadAsync<T>(string key)
    {
        lock (gate)
        {
            if (!Entries().TryGetValue(key, out var entry))
                return Task.FromResult<T>(default);

            if (entry.ExpiresAt <= DateTime.UtcNow)
            {
                entries.Remove(key);
                Write();
                return Task.FromResult<T>(default);
            }
            return Task.FromResult(JsonConvert.DeserializeObject<T>(entry.Json));
        }
    }

    public Task SaveAsync<T>(string key, T value, int expireIn = -1)
    {
        return Save(key, value, expireIn < 0 ? null : DateTime.UtcNow.AddDays(expireIn));
    }

    public Task SaveAsync<T>(string key, T value, TimeSpan expireIn)
    {
        return Save(key, value, DateTime.UtcNow + expireIn);
    }

    public Task DeleteAllAsync<T>()
    {
        lock (gate)
        {
            foreach (var key in Entries().Where(x => x.Value.ItemType == typeof(T).FullName).Select(x => x.Key).ToList())
            {
                entries.Remove(key);
            }
            Write();
        }
        return Task.CompletedTask;
    }

    private Task Save<T>(string key, T value, DateTime? expiresAt)
    {
        var itemType = typeof(T).GetInterfaces()
            .FirstOrDefault(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IEnumerable<>))?
            .GetGenericArguments()[0] ?? typeof(T);
        lock (gate)
        {
            Entries()[key] = new Entry { ItemType = itemType.FullName, ExpiresAt = expiresAt, Json = JsonConvert.SerializeObject(value) };
            Write();
        }
        return Task.CompletedTask;
    }

    private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "storage.json");

    private Dictionary<string, Entry> Entries()
    {
        return entries ??= File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, Entry>>(File.ReadAllText(FilePath))
            : new Dictionary<string, Entry>();
    }

    private void Write()
    {
        Directory.CreateDirectory(FileSystem.AppDataDirectory);
        File.WriteAllText(FilePath, JsonConvert.SerializeObject(entries));
    }
}
