/*
 * Holds an optional cost and optional savings as doubles, internal to the assembly.
 */
namespace ObveDex.Core.Models.Dtos.SmartControlDtos;

class DeviceCostAndSavingsDto
{
	public double? Cost { get; set; }
	public double? Savings { get; set; }
}
