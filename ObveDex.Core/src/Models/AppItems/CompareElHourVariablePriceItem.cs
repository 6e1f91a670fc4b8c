/*
 * Carries nullable hour, variable and compare prices with an IsSatisfied flag.
 */
namespace ObveDex.Core.Models.AppItems;

public class CompareElHourVariablePriceItem
{
	public bool IsSatisfied { get; set; }
	public int? Compare { get; set; }
	public int? HourPrice { get; set; }
	public int? VariablePrice { get; set; }
}
