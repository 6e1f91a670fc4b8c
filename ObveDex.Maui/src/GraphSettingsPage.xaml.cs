/*
 * Code-behind that builds this page's compiled XAML, then makes the supplied graph settings view
 * model the source for its bindings.
 */
using Microsoft.Maui.Controls.Xaml;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class GraphSettingsPage : ContentPageBase
{
	public GraphSettingsPage(GraphSettingsViewModel graphSettingsViewModel)
	{
		InitializeComponent();

		BindingContext = graphSettingsViewModel;
	}
}
