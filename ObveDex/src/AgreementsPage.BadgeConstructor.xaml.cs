/*
 * Defines the page's constructor, which builds the visual tree from its XAML, compiled at build
 * time per the class attribute.
 */
using Plugin.Badge.Abstractions;
using ObveDex.Core.Network;
using ObveDex.Core.Network.Apis;
using ObveDex.Helpers;
using ObveDex.ViewModels;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgreementsPage : ContentPage
    {
        public AgreementsPage()
        {
            // Named XAML elements stay null until this generated call runs, so code using them
            // must come after it.
            InitializeComponent();
        }
    }
}
