/*
 * Wraps a single OfferProductArticleDto as its Article.
 */
using ObveDex.Core.Models.Dtos;
namespace ObveDex.Core.Models.AppItems;

public class LinkedAddonOfferProductItem
{
	public OfferProductArticleDto Article { get; set; }
}
