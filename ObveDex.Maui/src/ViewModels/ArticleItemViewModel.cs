/*
 * Holds one display row for an article or price line: text values set from outside plus layout
 * flags, from which it derives fonts, font size, text color, margin and two spoken accessibility
 * strings. Each setter ignores a value equal to the current one (ordinal comparison for strings).
 * Otherwise it stores the value, calls OnPropertyChanged for every derived property that reads it,
 * and then calls it for its own name. Derived properties have no backing fields and are recomputed
 * on every read.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Devices;

namespace ObveDex.Maui.ViewModels;

public class ArticleItemViewModel : BaseViewModel
{
    /// <summary>
    /// Font names returned by NameFontFamily and ValueFontFamily; the two bold flags choose between
    /// these.
    /// </summary>
    readonly string boldFont = "SKSansBlack";
    readonly string defaultFont = "SKSansRegular";
    string _name;

    /// <summary>
    /// Name
    /// </summary>
    public string Name
    {
        get { return _name; }
        set
        {
            // Ordinal comparison is case-sensitive and treats null as equal to null, so replacing
            // "a" with "A" notifies, while setting null over null does not.
            if (string.Equals(_name, value, StringComparison.Ordinal))
                return;
            _name = value;
            // Name feeds both accessibility strings, so both are notified; Value and VatValue each
            // feed only one of them.
            OnPropertyChanged(nameof(AgreementExpandedAccessibility));
            OnPropertyChanged(nameof(ComparePricesExpandedAccessibility));
            OnPropertyChanged(nameof(Name));
        }
    }

    string _value;

    /// <summary>
    /// Value
    /// </summary>
    public string Value
    {
        get { return _value; }
        set
        {
            if (string.Equals(_value, value, StringComparison.Ordinal))
                return;
            _value = value;
            OnPropertyChanged(nameof(AgreementExpandedAccessibility));
            OnPropertyChanged(nameof(Value));
        }
    }

    public string AgreementExpandedAccessibility
    {
        // Null parts concatenate as empty text, so both separating spaces always remain. Name
        // "Energy", Value "1.23" and ArticleUnit "kr/kWh" give "Energy 1.23 kr/kWh", and all three
        // null give two spaces.
        get { return Name + " " + Value + " " + ArticleUnit; }
    }

    public string ComparePricesExpandedAccessibility
    {
        // Same shape as the string above but with VatValue in the middle, which is why VatValue
        // notifies this property and Value does not.
        get { return Name + " " + VatValue + " " + ArticleUnit; }
    }

    string _vatValue;

    /// <summary>
    /// VatValue
    /// </summary>
    public string VatValue
    {
        get { return _vatValue; }
        set
        {
            if (string.Equals(_vatValue, value, StringComparison.Ordinal))
                return;
            _vatValue = value;
            OnPropertyChanged(nameof(ComparePricesExpandedAccessibility));
            OnPropertyChanged(nameof(VatValue));
        }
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

    bool _boldName;

    /// <summary>
    /// BoldName
    /// </summary>
    public bool BoldName
    {
        get { return _boldName; }
        set
        {
            if (_boldName == value)
                return;
            _boldName = value;
            OnPropertyChanged(nameof(NameFontFamily));
            OnPropertyChanged(nameof(BoldName));
        }
    }

    bool _boldValue;

    /// <summary>
    /// BoldValue
    /// </summary>
    public bool BoldValue
    {
        get { return _boldValue; }
        set
        {
            if (_boldValue == value)
                return;
            _boldValue = value;
            // BoldValue drives both the value font and FontSize, so both are notified before
            // BoldValue itself.
            OnPropertyChanged(nameof(ValueFontFamily));
            OnPropertyChanged(nameof(FontSize));
            OnPropertyChanged(nameof(BoldValue));
        }
    }

    bool _isHeader;

    /// <summary>
    /// IsHeader
    /// </summary>
    public bool IsHeader
    {
        get { return _isHeader; }
        set
        {
            if (_isHeader == value)
                return;
            _isHeader = value;
            OnPropertyChanged(nameof(ShowLine));
            OnPropertyChanged(nameof(IsHeader));
        }
    }

    public string NameFontFamily
    {
        get { return BoldName ? boldFont : defaultFont; }
    }

    public string ValueFontFamily
    {
        get { return BoldValue ? boldFont : defaultFont; }
    }

    public double FontSize
    {
        // 16 when the value is bold, otherwise 14.
        get { return BoldValue ? 16 : 14; }
    }

    public bool ShowLine
    {
        get { return IsHeader; }
    }

    public string TextColor
    {
        // Returns one of two fixed hex color strings chosen by IsDiscount; the IsDiscount setter
        // notifies this property.
        get { return IsDiscount ? "#215732" : "#3C1053"; }
    }

    int _margin;

    /// <summary>
    /// Margin
    /// </summary>
    public int Margin
    {
        get { return _margin; }
        set
        {
            if (_margin == value)
                return;
            _margin = value;
            // MarginBinding is computed from Margin, so it is notified together with it.
            OnPropertyChanged(nameof(MarginBinding));
            OnPropertyChanged(nameof(Margin));
        }
    }

    string _articleUnit;

    /// <summary>
    /// ArticleUnit
    /// </summary>
    public string ArticleUnit
    {
        get { return _articleUnit; }
        set
        {
            if (string.Equals(_articleUnit, value, StringComparison.Ordinal))
                return;
            _articleUnit = value;
            OnPropertyChanged(nameof(AgreementExpandedAccessibility));
            OnPropertyChanged(nameof(ComparePricesExpandedAccessibility));
            OnPropertyChanged(nameof(ArticleUnit));
        }
    }

    public Thickness MarginBinding
    {
        get
        {
            // Top is always Margin plus 10; only the side insets depend on the platform. For
            // Margin 5, Android gets (0, 15, 0, 0) and other platforms get (2, 15, 1, 0), in left,
            // top, right, bottom order.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                return new Thickness(0, Margin + 10, 0, 0);
            }

            return new Thickness(2, Margin + 10, 1, 0);
        }
    }
}
