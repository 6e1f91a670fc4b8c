/*
 * An agreement offer (or add-on) with its product data, validity and start dates, price article
 * lists with preformatted totals, linked add-ons and the texts shown when signing.
 */
namespace ObveDex.Core.Models.Dtos;

/// <summary>
/// Through LinkedAddOns each add-on again holds an OfferProductDto, so an offer and its add-ons
/// share this shape and can nest.
/// </summary>
public class OfferProductDto
{
    public int OfferId { get; set; }
    public int ProductId { get; set; }
    public string ProductName { get; set; }
    public string FriendlyName { get; set; }
    public int ProductGroupId { get; set; }
    public string ProductGroupName { get; set; }
    public int ProductTypeId { get; set; }
    public int PriceTypeID { get; set; }
    public string PriceTypeName { get; set; }
    public string ProductDescription { get; set; }
    public string ProductDescriptionPopup { get; set; }
    public bool ShowProductDescription { get; set; }
    public int ProductLength { get; set; }
    public int Sorting { get; set; }
    public int Min { get; set; }
    public int Max { get; set; }
    public bool IsFurtherMore { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public DateTime ValidFrom { get; set; }
    public DateTime ValidTo { get; set; }
    /// <summary>
    /// Unlike the article lists below, StartDates has no initializer and is null unless set, so
    /// readers must check it before enumerating.
    /// </summary>
    public List<DateTime> StartDates { get; set; }
    /// <summary>
    /// Nullable, so an offer can carry no variable-price date; the DateTime properties above cannot
    /// be empty and read DateTime.MinValue when never set.
    /// </summary>
    public DateTime? LatestVariablePriceDate { get; set; }
    /// <summary>
    /// All five lists start empty, so a new instance can be enumerated without a null check unless
    /// a caller assigns null.
    /// </summary>
    public List<OfferProductArticleDto> Articles { get; set; } = new List<OfferProductArticleDto>();
    public List<OfferProductArticleDto> VariableCosts { get; set; } = new List<OfferProductArticleDto>();
    public List<OfferProductArticleDto> MonthlyCosts { get; set; } = new List<OfferProductArticleDto>();
    public List<OfferProductArticleDto> ComparePrices { get; set; } = new List<OfferProductArticleDto>();
    public List<LinkedAddOnDto> LinkedAddOns { get; set; } = new List<LinkedAddOnDto>();
    /// <summary>
    /// Only this estimated total keeps a numeric value beside its formatted text; the variable and
    /// monthly totals below exist only as preformatted strings.
    /// </summary>
    public double EstimatedMonthlyVatCostTotalWithDiscount { get; set; }
    public string EstimatedMonthlyVatCostTotalWithDiscountFormatted { get; set; }
    public string EstimatedMonthlyEntity { get; set; }
    public string VariableCostEntity { get; set; }
    public string VariableVatCostTotalWithDiscountFormatted { get; set; }
    public string MonthlyCostEntity { get; set; }
    public string MonthlyVatCostTotalWithDiscountFormatted { get; set; }
    public bool NeedConfirm { get; set; }
    public string ConfirmText { get; set; }
    public string SigningFeedback { get; set; }
    public string AddingFeedback { get; set; }
}
