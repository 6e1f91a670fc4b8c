/*
 * Groups placemarks for a map with counts of affected customers, errors, solved cases and
 * maintenance entries.
 */
using ObveDex.Core.Models.AppItems.MapItems;
namespace ObveDex.Core.Models.AppItems;

public class MapDataItem
{
	public List<PlacemarkItem> placemarks { get; set; }
	public int AffectedCustomers { get; set; }
	public int AmountOfErrors { get; set; }
	public int AmountOfSolved { get; set; }
	public int AmountOfMaintenance { get; set; }
}
