/*
 * Declares a page whose controls all come from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapPage : ContentPage
    {
        public MapPage()
        {
            // Builds the XAML-defined controls, which don't exist before this call.
            InitializeComponent();
        }
    }
}
