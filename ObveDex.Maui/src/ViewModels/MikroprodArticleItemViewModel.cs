/*
 * Holds one article row inside a mikroprod item: its name, formatted price and the text in Entity,
 * combined into one accessibility string, plus a discount flag that picks the text color. Setters
 * skip values equal to the stored one and notify the combined or derived property before their own
 * name.
 */
using System;

namespace ObveDex.Maui.ViewModels;

public class MikroprodArticleItemViewModel : BaseViewModel
{
    string _entity;

    /// <summary>
    /// Entity
    /// </summary>
    public string Entity
    {
        get { return _entity; }
        set
        {
            if (string.Equals(_entity, value, StringComparison.Ordinal))
                return;
            _entity = value;
            OnPropertyChanged(nameof(MikroProdAccessibility));
            OnPropertyChanged(nameof(Entity));
        }
    }

    string _priceFormatted;

    /// <summary>
    /// PriceFormatted
    /// </summary>
    public string PriceFormatted
    {
        get { return _priceFormatted; }
        set
        {
            if (string.Equals(_priceFormatted, value, StringComparison.Ordinal))
                return;
            _priceFormatted = value;
            OnPropertyChanged(nameof(MikroProdAccessibility));
            OnPropertyChanged(nameof(PriceFormatted));
        }
    }

    string _articleName;

    /// <summary>
    /// ArticleName
    /// </summary>
    public string ArticleName
    {
        get { return _articleName; }
        set
        {
            if (string.Equals(_articleName, value, StringComparison.Ordinal))
                return;
            _articleName = value;
            OnPropertyChanged(nameof(MikroProdAccessibility));
            OnPropertyChanged(nameof(ArticleName));
        }
    }

    public string MikroProdAccessibility
    {
        // The order is name, price, then Entity, separated by spaces; null parts become empty
        // text, so "Fee", "10" and "kr" give "Fee 10 kr".
        get { return ArticleName + " " + PriceFormatted + " " + Entity; }
    }

    bool _isDiscount;

    /// <summary>
    /// IsDiscount
    /// </summary>
    public bool IsDiscount
    {
        get { return _isDiscount; }
        set
        {
            if (_isDiscount == value)
                return;
            _isDiscount = value;
            OnPropertyChanged(nameof(TextColor));
            OnPropertyChanged(nameof(IsDiscount));
        }
    }

    public string TextColor
    {
        // The same two hex strings as the article row view model, chosen by IsDiscount.
        get { return IsDiscount ? "#215732" : "#3C1053"; }
    }
}
