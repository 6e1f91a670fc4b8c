using ObveDex.Core;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class AgreementSubscribePage : ContentPageBase
{
    #region *** Methods ***    
    //--------------------------------------------------------------------------
    void Grid_Tapped(System.Object sender, Microsoft.Maui.Controls.TappedEventArgs e)
    {
        var vm = (AddonItemViewModel)((Layout)sender).BindingContext;        

        // Only act if Grid is enabled (an exception happend otherwise that cannot be catched!?!)
        if (vm.IsFirstNonAddedAddon ||
            vm.IsAddonSigned)
        {
            vm.ShowAddonInfoCommand.Execute(null);
        }
    }
    #endregion
}
