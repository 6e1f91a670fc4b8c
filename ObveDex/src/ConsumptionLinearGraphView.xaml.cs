/*
 * Only loads the compiled XAML; chart and spinner state come from bindings.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConsumptionLinearGraphView : ContentView
	{
		public ConsumptionLinearGraphView ()
		{
			// Without this call the view shows none of its XAML children.
			InitializeComponent ();
		}
	}
}
