/*
 * Charge counts and monthly cost and savings for a device; null stands for a value not given.
 */
namespace ObveDex.Core.Models.AppItems.SmartControlItems
{
    public class DeviceInsightsItem
    {
        public int? CountAwayCharge { get; set; }
        public int? CountHomeCharge { get; set; }
        public decimal? MonthlyCost { get; set; }
        public decimal? MonthlySavings { get; set; }
    }
}
