/*
 * Invoice contract reading invoices either by service items or by address over a window of months,
 * with matching sync methods.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ObveDex.Core.Models.AppItems;

namespace ObveDex.Core.Interfaces.Services
{
    public interface IInvoiceService
    {
        /// <summary>
        /// requestForCacheRefresh defaults to false; GetPDFInvoiceAsync returns no data to the
        /// caller.
        /// </summary>
        Task<List<InvoiceItem>> GetInvoicesAsync(List<ServiceItem> serviceItems, int months, bool requestForCacheRefresh = false);

        Task<List<InvoiceItem>> GetInvoicesByAddressAsync(string address, int months, bool requestForCacheRefresh = false);

        Task GetPDFInvoiceAsync(string invoiceNr);

        Task SyncInvoicesAsync(List<ServiceItem> serviceItems, int months);

        Task SyncInvoicesByAddressAsync(string address, int months);
    }
}
