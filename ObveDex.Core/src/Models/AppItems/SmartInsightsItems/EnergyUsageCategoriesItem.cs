/*
 * Holds a category breakdown with a total, unit and Accuracy string; From and To are kept as
 * strings, not dates.
 */
namespace ObveDex.Core.Models.AppItems.SmartInsightsItems;

public class EnergyUsageCategoriesItem
{
	public string Accuracy { get; set; }
	public double TotalValue { get; set; }
	public string From { get; set; }
	public string To { get; set; }
	public string Unit { get; set; }
	public List<EnergyCategoryItem> Categories { get; set; }
}
