/*
 * A nullable value for a period with a fixed From and an optional To.
 */
namespace ObveDex.Core.Models.AppItems.SmartInsightsItems;

public class ConsumptionValueItem
{
	public double? Value { get; set; }
	public DateTime From { get; set; }
	public DateTime? To { get; set; }
}
