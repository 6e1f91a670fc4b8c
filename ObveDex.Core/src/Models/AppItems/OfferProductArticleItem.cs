/*
 * Describes one article of an offered product: id, name, raw Price, an Entity string,
 * PriceFormatted and VatPriceFormatted strings, and an IsDiscount flag.
 */
namespace ObveDex.Core.Models.AppItems;

public class OfferProductArticleItem
{
	public int ArticleId { get; set; }
	public string ArticleName { get; set; }
	public double Price { get; set; }
	public string Entity { get; set; }
	public string PriceFormatted { get; set; }
	public string VatPriceFormatted { get; set; }
	public bool IsDiscount { get; set; }
}
