/*
 * One named category with its Value and Percentage as doubles.
 */
namespace ObveDex.Core.Models.AppItems.SmartInsightsItems;

public class EnergyCategoryItem
{
	public string Category { get; set; }
	public double Value { get; set; }
	public double Percentage { get; set; }
}
