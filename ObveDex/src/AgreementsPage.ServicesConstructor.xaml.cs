/*
 * Builds the agreements page, whose XAML layout is compiled at build time.
 */
using ObveDex.Core.Models;
using ObveDex.Helpers;
using ObveDex.Services;
using ObveDex.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class AgreementsPage : ContentPage
    {
        public AgreementsPage ()
        {
            // Loads the XAML-defined layout; named elements stay null until this call returns.
            InitializeComponent ();
        }
    }
}
