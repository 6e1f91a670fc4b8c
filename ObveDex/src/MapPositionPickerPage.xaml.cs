/*
 * Code-behind whose constructor only builds the XAML layout; the buttons and busy indicator work
 * through bindings.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapPositionPickerPage : ContentPage
    {
        public MapPositionPickerPage()
        {
            // Creates the controls declared in the XAML, so it must run before any code uses them.
            InitializeComponent();
        }
    }
}
