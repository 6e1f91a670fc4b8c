/*
 * Pairs a selected chart value with its parent series, so handlers can read both the point and the
 * series.
 */
namespace ObveDex.Controls.Charts
{
    public class SelectedValueItemParam
    {
        public SelectedValueItemParam(ChartValueItem chartValueItem, ChartItem parent)
        {
            ChartValueItem = chartValueItem;
            Parent = parent;
        }

        public ChartValueItem ChartValueItem { get; set; }
        public ChartItem Parent { get; set; }
    }
}
