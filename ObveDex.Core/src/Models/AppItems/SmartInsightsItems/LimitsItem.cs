/*
 * Numeric bounds for an input: minimum, maximum and step size.
 */
namespace ObveDex.Core.Models.AppItems.SmartInsightsItems
{
    public class LimitsItem
    {
        public double Min { get; set; }
        public double Max { get; set; }
        public double Step { get; set; }
    }
}
