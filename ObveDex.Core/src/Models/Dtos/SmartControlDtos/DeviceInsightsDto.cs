/*
 * Holds optional away and home charge counts and optional monthly cost and savings as decimals.
 */
namespace ObveDex.Core.Models.Dtos.SmartControlDtos;

class DeviceInsightsDto
{
	public int? CountAwayCharge { get; set; }
	public int? CountHomeCharge { get; set; }
	public decimal? MonthlyCost { get; set; }
	public decimal? MonthlySavings { get; set; }
}
