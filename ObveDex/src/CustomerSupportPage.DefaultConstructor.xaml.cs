/*
 * Gives the customer support page a parameterless constructor that only builds the controls
 * declared in its compiled XAML.
 */
using ObveDex.Core.Events;
using ObveDex.Core.Services;
using ObveDex.ViewModels;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerSupportPage : ContentPage
    {
        public CustomerSupportPage()
        {
            // Named XAML elements stay null until this call returns.
            InitializeComponent();
        }
    }
}
