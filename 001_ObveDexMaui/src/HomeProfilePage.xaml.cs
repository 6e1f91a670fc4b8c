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
    }

    void OnEntryTextChanged(object sender, TextChangedEventArgs e)
    {
        var viewModel = BindingContext as HomeProfileViewModel;
        viewModel.HandleTextChanged();
    }
}
