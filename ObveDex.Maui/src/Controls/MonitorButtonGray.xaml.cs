/*
 * A StandardButton subclass whose look comes from its XAML markup.
 */
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace ObveDex.Maui.Controls;

public partial class MonitorButtonGray : StandardButton
{
	public MonitorButtonGray()
	{
		// Builds the XAML-declared elements before anything uses them.
		InitializeComponent();
	}
}
