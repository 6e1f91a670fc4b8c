/*
 * Holds two integer refresh times, one for markers and one for the map.
 */
namespace ObveDex.Core.Models.AppItems.MapItems
{
    public class UpdateIntervalItem
    {
        public int MarkersRefreshTime { get; set; }
        public int MapRefreshTime { get; set; }
    }
}
