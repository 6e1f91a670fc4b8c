/*
 * A positioned chart group label with a value flag and tag.
 */
namespace ObveDex.Maui.Controls.Charts;

public class GroupChartItem
{
	public double Position { get; set; }

	public string Label { get; set; }

	public bool HasValue { get; set; }

	public string Tag { get; set; }
}
