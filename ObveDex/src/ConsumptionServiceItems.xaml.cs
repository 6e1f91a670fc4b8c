/*
 * Backs a compiled-XAML panel whose constructor only loads its markup, so all its data and
 * commands come through bindings.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Lannoza.Core.Shared.ViewModels;

namespace ObveDex {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsumptionServiceItems : ContentView {
        public ConsumptionServiceItems() {
            // Builds the markup's element tree, so no child view exists before this call.
            InitializeComponent();
        }
    }
}
