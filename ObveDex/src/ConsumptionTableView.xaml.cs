/*
 * Code-behind that builds this view's layout from its compiled XAML when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace ObveDex 
{
 [XamlCompilation (XamlCompilationOptions.Compile)]
 public partial class ConsumptionTableView: ContentView 
 {
    public ConsumptionTableView() =>InitializeComponent();
 }
}
