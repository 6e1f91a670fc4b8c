/*
 * MAUI page code-behind that builds its XAML content, then binds it to the view model passed in.
 */
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class MoreAboutHourPricePage : ContentPageBase
{
    public MoreAboutHourPricePage(MoreAboutHourPricePageViewModel moreAboutHourPricePageViewModel)
    {
        InitializeComponent();
        // Child elements inherit this context, so their XAML bindings resolve against the view
        // model.
        BindingContext = moreAboutHourPricePageViewModel;
    }
}
