/*
 * Holds one proposal card for binding: title, prices with their units, periods, start dates,
 * descriptions, identifiers, several collections of article rows, add-ons, and an expand flag
 * toggled by a command. Setters skip a value equal to the stored one (ordinal for strings, by
 * reference for collections). Otherwise they store it, call OnPropertyChanged for each derived
 * accessibility string that reads the field, and then call it for their own name. Four read-only
 * strings combine Title, the variable cost pair and the monthly cost pair into spoken text,
 * rebuilt on every read. The command is the only member whose behavior goes beyond storing values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace ObveDex.Maui.ViewModels;

public class ProposalItemViewModel : BaseViewModel
{
    /// <summary>
    /// Created on the first read and then reused, so every binding gets the same Command instance.
    /// </summary>
    ICommand showMoreAgreementInfoCommand;

    public ICommand ShowMoreAgreementInfoCommand
    {
        get
        {
            // The ?? assignment builds the command only while the field is null. Each execution
            // flips IsMoreAgreementInfoEnabled from false to true or from true to false, and that
            // setter raises the notifications. No can-execute delegate is given, so the command is
            // always executable.
            return showMoreAgreementInfoCommand ?? (showMoreAgreementInfoCommand = new Command(() =>
            {
                if (IsMoreAgreementInfoEnabled == false)
                {
                    IsMoreAgreementInfoEnabled = true;
                }
                else
                {
                    IsMoreAgreementInfoEnabled = false;
                }
            }));
        }
    }

    bool moreAgreementInfoEnabled;

    /// <summary>
    /// IsMoreAgreementInfoEnabled
    /// </summary>
    public bool IsMoreAgreementInfoEnabled
    {
        get { return moreAgreementInfoEnabled; }
        set
        {
            if (moreAgreementInfoEnabled == value)
                return;
            moreAgreementInfoEnabled = value;
            // ShowMoreAgreementInfoCommand is notified before the flag itself; its getter returns
            // the cached instance either way.
            OnPropertyChanged(nameof(ShowMoreAgreementInfoCommand));
            OnPropertyChanged(nameof(IsMoreAgreementInfoEnabled));
        }
    }

    int proposalProductLength;

    /// <summary>
    /// ProductLength
    /// </summary>
    public int ProductLength
    {
        get { return proposalProductLength; }
        set
        {
            if (proposalProductLength == value)
                return;
            // The length is stored as given, with no range check.
            proposalProductLength = value;
            OnPropertyChanged(nameof(ProductLength));
        }
    }


    string proposalTitle;

    /// <summary>
    /// Title
    /// </summary>
    public string Title
    {
        get { return proposalTitle; }
        set
        {
            if (string.Equals(proposalTitle, value, StringComparison.Ordinal))
                return;
            proposalTitle = value;
            // Title opens both folded accessibility strings, so both are notified; the two header
            // strings do not read Title.
            OnPropertyChanged(nameof(ProposalAgreementFoldedAccessibility));
            OnPropertyChanged(nameof(ProposalMonthlyAgreementFoldedAccessibility));
            OnPropertyChanged(nameof(Title));
        }
    }

    bool isFirstFurtherMore;

    /// <summary>
    /// IsFirstFurtherMore
    /// </summary>
    public bool IsFirstFurtherMore
    {
        get { return isFirstFurtherMore; }
        set
        {
            if (isFirstFurtherMore == value)
                return;
            isFirstFurtherMore = value;
            OnPropertyChanged(nameof(IsFirstFurtherMore));
        }
    }

    /// <summary>
    /// This is a plain flag that no derived property reads, so only its own name is notified.
    /// </summary>
    bool isFirstFast;

    /// <summary>
    /// IsFirstFast
    /// </summary>
    public bool IsFirstFast
    {
        get { return isFirstFast; }
        set
        {
            if (isFirstFast == value)
                return;
            isFirstFast = value;
            OnPropertyChanged(nameof(IsFirstFast));
        }
    }

    List<DateTime> proposalStartDates;

    /// <summary>
    /// StartDates
    /// </summary>
    public List<DateTime> StartDates
    {
        get { return proposalStartDates; }
        set
        {
            // Reference equality: assigning a different list notifies, while changing items in the
            // same list does not.
            if (Equals(proposalStartDates, value))
                return;
            proposalStartDates = value;
            OnPropertyChanged(nameof(StartDates));
        }
    }

    string proposalAgreementHeaderIcon;

    /// <summary>
    /// AgreementHeaderIcon
    /// </summary>
    public string AgreementHeaderIcon
    {
        get { return proposalAgreementHeaderIcon; }
        set
        {
            if (string.Equals(proposalAgreementHeaderIcon, value, StringComparison.Ordinal))
                return;
            proposalAgreementHeaderIcon = value;
            OnPropertyChanged(nameof(AgreementHeaderIcon));
        }
    }

    string proposalEstimatedMonthlyPrice;

    /// <summary>
    /// EstimatedMonthlyPrice
    /// </summary>
    public string EstimatedMonthlyPrice
    {
        get { return proposalEstimatedMonthlyPrice; }
        set
        {
            // Unlike MonthlyCost, this value is not part of any accessibility string.
            if (string.Equals(proposalEstimatedMonthlyPrice, value, StringComparison.Ordinal))
                return;
            proposalEstimatedMonthlyPrice = value;
            OnPropertyChanged(nameof(EstimatedMonthlyPrice));
        }
    }

    string proposalPeriod;

    /// <summary>
    /// Period
    /// </summary>
    public string Period
    {
        get { return proposalPeriod; }
        set
        {
            if (string.Equals(proposalPeriod, value, StringComparison.Ordinal))
                return;
            proposalPeriod = value;
            OnPropertyChanged(nameof(Period));
        }
    }

    string proposalPeriodLength;

    /// <summary>
    /// PeriodLength
    /// </summary>
    public string PeriodLength
    {
        get { return proposalPeriodLength; }
        set
        {
            if (string.Equals(proposalPeriodLength, value, StringComparison.Ordinal))
                return;
            proposalPeriodLength = value;
            OnPropertyChanged(nameof(PeriodLength));
        }
    }

    DateTime proposalStartDate;

    /// <summary>
    /// StartDate
    /// </summary>
    public DateTime StartDate
    {
        get { return proposalStartDate; }
        set
        {
            // DateTime.Equals compares ticks only and ignores Kind.
            if (DateTime.Equals(proposalStartDate, value))
                return;
            proposalStartDate = value;
            OnPropertyChanged(nameof(StartDate));
        }
    }

    /// <summary>
    /// ProposalAgreementFoldedAccessibility
    /// </summary>
    public string ProposalAgreementFoldedAccessibility
    {
        // Title, a period and a space, then VariableCost and VariableCostEntity. Title "Fixed",
        // "1.23" and "kr/kWh" read "Fixed. 1.23 kr/kWh"; null parts become empty and leave the
        // punctuation and spaces behind.
        get { return Title + ". " + $"{VariableCost} {VariableCostEntity}"; }
    }

    /// <summary>
    /// ProposalMonthlyAgreementFoldedAccessibility
    /// </summary>
    public string ProposalMonthlyAgreementFoldedAccessibility
    {
        // Built exactly like the folded string above from the same three values, so the two always
        // return equal text.
        get { return Title + ". " + $"{VariableCost} {VariableCostEntity}"; }
    }

    /// <summary>
    /// MonthlyPayHeaderAccessibility
    /// </summary>
    public string MonthlyPayHeaderAccessibility
    {
        // A fixed label followed by MonthlyCost and its unit: "49" and "kr" give "Månadsavgift. 49
        // kr". Only the two monthly setters notify this property.
        get { return "Månadsavgift. " + $"{MonthlyCost} {MonthlyCostEntity}"; }
    }

    /// <summary>
    /// KillowattPriceHeaderAccessibility
    /// </summary>
    public string KillowattPriceHeaderAccessibility
    {
        // Same pattern with a different fixed label and the variable cost pair, which is why
        // VariableCost and VariableCostEntity notify this property.
        get { return "Kilowattimmepris. " + $"{VariableCost} {VariableCostEntity}"; }
    }

    ObservableCollection<ArticleItemViewModel> proposalArticles;

    /// <summary>
    /// Articles
    /// </summary>
    public ObservableCollection<ArticleItemViewModel> Articles
    {
        get { return proposalArticles; }
        set
        {
            // Collections compare by reference, so only assigning a different instance notifies
            // Articles; changes to items inside the collection are reported by the
            // ObservableCollection itself.
            if (Equals(proposalArticles, value))
                return;
            proposalArticles = value;
            OnPropertyChanged(nameof(Articles));
        }
    }

    ObservableCollection<ArticleItemViewModel> proposalComparePrices;

    /// <summary>
    /// ComparePrices
    /// </summary>
    public ObservableCollection<ArticleItemViewModel> ComparePrices
    {
        get { return proposalComparePrices; }
        set
        {
            if (Equals(proposalComparePrices, value))
                return;
            proposalComparePrices = value;
            OnPropertyChanged(nameof(ComparePrices));
        }
    }

    ObservableCollection<ArticleItemViewModel> proposalComparePricesMikroprod;

    /// <summary>
    /// VariableCostArticles
    /// </summary>
    public ObservableCollection<ArticleItemViewModel> VariableCostArticles
    {
        get { return proposalComparePricesMikroprod; }
        set
        {
            if (Equals(proposalComparePricesMikroprod, value))
                return;
            proposalComparePricesMikroprod = value;
            OnPropertyChanged(nameof(VariableCostArticles));
        }
    }

    ObservableCollection<ArticleItemViewModel> proposalComparePricesMicroprodMonthly;

    /// <summary>
    /// MonthlyCostArticles
    /// </summary>
    public ObservableCollection<ArticleItemViewModel> MonthlyCostArticles
    {
        get { return proposalComparePricesMicroprodMonthly; }
        set
        {
            if (Equals(proposalComparePricesMicroprodMonthly, value))
                return;
            proposalComparePricesMicroprodMonthly = value;
            OnPropertyChanged(nameof(MonthlyCostArticles));
        }
    }

    string proposalVariableCost;

    /// <summary>
    /// VariableCost
    /// </summary>
    public string VariableCost
    {
        get { return proposalVariableCost; }
        set
        {
            if (string.Equals(proposalVariableCost, value, StringComparison.Ordinal))
                return;
            proposalVariableCost = value;
            // VariableCost appears in three derived strings, and all three are notified before
            // VariableCost itself.
            OnPropertyChanged(nameof(ProposalAgreementFoldedAccessibility));
            OnPropertyChanged(nameof(ProposalMonthlyAgreementFoldedAccessibility));
            OnPropertyChanged(nameof(KillowattPriceHeaderAccessibility));
            OnPropertyChanged(nameof(VariableCost));
        }
    }

    string proposalVariableCostEntity;

    /// <summary>
    /// VariableCostEntity
    /// </summary>
    public string VariableCostEntity
    {
        get { return proposalVariableCostEntity; }
        set
        {
            if (string.Equals(proposalVariableCostEntity, value, StringComparison.Ordinal))
                return;
            proposalVariableCostEntity = value;
            // The unit feeds the same three strings as VariableCost, so the same three
            // notifications are raised.
            OnPropertyChanged(nameof(ProposalAgreementFoldedAccessibility));
            OnPropertyChanged(nameof(ProposalMonthlyAgreementFoldedAccessibility));
            OnPropertyChanged(nameof(KillowattPriceHeaderAccessibility));
            OnPropertyChanged(nameof(VariableCostEntity));
        }
    }

    string proposalMonthlyCost;

    /// <summary>
    /// MonthlyCost
    /// </summary>
    public string MonthlyCost
    {
        get { return proposalMonthlyCost; }
        set
        {
            if (string.Equals(proposalMonthlyCost, value, StringComparison.Ordinal))
                return;
            proposalMonthlyCost = value;
            // Only the monthly header string reads MonthlyCost.
            OnPropertyChanged(nameof(MonthlyPayHeaderAccessibility));
            OnPropertyChanged(nameof(MonthlyCost));
        }
    }

    string proposalMonthlyCostEntity;

    /// <summary>
    /// MonthlyCostEntity
    /// </summary>
    public string MonthlyCostEntity
    {
        get { return proposalMonthlyCostEntity; }
        set
        {
            if (string.Equals(proposalMonthlyCostEntity, value, StringComparison.Ordinal))
                return;
            proposalMonthlyCostEntity = value;
            OnPropertyChanged(nameof(MonthlyPayHeaderAccessibility));
            OnPropertyChanged(nameof(MonthlyCostEntity));
        }
    }

    string proposalDescription;

    /// <summary>
    /// Description
    /// </summary>
    public string Description
    {
        get { return proposalDescription; }
        set
        {
            if (string.Equals(proposalDescription, value, StringComparison.Ordinal))
                return;
            proposalDescription = value;
            OnPropertyChanged(nameof(Description));
        }
    }

    bool showDescription;

    /// <summary>
    /// ShowDescription
    /// </summary>
    public bool ShowDescription
    {
        get { return showDescription; }
        set
        {
            // Stored independently of Description; nothing here derives it from whether
            // Description is empty.
            if (showDescription == value)
                return;
            showDescription = value;
            OnPropertyChanged(nameof(ShowDescription));
        }
    }

    bool isFurtherMore;

    /// <summary>
    /// IsFurtherMore
    /// </summary>
    public bool IsFurtherMore
    {
        get { return isFurtherMore; }
        set
        {
            if (isFurtherMore == value)
                return;
            isFurtherMore = value;
            OnPropertyChanged(nameof(IsFurtherMore));
        }
    }

    string latestVariablePriceDate;

    /// <summary>
    /// LatestVariablePriceDate
    /// </summary>
    public string LatestVariablePriceDate
    {
        get { return latestVariablePriceDate; }
        set
        {
            // Kept as display text; it is compared ordinally and never parsed here.
            if (string.Equals(latestVariablePriceDate, value, StringComparison.Ordinal))
                return;
            latestVariablePriceDate = value;
            OnPropertyChanged(nameof(LatestVariablePriceDate));
        }
    }

    ObservableCollection<AddonItemViewModel> proposalAddons;

    public ObservableCollection<AddonItemViewModel> Addons
    {
        get { return proposalAddons; }
        set
        {
            // Reference check, as for the other collections.
            if (Equals(proposalAddons, value))
                return;
            proposalAddons = value;
            OnPropertyChanged(nameof(Addons));
        }
    }

    int proposalOfferId;

    /// <summary>
    /// OfferId
    /// </summary>
    public int OfferId
    {
        get { return proposalOfferId; }
        set
        {
            // Ids start at 0, so setting 0 on a new instance raises nothing.
            if (proposalOfferId == value)
                return;
            proposalOfferId = value;
            OnPropertyChanged(nameof(OfferId));
        }
    }

    int proposalProductId;

    /// <summary>
    /// ProductId
    /// </summary>
    public int ProductId
    {
        get { return proposalProductId; }
        set
        {
            if (proposalProductId == value)
                return;
            proposalProductId = value;
            OnPropertyChanged(nameof(ProductId));
        }
    }

    int proposalProductTypeId;

    /// <summary>
    /// ProductTypeId
    /// </summary>
    public int ProductTypeId
    {
        get { return proposalProductTypeId; }
        set
        {
            if (proposalProductTypeId == value)
                return;
            proposalProductTypeId = value;
            OnPropertyChanged(nameof(ProductTypeId));
        }
    }
}
