/*
 * Runs the page's search filtering: pressing the search bar's button asks the bound agreements
 * view model to refilter.
 */
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class AgreementsPage : ContentPageBase
{
    async void CustomSearchBar_SearchButtonPressed(System.Object sender, System.EventArgs e) {
      await (this.BindingContext as AgreementsVM).FilterAgreements();
    }
}
