/*
 * Chooses the template for each invoice row from its view model's status, returning one of three
 * template properties that the consumer assigns.
 */
using ObveDex.Core.Models.Enums;
using ObveDex.ViewModels;
using Xamarin.Forms;

namespace ObveDex
{
    public class InvoiceDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate NewInvoiceTemplate { get; set; }
        public DataTemplate ExpiredInvoiceTemplate { get; set; }
        public DataTemplate PartlyPaidTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var model = item as InvoiceItemViewModel;

            // Items of any other type, and statuses such as None, get no template.
            if(model is null)
            {
                return null;
            }
            switch(model.Status)
            {
                case InvoiceStatus.None:
                    return null;
                case InvoiceStatus.Expired:
                    return ExpiredInvoiceTemplate;
                case InvoiceStatus.New:
                    return NewInvoiceTemplate;
                case InvoiceStatus.PartlyPaid:
                    return PartlyPaidTemplate;
            }
            // Reached only by a status value that the switch does not list.
            return null;
        }
    }
}
