/*
 * One compatible model: its name, product type and flags saying whether optimization is enabled
 * and whether odometer, charging status and battery state readings are available.
 */
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Models.AppItems.SmartControlItems
{
    public class CompatibleModelItem
    {
        public string Name { get; set; }
        public ProductType ProductType { get; set; }
        public bool OptimizationEnabled { get; set; }
        public bool OdometerAvailable { get; set; }
        public bool ChargingStatusAvailable { get; set; }
        public bool BatteryStateAvailable { get; set; }
    }
}
