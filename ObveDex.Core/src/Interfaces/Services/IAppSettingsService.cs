/*
 * Stores and reads the app version string asynchronously.
 */
using System.Threading.Tasks;

namespace ObveDex.Core.Interfaces.Services;

public interface IAppSettingsService
{
    Task<string> GetAppVersion();

    Task SetAppVersion(string versionNumber);
}
