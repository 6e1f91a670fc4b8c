/*
 * Charging settings for a device; every field is nullable, so null means unset.
 */
using System;

namespace ObveDex.Core.Models.AppItems.SmartControlItems
{
    public class DeviceSettingsItem
    {
        public int? ChargeUntilHour { get; set; }
        public int? ChargeUntilMinute { get; set; }
        /// <summary>
        /// Stores a date and time, not a duration.
        /// </summary>
        public DateTime? SkipSpoUntil { get; set; }
        public int? MinimumCharge { get; set; }
    }
}
