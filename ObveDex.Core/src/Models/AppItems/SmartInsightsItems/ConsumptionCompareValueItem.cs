/*
 * One month's optional value from its From date, with the optional CompPrevMonthPerc and
 * CompPrevYearPerc figures.
 */
namespace ObveDex.Core.Models.AppItems.SmartInsightsItems;

public class ConsumptionCompareValueItem
{
	public double? Value { get; set; }
	public DateTime From { get; set; }
	public double? CompPrevMonthPerc { get; set; }
	public double? CompPrevYearPerc { get; set; }
}
