/*
 * Holds device readings as non-nullable decimals plus Plugged and Charging flags, so a reading
 * never set stays at zero rather than null.
 */
namespace ObveDex.Core.Models.Dtos.SmartControlDtos;

class DeviceMeasurementDto
{
	public decimal HotWaterTemperature { get; set; }
	public decimal IndoorTemperature { get; set; }
	public decimal Power { get; set; }
	public bool Plugged { get; set; }
	public bool Charging { get; set; }
	public decimal StateOfCharge { get; set; }
	public decimal Odometer { get; set; }
	public decimal Range { get; set; }
}
