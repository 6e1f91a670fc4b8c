/*
 * Builds the page's XAML-defined controls, then binds them to the injected view model and keeps
 * the injected popup navigation service in a field.
 */
using ObveDex.Maui.ViewModels;
using Microsoft.Maui.Controls;
using ObveDex.Maui.Services.NavigationServices;
using Microsoft.Maui.Controls.Shapes;
using ObveDex.Maui.Utils;
using Microsoft.Maui.Graphics;
using ObveDex.Maui.Extensions;
using ObveDex.Maui.Resources.Languages;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using ObveDex.Maui.Models;

namespace ObveDex.Maui;

public partial class AgreementProposalsPage
{
	private readonly AgreementProposalsPageViewModel viewModel;
	private readonly BackgroundPopupNavigationService backgroundPopupNavigationService;
	public AgreementProposalsPage(AgreementProposalsPageViewModel viewModel, BackgroundPopupNavigationService backgroundPopupNavigationService)
	{
		// Runs before BindingContext is set, so the controls it creates exist when their bindings
		// are first evaluated against the view model.
		InitializeComponent();
		// The chained assignment gives the bindings and the field the same view model instance.
		BindingContext = this.viewModel = viewModel;
		this.backgroundPopupNavigationService = backgroundPopupNavigationService;
	}
}
