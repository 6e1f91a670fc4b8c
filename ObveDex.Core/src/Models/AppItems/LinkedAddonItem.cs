/*
 * Links an add-on product by id, names and a nested OfferProductItem, with Mandatory and
 * Preselected flags and preformatted price and unit strings.
 */
namespace ObveDex.Core.Models.AppItems;

public class LinkedAddonItem
{
	public int AddOnProductId { get; set; }
	public string AddOnProductName { get; set; }
	public string AddOnProductFriendlyName { get; set; }
	public OfferProductItem AddonProduct { get; set; }
	public bool Mandatory { get; set; }
	public bool Preselected { get; set; }
	public string DisplayPrice { get; set; }
	public string DisplayUnit { get; set; }
}
