/*
 * Code-behind for the home profile page. The constructor sets the view model and builds the XAML,
 * then gives five option layouts the option-item template and the missing-values layout the text
 * template. Entry text changes are forwarded to the view model.
 */
using CommunityToolkit.Maui.Core.Extensions;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class HomeProfilePage : ContentPageBase
{
    public HomeProfilePage(HomeProfileViewModel viewModel)
    {
        BindingContext = viewModel;

        InitializeComponent();

        // This runs after InitializeComponent because the named layouts are created there.
        foreach (var optionsLayout in new[] { PropertiesLayout, CookingLayout, AppliancesLayout, CoolingEquipmentsLayout, ExtrasLayout })
            BindableLayout.SetItemTemplate(optionsLayout, CreateOptionItemTemplate());
        BindableLayout.SetItemTemplate(MissingValuesLayout, CreateTextItemTemplate());
    }

    void OnEntryTextChanged(object sender, TextChangedEventArgs e)
    {
        var viewModel = BindingContext as HomeProfileViewModel;
        viewModel.HandleTextChanged();
    }
}
