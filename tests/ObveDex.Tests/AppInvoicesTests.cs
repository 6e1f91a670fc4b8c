/*
 * Checks each invoice status's text, expired flag, formatted amount and card, plus which open
 * invoice InvoicesViewModel shows and which invoices go to its history. WithInvoices swaps
 * IPlatformApplication.Current, while the view model is constructed, for one whose provider
 * answers IInvoiceService with the test's Invoices class and every other type from the real
 * services. Invoices returns its list and records whether it was asked by services or by address.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Enums;
using ObveDex.Maui;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Tests;

/// <summary>The invoices page: which invoice is shown as the current one, which go to the history, and how each status reads.</summary>
public class AppInvoicesTests
{
    [Theory]
    [InlineData(InvoiceStatus.New, "Ny", false, "new")]
    [InlineData(InvoiceStatus.Expired, "Obetald", true, "expired")]
    [InlineData(InvoiceStatus.PartlyPaid, "Delbetald", false, "partly")]
    [InlineData(InvoiceStatus.Transferred, "Kredit", false, null)]
    [InlineData(InvoiceStatus.Paid, "Betald", false, null)]
    public void A_status_gives_its_text_its_colour_and_its_card(InvoiceStatus status, string text, bool expired, string card)
    {
        AppPlatformSetup.Init();
        // Three separate DataTemplate instances let Assert.Same tell which one the selector
        // returned.
        var templates = new Dictionary<string, DataTemplate> { ["new"] = new(), ["expired"] = new(), ["partly"] = new() };
        var selector = new InvoiceDataTemplateSelector { NewInvoiceTemplate = templates["new"], ExpiredInvoiceTemplate = templates["expired"], PartlyPaidTemplate = templates["partly"] };
        // An amount of 1843.5 reads "1 843,50": space-grouped thousands and two decimals after a
        // comma.
        var invoice = new InvoiceItemViewModel { Status = status, Amount = 1843.5, OCR = "51002316" };

        Assert.Equal((text, expired, "1 843,50"), (invoice.StatusTranslated, invoice.HasExpired, invoice.DisplayAmount.Replace('\u00a0', ' ')));
        // Transferred and Paid invoices get no card, so the selector returns null for them.
        Assert.Same(card is null ? null : templates[card], selector.SelectTemplate(invoice, new ContentView()));
    }

    [Theory]
    [InlineData(new[] { InvoiceStatus.Paid, InvoiceStatus.New, InvoiceStatus.PartlyPaid, InvoiceStatus.Expired, InvoiceStatus.Transferred }, "expired")]
    [InlineData(new[] { InvoiceStatus.Paid, InvoiceStatus.New, InvoiceStatus.PartlyPaid }, "partly")]
    [InlineData(new[] { InvoiceStatus.New, InvoiceStatus.Paid }, "new")]
    [InlineData(new[] { InvoiceStatus.Paid, InvoiceStatus.Transferred }, null)]
    public async Task The_worst_open_invoice_is_shown_and_the_settled_ones_go_to_the_history(InvoiceStatus[] statuses, string shown)
    {
        // Each status becomes an invoice numbered by its index. The rows expect expired to win
        // over partly paid and partly paid over new, with paid and transferred ones in the history
        // in input order.
        var invoices = new Invoices(statuses.Select((s, i) => new InvoiceItem { InvoiceNumber = $"{i}", Status = s, Ocr = "1" }).ToList());
        var viewModel = WithInvoices(invoices, () => new InvoicesViewModel());

        // An empty Services list still takes the by-services path, as the AskedBy check shows.
        await viewModel.LoadData(new SubscriptionItem { Services = [] });

        Assert.Equal((shown == "expired", shown == "partly", shown == "new"), (viewModel.ShowExpiredInvoice, viewModel.ShowPartlyPaidInvoice, viewModel.ShowNewInvoice));
        Assert.Equal(statuses.Where(s => s is InvoiceStatus.Paid or InvoiceStatus.Transferred), viewModel.PaidInvoices.Select(x => x.Status));
        Assert.Equal("services", invoices.AskedBy);
    }

    [Fact]
    public async Task An_inactive_facility_gets_its_invoices_by_address()
    {
        var invoices = new Invoices([]);
        var viewModel = WithInvoices(invoices, () => new InvoicesViewModel());

        await viewModel.LoadData(new SubscriptionItem { IsInactiveSubscription = true, SubscriptionAddress = "Storgatan 1" });

        // An inactive facility is asked by its address, and an empty answer sets NoInvoices.
        Assert.Equal(("Storgatan 1", true), (invoices.AskedBy, viewModel.NoInvoices));
    }

    /// <summary>Builds the view model while the app's services answer IInvoiceService with the given one.</summary>
    static T WithInvoices<T>(IInvoiceService invoices, Func<T> create)
    {
        AppPlatformSetup.Init();
        var current = IPlatformApplication.Current;
        // The override lasts only while create runs, so only what the view model resolves during
        // construction comes from it. The finally block puts the real platform back even if
        // construction throws.
        IPlatformApplication.Current = new Platform(new Provider(current.Services, invoices), current.Application);
        try { return create(); }
        finally { IPlatformApplication.Current = current; }
    }

    record Platform(IServiceProvider Services, IApplication Application) : IPlatformApplication;

    record Provider(IServiceProvider Inner, IInvoiceService Invoices) : IServiceProvider
    {
        /// <summary>
        /// Only IInvoiceService is answered here, and every other type goes to the real provider.
        /// </summary>
        public object GetService(Type type) => type == typeof(IInvoiceService) ? Invoices : Inner.GetService(type);
    }

    class Invoices(List<InvoiceItem> items) : IInvoiceService
    {
        /// <summary>
        /// Holds the literal "services" or the address passed in, whichever fetch ran last.
        /// </summary>
        public string AskedBy { get; private set; }
        public Task<List<InvoiceItem>> GetInvoicesAsync(List<ServiceItem> serviceItems, int months, bool requestForCacheRefresh = false) { AskedBy = "services"; return Task.FromResult(items); }
        public Task<List<InvoiceItem>> GetInvoicesByAddressAsync(string address, int months, bool requestForCacheRefresh = false) { AskedBy = address; return Task.FromResult(items); }
        public Task GetPDFInvoiceAsync(string invoiceNr) => Task.CompletedTask;
        public Task SyncInvoicesAsync(List<ServiceItem> serviceItems, int months) => Task.CompletedTask;
        public Task SyncInvoicesByAddressAsync(string address, int months) => Task.CompletedTask;
    }
}
