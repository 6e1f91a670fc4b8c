/*
 * Combines the current month's comparison, a list of earlier months with percentage figures and a
 * list of forecast values.
 */
namespace ObveDex.Core.Models.AppItems.SmartInsightsItems;

public class CompareForecastSimilarHomeItem
{
	public ConsumptionCurrentMonthCompareValueItem CurrentMonth { get; set; }
	public List<ConsumptionCompareValueItem> PrevMonths { get; set; }
	public List<ConsumptionValueItem> Forecast { get; set; }
}
