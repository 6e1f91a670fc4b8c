/*
 * Describes one device: ids and names, image URLs, product type, integration and manufacturer,
 * connection, location and pending state, and optimization support and enablement with an
 * unsupported reason. Readings, settings and insights sit in the nested Measurements, Settings and
 * Insights objects, each null until set. With no access modifier, the class is internal.
 */
using ObveDex.Core.Models.Enums;
namespace ObveDex.Core.Models.Dtos.SmartControlDtos;

class DeviceDto
{
	public string Id { get; set; }
	public string Name { get; set; }
	public string CustomDeviceName { get; set; }
	public string LogoURL { get; set; }
	public string CarImageURL { get; set; }
	public ProductType ProductType { get; set; }
	public string Integration { get; set; }
	public string Manufacturer { get; set; }
	public bool Connected { get; set; }
	public bool MissingLocation { get; set; }
	public DeviceMeasurementDto Measurements { get; set; }
	public bool Pending { get; set; }
	public bool OptimizationSupported { get; set; }
	public string UnsupportedReason { get; set; }
	public bool OptimizationEnabled { get; set; }
	public DeviceSettingsDto Settings { get; set; }
	public DeviceInsightsDto Insights { get; set; }
}
