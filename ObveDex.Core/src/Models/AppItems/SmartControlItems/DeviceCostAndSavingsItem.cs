/*
 * A pair of cost and savings amounts, both doubles.
 */
namespace ObveDex.Core.Models.AppItems.SmartControlItems
{
    public class DeviceCostAndSavingsItem
    {
        public double Cost { get; set; }
        public double Savings { get; set; }
    }
}
