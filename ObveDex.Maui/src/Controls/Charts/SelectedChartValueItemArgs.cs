/*
 * Event data for a touch: where it landed and which points were selected.
 */
using SkiaSharp;

namespace ObveDex.Maui.Controls.Charts;

public class SelectedChartValueItemArgs
{
	public SKPoint TouchedPoint { get; set; }
	public IList<SelectedValueItemParam> ChartValueItems { get; set; }
}
