/*
 * Chooses the invoice row template from an InvoiceItemViewModel's Status. Expired, new and partly
 * paid invoices each get their own template property. Paid invoices, any other status and items of
 * any other type get null.
 */
using ObveDex.Core.Models.Enums;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Maui;

public class InvoiceDataTemplateSelector : DataTemplateSelector
{
    public DataTemplate NewInvoiceTemplate { get; set; }
    public DataTemplate ExpiredInvoiceTemplate { get; set; }
    public DataTemplate PartlyPaidTemplate { get; set; }

    protected override DataTemplate? OnSelectTemplate(object item, BindableObject container)
    {
        // An item that is not an InvoiceItemViewModel gets no template.
        var transporter = item as InvoiceItemViewModel;
        if (transporter == null)
            return null;
        switch (transporter.Status)
        {
            case Core.Models.Enums.InvoiceStatus.Paid:
                return null;
            case Core.Models.Enums.InvoiceStatus.Expired:
                return ExpiredInvoiceTemplate;
            case Core.Models.Enums.InvoiceStatus.New:
                return NewInvoiceTemplate;
            case Core.Models.Enums.InvoiceStatus.PartlyPaid:
                return PartlyPaidTemplate;
            default:
                return null;
        }
    }
}
