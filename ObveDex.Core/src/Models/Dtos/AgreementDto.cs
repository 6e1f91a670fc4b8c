/*
 * Agreement data object holding identity, type and dates, pricing article rows, cost lists with
 * preformatted totals, and add-on offers.
 */
using System;
using System.Collections.Generic;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Models.Dtos
{
    /// <summary>
    /// It has no access modifier, so the class is internal to this assembly, unlike the public DTOs
    /// it references.
    /// </summary>
    class AgreementDto
    {
        public string AgreementId { get; set; }

        public string Produkt { get; set; }

        public string CodeKey { get; set; }

        public String AgreementType { get; set; }

        public DateTime AgreementBegin { get; set; }

        public DateTime AgreementEnd { get; set; }

        public string Descriptions { get; set; }

        public int AgrLengthMonth { get; set; }

        /// <summary>
        /// Starts null, unlike the three cost lists below, so readers must handle a missing list.
        /// </summary>
        public List<ArticleInfoDto> ArticleInfoItems { get; set; }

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

        public string Title { get; set; }

        public AgreementIconType AgreementIconType { get; set; }

        public bool IsFutureAgreement { get; set; }


        /// <summary>
        /// Nullable, so an agreement may have no variable-price date at all.
        /// </summary>
        public DateTime? LatestVariablePriceDate { get; set; }

        /// <summary>
        /// Initialized to an empty list, so VariableCosts, MonthlyCosts and ComparePrices can be
        /// enumerated without a null check unless someone assigns null.
        /// </summary>
        private List<OfferProductArticleDto> _variableCosts = new List<OfferProductArticleDto>();
        public List<OfferProductArticleDto> VariableCosts
        {
            get { return _variableCosts; }
            set { _variableCosts = value; }
        }

        private List<OfferProductArticleDto> _monthlyCosts = new List<OfferProductArticleDto>();
        public List<OfferProductArticleDto> MonthlyCosts
        {
            get { return _monthlyCosts; }
            set { _monthlyCosts = value; }
        }

        private List<OfferProductArticleDto> _comparePrices = new List<OfferProductArticleDto>();
        public List<OfferProductArticleDto> ComparePrices
        {
            get { return _comparePrices; }
            set { _comparePrices = value; }
        }

        /// <summary>
        /// These totals and their entity labels are stored as text, and nothing here recalculates
        /// them from the cost lists.
        /// </summary>
        public string EstimatedMonthlyVatCostTotalWithDiscountFormatted { get; set; }

        public string EstimatedMonthlyEntity { get; set; }

        public string VariableCostEntity { get; set; }

        public string MonthlyCostEntity { get; set; }

        public string MonthlyVatCostTotalWithDiscountFormatted { get; set; }

        public string VariableVatCostTotalWithDiscountFormatted { get; set; }

        /// <summary>
        /// Like ArticleInfoItems, this list starts null.
        /// </summary>
        public List<OfferProductDto> AddOnOffers { get; set; }
    }
}
