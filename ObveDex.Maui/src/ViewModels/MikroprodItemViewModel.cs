/*
 * Holds the data of one mikroprod offer for binding: display period, identifiers, product length,
 * start date choices, description and a collection of article rows. Every property is a plain
 * backing field whose setter returns early when the new value equals the stored one. Otherwise the
 * setter stores the value and calls OnPropertyChanged with its own name only; no property here
 * derives from another. Values are read and set elsewhere, and nothing in this class validates or
 * converts them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ObveDex.Maui.ViewModels;

public class MikroprodItemViewModel : BaseViewModel
{
    string mikroprodDisplayPeriod;

    /// <summary>
    /// DisplayPeriod
    /// </summary>
    public string DisplayPeriod
    {
        get { return mikroprodDisplayPeriod; }
        set
        {
            // Ordinal comparison is case-sensitive and counts null as equal to null, so clearing a
            // period that is already null raises nothing.
            if (string.Equals(mikroprodDisplayPeriod, value, StringComparison.Ordinal))
                return;
            mikroprodDisplayPeriod = value;
            OnPropertyChanged(nameof(DisplayPeriod));
        }
    }

    int mikroprodProductTypeId;

    /// <summary>
    /// ProductTypeId
    /// </summary>
    public int ProductTypeId
    {
        get { return mikroprodProductTypeId; }
        set
        {
            // Integer fields default to 0 until set, so assigning 0 on a fresh instance does not
            // notify.
            if (mikroprodProductTypeId == value)
                return;
            mikroprodProductTypeId = value;
            OnPropertyChanged(nameof(ProductTypeId));
        }
    }

    string mikroprodAgreementId;

    /// <summary>
    /// AgreementId
    /// </summary>
    public string AgreementId
    {
        get { return mikroprodAgreementId; }
        set
        {
            if (string.Equals(mikroprodAgreementId, value, StringComparison.Ordinal))
                return;
            mikroprodAgreementId = value;
            OnPropertyChanged(nameof(AgreementId));
        }
    }

    string mikroprodId;

    /// <summary>
    /// Id
    /// </summary>
    public string Id
    {
        get { return mikroprodId; }
        set
        {
            if (string.Equals(mikroprodId, value, StringComparison.Ordinal))
                return;
            mikroprodId = value;
            OnPropertyChanged(nameof(Id));
        }
    }

    string mikroprodFriendlyName;

    /// <summary>
    /// FriendlyName
    /// </summary>
    public string FriendlyName
    {
        get { return mikroprodFriendlyName; }
        set
        {
            if (string.Equals(mikroprodFriendlyName, value, StringComparison.Ordinal))
                return;
            mikroprodFriendlyName = value;
            OnPropertyChanged(nameof(FriendlyName));
        }
    }

    int mikroProdOfferId;

    /// <summary>
    /// OfferId
    /// </summary>
    public int OfferId
    {
        get { return mikroProdOfferId; }
        set
        {
            if (mikroProdOfferId == value)
                return;
            mikroProdOfferId = value;
            OnPropertyChanged(nameof(OfferId));
        }
    }

    int mikroProdProductId;

    /// <summary>
    /// ProductId
    /// </summary>
    public int ProductId
    {
        get { return mikroProdProductId; }
        set
        {
            if (mikroProdProductId == value)
                return;
            mikroProdProductId = value;
            OnPropertyChanged(nameof(ProductId));
        }
    }

    /// <summary>
    /// The length is stored as given; no range is enforced here.
    /// </summary>
    int mikroProdLength;

    /// <summary>
    /// ProductLength
    /// </summary>
    public int ProductLength
    {
        get { return mikroProdLength; }
        set
        {
            if (mikroProdLength == value)
                return;
            mikroProdLength = value;
            OnPropertyChanged(nameof(ProductLength));
        }
    }

    DateTime mikroProdStartDate;

    /// <summary>
    /// StartDate
    /// </summary>
    public DateTime StartDate
    {
        get { return mikroProdStartDate; }
        set
        {
            // DateTime.Equals compares ticks only, so a value that differs from the stored one
            // only in Kind counts as equal and is not stored.
            if (DateTime.Equals(mikroProdStartDate, value))
                return;
            mikroProdStartDate = value;
            OnPropertyChanged(nameof(StartDate));
        }
    }

    List<DateTime> mikroProdStartDates;

    /// <summary>
    /// StartDates
    /// </summary>
    public List<DateTime> StartDates
    {
        get { return mikroProdStartDates; }
        set
        {
            // Static Equals on a List falls back to reference equality. Assigning the same list
            // after changing its contents does not notify, so listeners to StartDates hear of a
            // change only when a new list instance is assigned.
            if (Equals(mikroProdStartDates, value))
                return;
            mikroProdStartDates = value;
            OnPropertyChanged(nameof(StartDates));
        }
    }

    string mikroProdProductDescription;

    /// <summary>
    /// ProductDescription
    /// </summary>
    public string ProductDescription
    {
        get { return mikroProdProductDescription; }
        set
        {
            if (string.Equals(mikroProdProductDescription, value, StringComparison.Ordinal))
                return;
            mikroProdProductDescription = value;
            OnPropertyChanged(nameof(ProductDescription));
        }
    }

    ObservableCollection<MikroprodArticleItemViewModel> mikroProdArticles;

    /// <summary>
    /// Articles
    /// </summary>
    public ObservableCollection<MikroprodArticleItemViewModel> Articles
    {
        get { return mikroProdArticles; }
        set
        {
            // Reference comparison again: replacing the collection notifies Articles, while adding
            // or removing items in the same ObservableCollection is reported by that collection,
            // not by this setter.
            if (Equals(mikroProdArticles, value))
                return;
            mikroProdArticles = value;
            OnPropertyChanged(nameof(Articles));
        }
    }
}
