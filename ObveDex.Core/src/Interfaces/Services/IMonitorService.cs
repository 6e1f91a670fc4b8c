/*
 * Monitor contract in Get, Load and Sync families covering all monitors, one monitor by savedId,
 * and triggered items; SetMonitorAsync returns a response DTO.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos;

namespace ObveDex.Core.Interfaces.Services;

public interface IMonitorService
{
    Task<List<MonitorItem>> GetMonitorsAsync();

    /// <summary>
    /// Single-monitor lookups by savedId still return a List.
    /// </summary>
    Task<List<MonitorItem>> GetMonitorAsync(int savedId);

    Task<List<MonitorItem>> LoadAllMonitorsAsync();

    Task<List<MonitorItem>> LoadMonitorAsync(int savedId);

    Task SyncMonitorsAsync();

    Task SyncMonitorAsync(int savedId);

    Task<SetOutputResponseDto> SetMonitorAsync(MonitorItem monitorItem);

    Task<List<MonitorTriggedItem>> GetAllMonitorTriggedItemsAsync();

    Task<List<MonitorTriggedItem>> LoadAllMonitorTriggedItemsAsync();

    Task SyncMonitorTriggedItemsAsync();

    /// <summary>
    /// Synchronous and void, unlike every other member.
    /// </summary>
    void MarkMonitorTriggedItemAsSeen(string id);
}
