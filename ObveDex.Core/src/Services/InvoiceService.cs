/*
 * Loads invoice lists for a subscription's services or for an address, and caches each list in
 * MemoryRepository. It also downloads invoice PDFs to a local folder before opening them. Each Get
 * method reads the cache, calls its Sync method when the list is missing, empty or a refresh is
 * requested, and then reads the cache again. The Sync method posts the stored token with the
 * parameters, maps each DTO to an InvoiceItem and saves the list under the same key the Get method
 * built.
 */
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos;

namespace ObveDex.Core.Services;
public class InvoiceService : BaseService, IInvoiceService
{
	private readonly ILocalFileSystemService localFileSystemService;
	private readonly IOpenPdfService openPdfService;

	public InvoiceService(ILocalFileSystemService localFileSystemService, IOpenPdfService openPdfService, IHttpClientFactory httpClientFactory) : base(httpClientFactory)
	{
		this.localFileSystemService = localFileSystemService;
		this.openPdfService = openPdfService;
	}

	public async Task<List<InvoiceItem>> GetInvoicesAsync(List<ServiceItem> serviceItems, int months, bool requestForCacheRefresh = false)
	{
		// The key uses only the first service's SubscriptionNr and not the month count, so a list
		// cached for 12 months is returned to a later 3-month request until a refresh is forced.
		var cacheKey = $"{serviceItems.FirstOrDefault().SubscriptionNr}invoices"; 
		var invoices = await MemoryRepository.Current.LoadAsync<List<InvoiceItem>>(key: cacheKey);

		// An empty cached list also triggers a new fetch, so a subscription without invoices is
		// requested again on each call.
		if ((invoices == null || invoices.Count == 0) | requestForCacheRefresh)
		{
			await SyncInvoicesAsync(serviceItems, months);
			invoices = await MemoryRepository.Current.LoadAsync<List<InvoiceItem>>(key: cacheKey);
		}

		return invoices;
	}

	public async Task<List<InvoiceItem>> GetInvoicesByAddressAsync(string address, int months, bool requestForCacheRefresh = false)
	{
		// Normalizes the address into the key: "Ekväg 3" becomes "ekväg 3", then "ekväg3", then
		// "ekvag3invoices". SyncInvoicesByAddressAsync must build the key the same way.
		var cacheKey = $"{address.ToLower().Replace(" ", "").Replace("å", "a").Replace("ä", "a").Replace("ö", "o")}invoices";
		var invoices = await MemoryRepository.Current.LoadAsync<List<InvoiceItem>>(key: cacheKey);

		if ((invoices == null || invoices.Count == 0) | requestForCacheRefresh)
		{
			await SyncInvoicesByAddressAsync(address, months);
			invoices = await MemoryRepository.Current.LoadAsync<List<InvoiceItem>>(key: cacheKey);
		}

		return invoices;
	}

	public async Task GetPDFInvoiceAsync(string invoiceNr)
    {
        // An already downloaded file is reused, so the server is asked for a PDF only the first
        // time for each invoice number.
        if (!localFileSystemService.Exists("Invoices", $"{invoiceNr}.pdf"))
        {
            var token = await SecureRepository.Current.LoadAsync<string>("Token");
			var credentials = new
			{
				Token = token,
				InvoiceNo = invoiceNr
			};
			var data = await MakeRequestAsync<byte[]>
                (url: GetUrl("/invoice/pdf"), HttpMethod.Post, param: credentials, ParseType.BYTES);

            // The folder is created on first use, before the file is written into it.
            if (!localFileSystemService.Exists("Invoices"))
            {
                localFileSystemService.CreateFolder("Invoices");
            }
            localFileSystemService.SaveFile(data, "Invoices", $"{invoiceNr}.pdf");
        }

        await openPdfService.View(PDFOpenContext.ChooseApp, "Invoices", $"{invoiceNr}.pdf");
    }

    public async Task SyncInvoicesAsync(List<ServiceItem> serviceItems, int months)
    {
        // Must equal the key built in GetInvoicesAsync, or the reload there finds no list.
        var cacheKey = $"{serviceItems.FirstOrDefault().SubscriptionNr}invoices";
        var token = await SecureRepository.Current.LoadAsync<string>("Token");
		var servicesArray = serviceItems.ToArray();
        var credentials = new
        {
            Token = token,
            ServiceItems = servicesArray,
			Months = months,
        };
		var invoiceDtos = await MakeRequestAsync<List<InvoiceDto>>
            (url: GetUrl("/Invoice/all"), httpMethod: HttpMethod.Post, param: credentials, parseType: ParseType.JSON);

        var invoices = new List<InvoiceItem>();
        foreach (var item in invoiceDtos)
        {
            invoices.Add(Mapper.ToInvoiceItem(item));
        }

        await MemoryRepository.Current.SaveAsync(key: cacheKey, value: invoices, expireIn: 1);
    }

    public async Task SyncInvoicesByAddressAsync(string address, int months)
    {
        var cacheKey = $"{address.ToLower().Replace(" ", "").Replace("å", "a").Replace("ä", "a").Replace("ö", "o")}invoices";
        var token = await SecureRepository.Current.LoadAsync<string>("Token");
        var credentials = new
        {
            Token = token,
            Address = address,
            Months = months,
        };
        var invoiceDtos = await MakeRequestAsync<List<InvoiceDto>>
            (url: GetUrl("/Invoice/byaddress"), httpMethod: HttpMethod.Post, param: credentials, parseType: ParseType.JSON);

        var invoices = new List<InvoiceItem>();
        foreach (var item in invoiceDtos)
        {
            invoices.Add(Mapper.ToInvoiceItem(item));
        }
        
        await MemoryRepository.Current.SaveAsync(key: cacheKey, value: invoices, expireIn: 1);
    }
}
