/*
 * Records a triggered monitor in SQLite, where only Id, the key, and IsSeen are table columns.
 * Every other property is Ignore-marked, so it is filled in memory and comes back at its default
 * when rows are read.
 */
using SQLite;
namespace ObveDex.Core.Models.AppItems;

public class MonitorTriggedItem
{
    [PrimaryKey]
    public string Id { get; set; }
    public bool IsSeen { get; set; }

    [Ignore]
    public string SubscriptionNr { get; set; }
    [Ignore]
    public string SubscriptionName { get; set; }
    [Ignore]
    public int? LowerLimit { get; set; }
    [Ignore]
    public int? UpperLimit { get; set; }
    [Ignore]
    public double? Consumption { get; set; }
    [Ignore]
    public DateTime ReadingDate { get; set; }
    [Ignore]
    public DateTime NotificationDate { get; set; }
    [Ignore]
    public string NotificationMessage { get; set; }

}
