/*
 * Groups home profile options into five lists, for properties, cooking, appliances, cooling
 * equipment and extras, each null until set.
 */
namespace ObveDex.Core.Models.AppItems.SmartInsightsItems;

public class HomeProfileItem
{
	public List<HomeProfileOptionItem> Properties { get; set; }
	public List<HomeProfileOptionItem> Cooking { get; set; }
	public List<HomeProfileOptionItem> Appliances { get; set; }
	public List<HomeProfileOptionItem> CoolingEquipments { get; set; }
	public List<HomeProfileOptionItem> Extras { get; set; }
}
