/*
 * Holds current, previous and similar-homes values for the current month, the nullable
 * CompPrevMonthPerc and CompSimilarHomesPerc figures, and the SimilarHomesFilter string.
 */
namespace ObveDex.Core.Models.AppItems.SmartInsightsItems;

public class ConsumptionCurrentMonthCompareValueItem
{
	public ConsumptionValueItem Current { get; set; }
	public ConsumptionValueItem Previous { get; set; }
	public ConsumptionValueItem SimilarHomes { get; set; }
	public double? CompPrevMonthPerc { get; set; }
	public double? CompSimilarHomesPerc { get; set; }

	public string SimilarHomesFilter { get; set; }
}
