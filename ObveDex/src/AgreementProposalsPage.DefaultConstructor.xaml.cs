/*
 * Gives the page a parameterless constructor that does nothing but load its compiled XAML layout.
 */
using Microsoft.AppCenter.Crashes;
using ObveDex.Core;
using ObveDex.Core.Cache;
using ObveDex.Core.Enums;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.DTO;
using ObveDex.Services.WcfService;
using ObveDex.Services.WcfService.Utils;
using ObveDex.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgreementProposalsPage : ContentPage
    {
        public AgreementProposalsPage()
        {
            // This must run before any code uses named XAML elements, because it creates those
            // elements and assigns their fields.
            InitializeComponent();
        }
    }
}
