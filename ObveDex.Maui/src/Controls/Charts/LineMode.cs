/*
 * Whether line charts join their points with straight segments or a spline.
 */
namespace ObveDex.Maui.Controls.Charts;

public enum LineMode
{
	Straight,
	Spline
}
