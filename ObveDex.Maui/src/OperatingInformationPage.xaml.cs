/*
 * Builds the page from its XAML and binds its controls to the view model passed in.
 */
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;
using Microsoft.Maui.Graphics;

namespace ObveDex.Maui;

public partial class OperatingInformationPage : ContentPageBase
{
    public OperatingInformationPage(OperatingInformationViewModel viewModel)
	{
		InitializeComponent();

		BindingContext = viewModel;
	}
}
