/*
 * Map page whose XAML-built controls take their bindings from the view model passed to the
 * constructor.
 */
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;
using Microsoft.Maui.Maps;

namespace ObveDex.Maui;

public partial class MapPage : ContentPageBase
{
    public MapPage(MapViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
