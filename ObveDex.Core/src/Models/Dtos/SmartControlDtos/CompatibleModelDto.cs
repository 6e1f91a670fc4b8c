/*
 * Describes a compatible device model: its product type, start year and the Odometer, Charging,
 * Battery, Spo, Location and StartStopp flags. The class has no access modifier, so it is internal
 * to the assembly.
 */
using ObveDex.Core.Models.Enums;
namespace ObveDex.Core.Models.Dtos.SmartControlDtos;

class CompatibleModelDto
{
	public string Model { get; set; }
	public ProductType Type { get; set; }
	public bool Odometer { get; set; }
	public bool Charging { get; set; }
	public bool Battery { get; set; }
	public bool Spo { get; set; }
	public int StartYear { get; set; }
	public bool Location { get; set; }
	public bool StartStopp { get; set; }
}
