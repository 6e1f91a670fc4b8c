/*
 * Builds the agreements page from its compiled XAML and overrides the disappearing hook, which
 * only passes through to the base ContentPage handling.
 */
using ObveDex.Models.Response.Agreements;
using ObveDex.Resources;
using ObveDex.Services.ApiRelated;
using ObveDex.ViewModels;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class AgreementsPage : ContentPage
    {
        public AgreementsPage ()
        {
            // Named XAML elements stay null until this call creates them.
            InitializeComponent ();
        }
        protected override void OnDisappearing ( )
        {
            base.OnDisappearing ( );
        }
    }
}
