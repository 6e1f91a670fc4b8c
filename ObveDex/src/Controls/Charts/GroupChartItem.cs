/*
 * A group label at a chart position, flagged for whether it holds a value.
 */
namespace ObveDex.Controls.Charts
{
    public class GroupChartItem
    {
        public double Position { get; set; }
        public string Label { get; set; }
        public bool HasValue { get; set; }
        public string Tag { get; set; }
    }
}
