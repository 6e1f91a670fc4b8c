/*
 * Code-behind for a XAML view that only loads its markup.
 */
namespace ObveDex.Maui.Views.Services;

public partial class PeriodPicker
{
    public PeriodPicker()
	{
		// Builds the controls declared in the matching XAML.
		InitializeComponent();
    }
}
