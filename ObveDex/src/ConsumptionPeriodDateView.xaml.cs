/*
 * A content view with no behaviour of its own; its constructor only builds the markup's elements.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
 
namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsumptionPeriodDateView : ContentView
    {
        public ConsumptionPeriodDateView()
        {
            // Elements named in the markup stay null until this call assigns them.
            InitializeComponent();          
        }
    }
}
