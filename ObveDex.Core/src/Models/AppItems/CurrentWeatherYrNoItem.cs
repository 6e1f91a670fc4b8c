/*
 * Holds an optional air temperature and a symbol code string for current weather.
 */
namespace ObveDex.Core.Models.AppItems;

public class CurrentWeatherYrNoItem
{
	public double? AirTemperature { get; set; }
	public string SymbolCode { get; set; }
}
