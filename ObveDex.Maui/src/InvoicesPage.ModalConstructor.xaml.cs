/*
 * Builds the invoices page around its view model, which becomes its binding context; the filter
 * expander's open state follows the view model, and the page subscribes to its property changes.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class InvoicesPage : ContentPageBase
{
    public InvoicesPage([System.Diagnostics.CodeAnalysis.NotNull] InvoicesModalViewModel viewModel) : base()
    {
        // This must run first, because it creates the XAML-named FilterExpander used below.
        InitializeComponent();
        BindingContext = viewModel;

        FilterExpander.SetBinding(Expander.IsExpandedProperty, new Binding(nameof(InvoicesModalViewModel.IsFilterExternallyExpanded), source: ViewModel));

        ViewModel.PropertyChanged += ViewModel_PropertyChanged;
    }
}
