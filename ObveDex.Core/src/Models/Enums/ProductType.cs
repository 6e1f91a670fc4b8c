/*
 * Three product kinds; HeatPump is zero, so it is the default value.
 */
namespace ObveDex.Core.Models.Enums;

public enum ProductType
{
	HeatPump,
	Car,
	Charger
}
