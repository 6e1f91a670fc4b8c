/*
 * Internal holders for a nullable air temperature and symbol code, and a nullable latitude and
 * longitude.
 */
namespace ObveDex.Core.Models.Dtos
{
 internal class CurrentWeatherYrNoDto
 {
  public double? AirTemperature { get; set; }
  public string? SymbolCode { get; set; }
 }
 
 internal class GeometryDto
 {
  public double? Latitude { get; set; }
  public double? Longitude { get; set; }
 }
}
