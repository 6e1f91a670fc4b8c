/*
 * One invoice: number, amounts, dates, payment reference, status and the service it bills.
 */
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Models.Dtos;

public class InvoiceDto
{
    public string InvoiceNumber { get; set; }
    public string SubscriptionNr { get; set; }
    /// <summary>
    /// SubscriptionType, Utility and Source use the same enums as the ServicesDto fields of those
    /// names.
    /// </summary>
    public SubscrType SubscriptionType { get; set; }
    public UtilityType Utility { get; set; }
    public SourceType Source { get; set; }
    public double Amount { get; set; }
    public double Balance { get; set; }
    public DateTime InvoiceDate { get; set; }
    public DateTime ExpiryDate { get; set; }
    /// <summary>
    /// PayDate is not nullable, so an invoice with no pay date set reads DateTime.MinValue.
    /// </summary>
    public DateTime PayDate { get; set; }
    public string Payment { get; set; }
    public string Ocr { get; set; }
    public InvoiceStatus Status { get; set; }
    /// <summary>
    /// Only a flag; the PDF content is not part of this type.
    /// </summary>
    public bool PdfExists { get; set; }
    public bool IsCreditInvoice { get; set; }
}
