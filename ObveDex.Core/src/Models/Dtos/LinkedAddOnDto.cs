/*
 * An add-on linked to an offer: the add-on product itself and whether it is mandatory or
 * preselected.
 */
namespace ObveDex.Core.Models.Dtos;

public class LinkedAddOnDto
{
    public int AddOnProductId { get; set; }
    public string AddOnProductName { get; set; }
    public string AddOnProductFriendlyName { get; set; }
    public OfferProductDto AddonProduct { get; set; }
    public bool Mandatory { get; set; }
    public bool Preselected { get; set; }
}
