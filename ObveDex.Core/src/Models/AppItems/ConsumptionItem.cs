/*
 * Holds one consumption reading: service type, date, numeric value, meter number and a
 * missing-value flag.
 */
namespace ObveDex.Core.Models.AppItems;

using ObveDex.Core.Models.Enums;

public class ConsumptionItem
{
	public ServiceType ServiceType { get; set; }
	public DateTime Date { get; set; }
	public double Value { get; set; }
	public string MeterNumber { get; set; }
	public bool MissingValue { get; set; }
}
