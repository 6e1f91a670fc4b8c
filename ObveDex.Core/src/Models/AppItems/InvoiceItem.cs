/*
 * Describes one invoice: its number, Ocr and payment strings, amount and balance as doubles, and
 * its invoice, expiry and pay dates. Enum values give its source, utility, subscription type and
 * status, and flags mark a credit invoice and whether a PDF exists.
 */
using ObveDex.Core.Models.Enums;
namespace ObveDex.Core.Models.AppItems;

public class InvoiceItem
{
	public bool PdfExists { get; set; }
	public bool IsCreditInvoice { get; set; }
	public SourceType Source { get; set; }
	public UtilityType Utility { get; set; }
	public string InvoiceNumber { get; set; }
	public string SubscriptionNr { get; set; }
	public double Amount { get; set; }
	public double Balance { get; set; }
	public DateTime PayDate { get; set; }
	public DateTime ExpiryDate { get; set; }
	public DateTime InvoiceDate { get; set; }
	public string Payment { get; set; }
	public string Ocr { get; set; }
	public SubscrType SubscriptionType { get; set; }
	public InvoiceStatus Status { get; set; }
}
