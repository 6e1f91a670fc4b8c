/*
 * Creates the map page and loads its layout from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapPage : ContentPage
    {
        public MapPage()
        {
            // Elements named in the XAML stay null until this call runs.
            InitializeComponent();
        }
    }
}
