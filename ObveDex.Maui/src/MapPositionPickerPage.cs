/*
 * Builds the page's XAML-defined content, then binds it to the view model passed in.
 */
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class MapPositionPickerPage: ContentPageBase
{
	public MapPositionPickerPage(MapPositionPickerViewModel viewModel)
	{
		InitializeComponent();

		BindingContext = viewModel;
	}
}
