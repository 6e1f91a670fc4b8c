/*
 * Latest readings for a device: temperatures, power, plug and charge state, state of charge,
 * odometer and range. Every field is nullable, so null stands for a reading that was not given.
 */
using System;

namespace ObveDex.Core.Models.AppItems.SmartControlItems
{
    public class DeviceMeasurementItem
    {
        public decimal? HotWaterTemperature { get; set; }
        public decimal? IndoorTemperature { get; set; }
        public decimal? Power { get; set; }
        public bool? Plugged { get; set; }
        public bool? Charging { get; set; }
        public decimal? StateOfCharge { get; set; }
        public decimal? Odometer { get; set; }
        public decimal? Range { get; set; }
    }
}
