/*
 * Holds optional charge-until hour and minute, a SkipSpoUntil time, a minimum charge and a decimal
 * power limit.
 */
namespace ObveDex.Core.Models.Dtos.SmartControlDtos;

class DeviceSettingsDto
{
	public int? ChargeUntilHour { get; set; }
	public int? ChargeUntilMinute { get; set; }
	public DateTime? SkipSpoUntil { get; set; }
	public int? MinimumCharge { get; set; }
	public decimal? PowerLimit { get; set; }
}
