/*
 * Code-behind for the invoices page. It builds the page, gives the paidInvoices layout items from
 * LoadInvoiceItemTemplate and binds the injected view model.
 */
namespace ObveDex.Maui;

using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

public partial class InvoicesPage : ContentPageBase
{
    public InvoicesPage(InvoicesViewModel viewModel)
    {
        InitializeComponent();
        BindableLayout.SetItemTemplate(paidInvoices, new DataTemplate(LoadInvoiceItemTemplate));

        BindingContext = viewModel;
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);
    }
}
