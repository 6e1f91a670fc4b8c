/*
 * The secret values (token, username, password), shared as SecureRepository.Current and kept in the
 * platform's secure storage (MAUI SecureStorage) as JSON text under their keys.
 */
using Microsoft.Maui.Storage;
using Newtonsoft.Json;

namespace ObveDex.Core;

public class SecureRepository
{
    public static SecureRepository Current { get; } = new SecureRepository();

    public async Task<T> LoadAsync<T>(string key)
    {
        var json = await SecureStorage.Default.GetAsync(key);
        return json == null ? default : JsonConvert.DeserializeObject<T>(json);
    }

    public Task SaveAsync<T>(string key, T value)
    {
        return SecureStorage.Default.SetAsync(key, JsonConvert.SerializeObject(value));
    }

    public Task DeleteAsync<T>(string key)
    {
        SecureStorage.Default.Remove(key);
        return Task.CompletedTask;
    }
}
