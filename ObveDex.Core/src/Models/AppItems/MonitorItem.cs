/*
 * Stores a per-subscription monitor in SQLite with optional lower and upper limits and an Active
 * flag, keyed by SavedId, which starts at -1 unless set.
 */
using SQLite;

namespace ObveDex.Core.Models.AppItems;

public class MonitorItem
{
    public string SubscriptionNr { get; set; }
    public string Name { get; set; }
    public bool CanHaveMonitor { get; set; }
    public int? LowerLimit { get; set; }
    public int? UpperLimit { get; set; }
    public bool Active { get; set; }
    [PrimaryKey] public int SavedId { get; set; } = -1;
}
