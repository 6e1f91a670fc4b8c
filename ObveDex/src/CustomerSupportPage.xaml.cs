/*
 * Code-behind for a Xamarin.Forms page whose layout comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerSupportPage : ContentPage
    {
        public CustomerSupportPage()
        {
            // Builds the XAML-defined controls; code using them must run after this call.
            InitializeComponent();
        }
    }
}
