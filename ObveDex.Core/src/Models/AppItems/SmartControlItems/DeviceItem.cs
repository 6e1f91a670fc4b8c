/*
 * A connected smart-control device: identity, display names, images, product type, integration and
 * manufacturer, plus status flags (connected, pending, broken, missing location), optimization
 * support, and nested measurements, settings and insights objects.
 */
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Models.AppItems.SmartControlItems
{
    public class DeviceItem
    {
        public string DeviceId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Custom name sits beside the plain Name.
        /// </summary>
        public string CustomDeviceName { get; set; }
        public string LogoUrl { get; set; }
        public string CarImageUrl { get; set; }
        public ProductType ProductType { get; set; }
        public string Integration { get; set; }
        public string Manufacturer { get; set; }
        public bool Connected { get; set; }
        public bool MissingLocation { get; set; }
        /// <summary>
        /// Measurements, Settings and Insights are plain references that nothing here creates, so
        /// each is null unless a caller assigns it.
        /// </summary>
        public DeviceMeasurementItem Measurements { get; set; }
        public bool Pending { get; set; }
        public bool OptimizationSupported { get; set; }
        /// <summary>
        /// Unsupported-reason text sits beside OptimizationSupported.
        /// </summary>
        public string UnsupportedReason { get; set; }
        public bool OptimizationEnabled { get; set; }
        public bool IsBroken { get; set; }
        public DeviceSettingsItem Settings { get; set; }
        public DeviceInsightsItem Insights { get; set; }
    }
}
