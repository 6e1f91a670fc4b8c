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
        var transporter = item as InvoiceItemViewModel;
        if (transporter == null)
            return null;
        switch (transporter.Status)
        {
            case Core.Models.Enums.InvoiceStatus.None:
                return null;
            case Core.Models.Enums.InvoiceStatus.Expired:
                return ExpiredInvoiceTemplate;
            case Core.Models.Enums.InvoiceStatus.Unpaid:
                return NewInvoiceTemplate;
            case Core.Models.Enums.InvoiceStatus.Partiallypaid:
                return PartlyPaidTemplate;
            default:
                return null;
        }
    }
}
