using ObveDex.Maui.ViewModels;

namespace ObveDex.Maui.Views.Services;

/// <summary>
/// Provides a ContentView with the arrows for switching time periods + a date picker to switch to a specific period
/// </summary>
public partial class TimeSelectionArrows : ContentView
{
	/// <summary>
	/// Initializes a new object of <see cref="TimeSelectionArrows"/>
	/// </summary>
	public TimeSelectionArrows()
	{
		InitializeComponent();
	}
}
