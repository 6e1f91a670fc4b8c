/*
 * One price article of an offer or agreement: its price with and without VAT, formatted, and its
 * unit (Entity).
 */
namespace ObveDex.Core.Models.Dtos;

public class OfferProductArticleDto
{
    public int ArticleID { get; set; }
    public string ArticleName { get; set; }
    public double Price { get; set; }
    public double VatPrice { get; set; }
    public string PriceFormatted { get; set; }
    public string VatPriceFormatted { get; set; }
    public string Entity { get; set; }
    public bool IsDiscount { get; set; }
}
