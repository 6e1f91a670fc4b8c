/*
 * Stores operating info entries in SQLite by Id with IsSeen as the only other column; title,
 * comments, disturbance times, finished text and created time are Ignore-marked and live only in
 * memory.
 */
using SQLite;

namespace ObveDex.Core.Models.AppItems;

public class OperatingInfoItem
{
    [PrimaryKey]
    public int Id { get; set; }
    [Ignore]
    public string Title { get; set; }
    [Ignore]
    public string Comments { get; set; }
    [Ignore]
    public DateTime DisturbanceStartTime { get; set; }
    [Ignore]
    public DateTime DisturbanceEndTime { get; set; }
    [Ignore]
    public string DisturbanceFinished { get; set; }
    [Ignore]
    public DateTime Created { get; set; }
    public bool IsSeen { get; set; }
}
