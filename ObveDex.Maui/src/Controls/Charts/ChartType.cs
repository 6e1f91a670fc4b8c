/*
 * Chart styles: bars, or a line through the points.
 */
namespace ObveDex.Maui.Controls.Charts;

public enum ChartType
{
	Bar,
	Linear
}
