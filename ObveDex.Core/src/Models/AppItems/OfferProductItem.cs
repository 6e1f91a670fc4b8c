/*
 * Describes a product in an offer, with article lists for compare prices, monthly and variable
 * costs, linked add-ons, validity dates and preformatted display strings. Only two members compute
 * anything, and both DisplayPeriod and DisplayPeriodLength check IsFurtherMore first, reading
 * EndDate or ProductLength only when it is false. ComparePrices is the one list that starts empty;
 * every other list property starts null until set.
 */
namespace ObveDex.Core.Models.AppItems;

public class OfferProductItem
{
	/// <summary>
	/// Only use this prop to show which campaign it belongs to.
	/// Not to be used when calling Api towards servicetjanst. There is proper props for it below
	/// </summary>
	public string ProductGroupName { get; set; }

	/// <summary>
	/// The backing field starts as an empty list, so ComparePrices reads as non-null until a caller
	/// assigns null.
	/// </summary>
	private List<OfferProductArticleItem> _comparePrices = new List<OfferProductArticleItem>();
	public List<OfferProductArticleItem> ComparePrices

	{
		get { return _comparePrices; }
		set { _comparePrices = value; }
	}
	public List<OfferProductArticleItem> MonthlyCosts { get; set; }
	public List<OfferProductArticleItem> VariableCosts { get; set; }
	public int OfferId { get; set; }
	public int PriceTypeId { get; set; }
	public int ProductId { get; set; }
	public int ProductTypeId { get; set; }
	public int ProductLength { get; set; }
	public int Sorting { get; set; }
	public string ProductName { get; set; }
	public string ProductImage { get; set; }
	public string ProductDescription { get; set; }
	public string FriendlyName { get; set; }

	/// <summary>
	/// Builds the start date as yyyy-MM-dd and a spaced dash, then either " Tillsvidare" with its
	/// own leading space when IsFurtherMore is set, or the end date in the same format; EndDate is
	/// not read in the first case.
	/// </summary>
	public string DisplayPeriod
	{
		get { return StartDate.ToString("yyyy-MM-dd") + " - " + (IsFurtherMore ? " Tillsvidare" : EndDate.ToString("yyyy-MM-dd")); }
	}

	public string DisplayPeriodLength
	{
		get
		{
			if (IsFurtherMore)
			{
				return "Tillsvidare";
			}
			else
			{
				try
				{
					int yearAsInt = 0;
					int monthAsInt = 0;

					// Below 12 the count is shown as it is with "mån" appended, so 5 gives "5
					// mån"; zero and negative values also take this branch, giving "0 mån" or "-3
					// mån".
					if(ProductLength < 12)
					{
						return ProductLength + " mån";
					}
					else
					{
						// Exact multiples of 12 show only the quotient, so 24 gives "2 år".
						if(ProductLength % 12 == 0)
						{
							//no months
							yearAsInt = (ProductLength / 12);

							return yearAsInt + " år";
						}
						else
						{
							// Otherwise both quotient and remainder are shown: 30 gives 2 and 6,
							// so "2 år 6 mån".
							yearAsInt = (ProductLength / 12);
							monthAsInt = (ProductLength % 12);

							return yearAsInt + " år "+ monthAsInt + " mån";
						}
					}
				}
				catch (Exception ex)
				{
					return "";
				}
			}

		}
	}

	public int ProductGroupId { get; set; }
	public string ProductDescriptionPopup { get; set; }
	public string CampaignWebProdName { get; set; }
	public string ConfirmText { get; set; }

	public DateTime StartDate { get; set; }
	public DateTime ValidTo { get; set; }
	public DateTime ValidFrom { get; set; }
	public int Min { get; set; }
	public int Max { get; set; }
	public bool BelongsToCampaign { get; set; }
	public bool NeedConfirm { get; set; }
	public bool IsMultiChoice { get; set; }
	public List<OfferProductArticleItem> Articles { get; set; }

	public List<LinkedAddonItem> LinkedAddons { get; set; }

	public double EstimatedMonthlyPrice { get; set; }
	public string EstimatedMonthlyVatCostTotalWithDiscountFormatted { get; set; }
	public string EstimatedMonthlyEntity { get; set; }

	public string VariableCostEntity { get; set; }
	public string MonthlyCostEntity { get; set; }

	public string MonthlyVatCostTotalWithDiscountFormatted { get; set; }
	public string VariableVatCostTotalWithDiscountFormatted { get; set; }
	public string SigningFeedback { get; set; }
	public string AddingFeedback { get; set; }

	public DateTime EndDate { get; set; }
	/// <summary>
	/// When true, both display properties skip EndDate and ProductLength and show the fixed text
	/// instead.
	/// </summary>
	public bool IsFurtherMore { get; set; }

	public bool ShowProductDescription { get; set; }

	#region Filter wouldnt have been necessary if the new GetCalculations logic would've been impemented earlier
	public DateTime? LatestVariablePriceDate { get; set; }
	public List<DateTime> StartDates { get; set; }
	#endregion
}
