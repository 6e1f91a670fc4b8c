/*
 * Pairs a selected chart point with the ChartItem it belongs to; both are set through the
 * constructor.
 */
namespace ObveDex.Maui.Controls.Charts;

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
