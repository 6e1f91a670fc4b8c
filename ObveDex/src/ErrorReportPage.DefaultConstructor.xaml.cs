/*
 * Gives the error report page a parameterless constructor that builds its layout from compiled
 * XAML.
 */
using ObveDex.ViewModels;
using ObveDex.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ErrorReportPage : ContentPage
  {
    public ErrorReportPage()
    {
      // Creates the XAML-defined content; named elements stay unset until this runs.
      InitializeComponent();
    }
  }
}
