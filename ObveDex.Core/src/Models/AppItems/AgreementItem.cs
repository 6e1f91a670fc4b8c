/*
 * Describes one customer agreement: its product, type, period, article rows, price-comparison and
 * cost lists, preformatted cost totals and add-on offers. Nearly every member is plain state
 * filled in by whoever builds the item. Only HasArticleItems and DisplayPeriod are computed, and
 * they read the other properties each time they are accessed, so they always reflect the current
 * values.
 */
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Models.AppItems;

public class AgreementItem
{
	public string AgreementId { get; set; }
	public string Produkt { get; set; }
	public string CodeKey { get; set; }
	public string AgreementType { get; set; }
	public DateTime AgreementBegin { get; set; }
	public DateTime AgreementEnd { get; set; }
	public string Descriptions { get; set; }
	public int AgrLengthMonth { get; set; }
	public List<ArticleItem> ArticleItems { get; set; }
	/// <summary>
	/// Reads ArticleItems.Count directly, so ArticleItems must be assigned before this is read; an
	/// empty list gives false.
	/// </summary>
	public bool HasArticleItems => ArticleItems.Count > 0;
	public int TaxId { get; set; }
	public int InvoiceDistTypeId { get; set; }
	public string VchInvoiceDistValue { get; set; }
	public UtilityType Utility { get; set; }
	public string DeliveryTypeName { get; set; }
	public int Sort { get; set; }
	public SubscrType SubscriptionType { get; set; }
	public bool CanRenewAgreement { get; set; }
	public bool CanShowSpotPrices { get; set; }
	public bool IsFurtherMore { get; set; }
	public DateTime? LatestVariablePriceDate { get; set; }
	public string Title { get; set; }
	public AgreementIconType AgreementIconType { get; set; }
	public bool IsFutureAgreement { get; set; }

    /// <summary>
    /// Shows the begin date as yyyy-MM-dd, then " - ", then the end date in the same format. When
    /// IsFurtherMore is true, the word Tillsvidare replaces the end date and AgreementEnd is
    /// ignored.
    /// </summary>
    public string DisplayPeriod => $"{AgreementBegin.ToString("yyyy-MM-dd")} - {(IsFurtherMore ? "Tillsvidare" : AgreementEnd.ToString("yyyy-MM-dd"))}";

	/// <summary>
	/// Starts as an empty list, so ComparePrices is non-null until a caller assigns null.
	/// MonthlyCosts and VariableCosts have no initializer and start as null.
	/// </summary>
	private List<OfferProductArticleItem> _comparePrices = new List<OfferProductArticleItem>();
	public List<OfferProductArticleItem> ComparePrices
	{
		get => _comparePrices;
		set { _comparePrices = value; }
	}

	public List<OfferProductArticleItem> MonthlyCosts { get; set; }
	public List<OfferProductArticleItem> VariableCosts { get; set; }

	public string EstimatedMonthlyVatCostTotalWithDiscountFormatted { get; set; }
	public string EstimatedMonthlyEntity { get; set; }
	public string VariableCostEntity { get; set; }
	public string MonthlyCostEntity { get; set; }

	public string MonthlyVatCostTotalWithDiscountFormatted { get; set; }
	public string VariableVatCostTotalWithDiscountFormatted { get; set; }


    public List<OfferProductItem> AddOnOffers { get; set; }
}
