/*
 * Holds the bindable state of one item in a widget-editing list: identity, text, unit, icon and
 * logo, category, toggle state, and flags that choose which header or puff section is shown. Every
 * property follows the same pattern. Its setter compares the incoming value with the backing field
 * and returns early when they are equal; otherwise it stores the value and calls
 * OnPropertyChanged. No property reads or writes another, so whoever fills the item sets each one
 * independently and in any order.
 */
using ObveDex.Core.Models.Enums;
using System;

namespace ObveDex.Maui.ViewModels;

public class EditWidgetItemViewModel : BaseViewModel
{
    /// <summary>
    /// The null! initializer leaves this non-nullable string null until it is first assigned, so
    /// early readers can still see null. The ordinal check treats null and null as equal, so
    /// assigning null first raises no notification.
    /// </summary>
    private string id = null!;
    public string Id
    {
        get => id; 
        set
        {
            // Ordinal comparison is case-sensitive. Changing "abc" to "ABC" stores the new text
            // and notifies, while assigning identical text returns before OnPropertyChanged.
            if (string.Equals(this.id, value, StringComparison.Ordinal))
                return;

            this.id = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// This field shares its name with the setter's implicit parameter. In the getter, bare value
    /// means this field; inside the setter, bare value is the incoming parameter and this.value is
    /// the field.
    /// </summary>
    private string value = null!;
    public string Value
    {
        get => value;
        set
        {
            // Without this. here, the parameter would be compared with itself, the setter would
            // always return early, and Value could never change.
            if (string.Equals(this.value, value, StringComparison.Ordinal))
                return;

            // The this. on the left is required; without it the parameter is assigned to itself
            // and the field keeps its old text.
            this.value = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Booleans default to false, so the explicit = false on later flags changes nothing. Every
    /// flag starts off until a caller sets it.
    /// </summary>
    private bool showValue; 
    public bool ShowValue
    {
        get => showValue;
        set
        {
            if (showValue == value)
                return;
            showValue = value;

            OnPropertyChanged();
        }
    }

    private bool showLogo = false;
    public bool ShowLogo
    {
        get => showLogo;
        set
        {
            if (showLogo == value)
                return;
            showLogo = value;

            OnPropertyChanged();
        }
    }


    /// <summary>
    /// Unit is the one string declared nullable. Assigning null clears it and notifies, unless it
    /// is already null.
    /// </summary>
    private string? unit;
    public string? Unit
    {
        get => unit;
        set
        {
            if (string.Equals(this.unit, value, StringComparison.Ordinal))
                return;

            this.unit = value;
            OnPropertyChanged();
        }
    }

    private string textTitle = null!;
    public string TextTitle
    {
        get => textTitle;
        set
        {
            if (string.Equals(this.textTitle, value, StringComparison.Ordinal))
                return;

            this.textTitle = value;
            OnPropertyChanged();
        }
    }

    private string textDescription = null!;
    public string TextDescription
    {
        get => textDescription;
        set
        {
            if (string.Equals(this.textDescription, value, StringComparison.Ordinal))
                return;

            this.textDescription = value;
            OnPropertyChanged();
        }
    }

    private string icon = null!;
    public string Icon
    {
        get => icon;
        set
        {
            if (string.Equals(this.icon, value, StringComparison.Ordinal))
                return;

            this.icon = value;
            OnPropertyChanged();
        }
    }

    private string logo = null!;
    public string Logo
    {
        get => logo;
        set
        {
            if (string.Equals(this.logo, value, StringComparison.Ordinal))
                return;

            this.logo = value;
            OnPropertyChanged();
        }
    }

    private bool isNotGray;
    public bool IsNotGray
    {
        get => isNotGray;
        set
        {
            if (isNotGray == value)
                return;
            isNotGray = value;

            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Until assigned, this holds the enum's zero value. Enum equality stops a repeated assignment
    /// from notifying again.
    /// </summary>
    private WidgetCategory widgetCategory;
    public WidgetCategory WidgetCategory
    {
        get => widgetCategory;
        set
        {
            if (widgetCategory == value)
                return;
            widgetCategory = value;
            OnPropertyChanged();
        }
    }

    private bool isToggled;
    public bool IsToggled
    {
        get => isToggled;
        set
        {
            if (isToggled == value)
                return;
            isToggled = value;
            OnPropertyChanged();
        }
    }


    /// <summary>
    /// The four header flags are independent. Nothing here keeps only one of them true, so the code
    /// that fills the item decides which headers show.
    /// </summary>
    private bool showHeaderCommon = false;
    public bool ShowHeaderCommon
    {
        get => showHeaderCommon;
        set
        {
            if (showHeaderCommon == value)
                return;
            showHeaderCommon = value;

            OnPropertyChanged();
        }
    }
    private bool showHeaderHelkoll = false;
    public bool ShowHeaderHelkoll
    {
        get => showHeaderHelkoll;
        set
        {
            if (showHeaderHelkoll == value)
                return;
            showHeaderHelkoll = value;

            OnPropertyChanged();
        }
    }


    private bool showHeaderSmartControl = false;
    public bool ShowHeaderSmartControl
    {
        get => showHeaderSmartControl;
        set
        {
            if (showHeaderSmartControl == value)
                return;
            showHeaderSmartControl = value;

            OnPropertyChanged();
        }
    }
    private bool showHeaderProduction = false;
    public bool ShowHeaderProduction
    {
        get => showHeaderProduction;
        set
        {
            if (showHeaderProduction == value)
                return;
            showHeaderProduction = value;

            OnPropertyChanged();
        }
    }


    /// <summary>
    /// This flag and ShowPuffSmartInsightsNotAvailable are not linked. Setting one leaves the other
    /// unchanged, so both can be true at once.
    /// </summary>
    private bool showPuffSmartInsights = false;
    public bool ShowPuffSmartInsights
    {
        get => showPuffSmartInsights;
        set
        {
            if (showPuffSmartInsights == value)
                return;
            showPuffSmartInsights = value;

            OnPropertyChanged();
        }
    }

    private bool showPuffSmartInsightsNotAvailable = false;
    public bool ShowPuffSmartInsightsNotAvailable
    {
        get => showPuffSmartInsightsNotAvailable;
        set
        {
            if (showPuffSmartInsightsNotAvailable == value)
                return;
            showPuffSmartInsightsNotAvailable = value;

            OnPropertyChanged();
        }
    }

    


    /// <summary>
    /// Like the other puff flags, this one only stores and notifies; whatever it controls depends
    /// on what binds to it.
    /// </summary>
    private bool showPuffSmartControl = false;
    public bool ShowPuffSmartControl
    {
        get => showPuffSmartControl;
        set
        {
            if (showPuffSmartControl == value)
                return;
            showPuffSmartControl = value;

            OnPropertyChanged();
        }
    }
    private bool showPuffElProduction = false;
    public bool ShowPuffElProduction
    {
        get => showPuffElProduction;
        set
        {
            if (showPuffElProduction == value)
                return;
            showPuffElProduction = value;

            OnPropertyChanged();
        }
    }
    private bool showPuffHourAgreement = false;
    public bool ShowPuffHourAgreement
    {
        get => showPuffHourAgreement;
        set
        {
            if (showPuffHourAgreement == value)
                return;
            showPuffHourAgreement = value;

            OnPropertyChanged();
        }
    }

    /// <summary>
    /// IsLastItem states the change test as an inequality wrapped in a block, but it behaves the
    /// same as the early-return setters above.
    /// </summary>
    private bool isLastItem;
    public bool IsLastItem
    {
        get { return isLastItem; }
        set
        {
            if (isLastItem != value)
            {
                isLastItem = value;
                OnPropertyChanged();
            }
        }
    }
}
