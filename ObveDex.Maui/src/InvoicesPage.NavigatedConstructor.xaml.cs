/*
 * Builds the invoices page, binds it to the supplied view model, then tells that model it was
 * navigated to.
 */
using ObveDex.Maui.ViewModels.Invoices;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class InvoicesPage : ContentPageBase
{
    public InvoicesPage(InvoicesViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
        viewModel.NavigatedTo();
    }
}
