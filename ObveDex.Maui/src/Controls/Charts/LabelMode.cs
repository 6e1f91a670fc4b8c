/*
 * Which axis labels a chart shows, ranging from none to all.
 */
namespace ObveDex.Maui.Controls.Charts;

public enum LabelMode
{
	None,
	StartEnd,
	StartCenterEnd,
	Populated,
	All
}
