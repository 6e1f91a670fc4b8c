/*
 * A series' item under the slider, with the item after it and the series it belongs to.
 */
namespace ObveDex.Maui.Controls.Charts;

public class ChartValueItemParam
{
    public ChartValueItem ChartValueItem { get; set; }

    public ChartValueItem NextChartValueItem { get; set; }

    public ChartItem Parent { get; set; }
}
