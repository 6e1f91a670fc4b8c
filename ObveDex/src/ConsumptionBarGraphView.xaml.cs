/*
 * Code-behind that only loads the compiled layout; chart behaviour comes from its bindings and
 * references.
 */
using ObveDex.Controls.Charts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsumptionBarGraphView : ContentView
    {
        public ConsumptionBarGraphView()
        {
            // Builds the named elements that x:Reference links need.
            InitializeComponent();
        }
    }
}
