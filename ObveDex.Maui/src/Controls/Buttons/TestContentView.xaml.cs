/*
 * Code-behind for a placeholder view that only shows a welcome label.
 */
using ObveDex.Core;


namespace ObveDex.Maui.Controls.Buttons
{
	public partial class TestContentView : ContentView
	{
		public TestContentView()
		{
			InitializeComponent();
		}
	}
}
