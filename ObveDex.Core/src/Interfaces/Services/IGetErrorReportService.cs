/*
 * Error-report options come in three Get/Sync pairs, each named for a different net; the Get
 * methods return an ErrorOptionItem and the Sync methods return no data.
 */
using System.Threading.Tasks;
using ObveDex.Core.Models.AppItems;

namespace ObveDex.Core.Interfaces.Services;

public interface IGetErrorReportService
{
    Task<ErrorOptionItem> GetErrorOptionsLannoZaNetAsync();
    Task SyncLannoZaNetErrorOptionsAsync();

    Task<ErrorOptionItem> GetErrorOptionsOutsideLannoZaNetAsync();
    Task SyncOutsideSkeNetErrorAsync();

    Task<ErrorOptionItem> GetErrorOptionsOtherPlaceNetAsync();
    Task SyncErrorOptionsOtherPlaceAsync();
}
