/*
 * Exposes, for a reusable content view, change-notifying properties for five numbered elements
 * (text, icon value, layout options, margin, font size, color, font attributes, icon size and font
 * family), plus a click command, help text and two button background colors. Most element settings
 * are bindable properties read and written through GetValue and SetValue, while the icon sizes of
 * elements two to five, the font families, the button colors and the focus flag sit in private
 * fields. Every setter returns early on an equal value, otherwise stores it and raises
 * PropertyChanged under its own name. Taps reach callers through the cached Command, and four
 * event handlers toggle HasFocus and repaint buttonRoot.
 */
using System.Windows.Input;

namespace ObveDex.Maui.Controls;

public partial class MultiIconButton : ContentView
{
    /// <summary>
    /// Backing cache for Command; it stays null until the getter first runs and then holds that
    /// single wrapper for the life of the view.
    /// </summary>
    private ICommand? command;
    /// <summary>
    /// Plain fields rather than bindable properties, so these four sizes can be assigned and raise
    /// PropertyChanged but cannot be the target of a binding; element one's size is bindable
    /// instead.
    /// </summary>
    private double elementTwoIconSize;
    private double elementThreeIconSize;
    private double elementFourIconSize;
    private double elementFiveIconSize;
    /// <summary>
    /// Font family names per element, kept as plain fields with the same assign-and-notify pattern
    /// and the same binding limit as the icon sizes above.
    /// </summary>
    private string? elementOneFamily;
    private string? elementTwoFamily;
    private string? elementThreeFamily;
    private string? elementFourFamily;
    private string? elementFiveFamily;
    /// <summary>
    /// Starting colors used by the focus and press handlers: white when idle, light gray when
    /// focused or pressed, until a caller replaces them.
    /// </summary>
    private Color buttonBackgroundColor = Colors.White;
    private Color buttonSelectedBackgroundColor = Colors.LightGray;
    /// <summary>
    /// Mirrors the outcome of the most recent focus, unfocus, press or release event; it is not
    /// read back from the platform.
    /// </summary>
    private bool hasFocus;

    public MultiIconButton()
    {
        // Builds the visual tree from the paired XAML, which creates buttonRoot; the handlers
        // below assume it is non-null.
        InitializeComponent();
    }

    /// <summary>
    /// Created lazily with ??= on first read, so later reads return the same instance. It does not
    /// capture ClickCommand; it looks it up each time it runs, so swapping ClickCommand or its
    /// parameter needs no new wrapper.
    /// </summary>
    public ICommand? Command => command ??= new Command(() =>
    {
        // If no ClickCommand is set, the null-conditional call makes a tap do nothing. The current
        // ClickCommandParameter is read at the moment of execution, not when Command was built.
        ClickCommand?.Execute(ClickCommandParameter);
    });

    /// <summary>
    /// The command supplied by the consumer; Command is the entry point that calls it.
    /// </summary>
    public ICommand? ClickCommand
    {
        get => (ICommand?)GetValue(ClickCommandProperty);
        set
        {
            // Static Equals returns true when both sides are null and compares with the stored
            // value's Equals otherwise, so reassigning the same command instance raises no events.
            if (Equals(ClickCommand, value))
                return;

            SetValue(ClickCommandProperty, value);
            OnPropertyChanged();
            // Command keeps returning the same wrapper, but this extra notification makes anything
            // bound to Command re-read it whenever the target command changes.
            OnPropertyChanged(nameof(Command));
        }
    }

    /// <summary>
    /// Passed unchanged to ClickCommand.Execute; null is allowed and passed through as null.
    /// </summary>
    public object? ClickCommandParameter
    {
        get => GetValue(ClickCommandParameterProperty);
        set
        {
            if (Equals(ClickCommandParameter, value))
                return;

            SetValue(ClickCommandParameterProperty, value);
            OnPropertyChanged();
            // Same extra Command notification as in the ClickCommand setter, because the wrapper's
            // behavior depends on this value too.
            OnPropertyChanged(nameof(Command));
        }
    }
    /// <summary>
    /// Separate from ButtonBackgroundColor: it is stored as a bindable value, and the focus
    /// handlers never touch it.
    /// </summary>
    public Color ElementBackgroundColor
    {
        get => (Color)GetValue(ElementBackgroundColorProperty);
        set
        {
            if (Equals(ElementBackgroundColor, value))
                return;

            SetValue(ElementBackgroundColorProperty, value);
            OnPropertyChanged();
        }
    }
    public LayoutOptions ElementOneHorizontalOptions
    {
        get => (LayoutOptions)GetValue(ElementOneHorizontalOptionsProperty);
        set
        {
            // LayoutOptions is a struct compared by value, so an equal alignment and expand
            // setting counts as no change.
            if (ElementOneHorizontalOptions == value)
                return;

            SetValue(ElementOneHorizontalOptionsProperty, value);
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Text content for element one; the ordinal check is case-sensitive and culture-blind, so "Ok"
    /// replacing "OK" is a change, while null replacing null is not.
    /// </summary>
    public string? ElementOneAsText
    {
        get => (string?)GetValue(ElementOneAsTextProperty);
        set
        {
            if (string.Equals(ElementOneAsText, value, StringComparison.Ordinal))
                return;

            SetValue(ElementOneAsTextProperty, value);
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Typed as object so any icon source or value can be stored; equality falls back to the stored
    /// object's Equals.
    /// </summary>
    public object? ElementOneAsIconValue
    {
        get => GetValue(ElementOneAsIconProperty);
        set
        {
            if (Equals(ElementOneAsIconValue, value))
                return;

            SetValue(ElementOneAsIconProperty, value);
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Thickness compares all four sides, so changing only the bottom from 0 to 4 still counts as a
    /// change.
    /// </summary>
    public Thickness ElementOneMargin
    {
        get => (Thickness)GetValue(ElementOneMarginProperty);
        set
        {
            if (ElementOneMargin == value)
                return;

            SetValue(ElementOneMarginProperty, value);
            OnPropertyChanged();
        }
    }
    public double ElementOneFontSize
    {
        get => (double)GetValue(ElementOneFontSizeProperty);
        set
        {
            // Exact double comparison: 14 vs 14.0 is equal and skipped, but NaN never equals
            // itself, so assigning NaN always stores and notifies again.
            if (ElementOneFontSize == value)
                return;

            SetValue(ElementOneFontSizeProperty, value);
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Unlike elements two to five, element one's icon size is a bindable property and can be bound
    /// from XAML or styles.
    /// </summary>
    public double ElementOneIconSize
    {
        get => (double)GetValue(ElementOneIconSizeProperty);
        set
        {
            if (ElementOneIconSize == value)
                return;

            SetValue(ElementOneIconSizeProperty, value);
            OnPropertyChanged();
        }
    }
    public Color ElementOneColor
    {
        get => (Color)GetValue(ElementOneColorProperty);
        set
        {
            // A null color compared with a null color counts as equal through static Equals, so
            // clearing an already cleared color raises nothing.
            if (Equals(ElementOneColor, value))
                return;

            SetValue(ElementOneColorProperty, value);
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// FontAttributes is a flags enum; Bold combined with Italic is a different value from Bold
    /// alone and triggers an update.
    /// </summary>
    public FontAttributes ElementOneFontAttribute
    {
        get => (FontAttributes)GetValue(ElementOneFontAttributeProperty);
        set
        {
            if (ElementOneFontAttribute == value)
                return;

            SetValue(ElementOneFontAttributeProperty, value);
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Elements two to five repeat element one's pattern of bindable properties, except that their
    /// icon size and font family use plain fields further down.
    /// </summary>
    public LayoutOptions ElementTwoHorizontalOptions
    {
        get => (LayoutOptions)GetValue(ElementTwoHorizontalOptionsProperty);
        set
        {
            if (ElementTwoHorizontalOptions == value)
                return;

            SetValue(ElementTwoHorizontalOptionsProperty, value);
            OnPropertyChanged();
        }
    }
    public object? ElementTwoAsIconValue
    {
        get => GetValue(ElementTwoAsIconProperty);
        set
        {
            if (Equals(ElementTwoAsIconValue, value))
                return;

            SetValue(ElementTwoAsIconProperty, value);
            OnPropertyChanged();
        }
    }
    public string? ElementTwoAsText
    {
        get => (string?)GetValue(ElementTwoAsTextProperty);
        set
        {
            // Ordinal comparison as for element one: a case-only difference counts as a change.
            if (string.Equals(ElementTwoAsText, value, StringComparison.Ordinal))
                return;

            SetValue(ElementTwoAsTextProperty, value);
            OnPropertyChanged();
        }
    }
    public Thickness ElementTwoMargin
    {
        get => (Thickness)GetValue(ElementTwoMarginProperty);
        set
        {
            if (ElementTwoMargin == value)
                return;

            SetValue(ElementTwoMarginProperty, value);
            OnPropertyChanged();
        }
    }
    public double ElementTwoFontSize
    {
        get => (double)GetValue(ElementTwoFontSizeProperty);
        set
        {
            if (ElementTwoFontSize == value)
                return;

            SetValue(ElementTwoFontSizeProperty, value);
            OnPropertyChanged();
        }
    }
    public Color ElementTwoColor
    {
        get => (Color)GetValue(ElementTwoColorProperty);
        set
        {
            if (Equals(ElementTwoColor, value))
                return;

            SetValue(ElementTwoColorProperty, value);
            OnPropertyChanged();
        }
    }
    public FontAttributes ElementTwoFontAttribute
    {
        get => (FontAttributes)GetValue(ElementTwoFontAttributeProperty);
        set
        {
            if (ElementTwoFontAttribute == value)
                return;

            SetValue(ElementTwoFontAttributeProperty, value);
            OnPropertyChanged();
        }
    }
    public LayoutOptions ElementThreeHorizontalOptions
    {
        get => (LayoutOptions)GetValue(ElementThreeHorizontalOptionsProperty);
        set
        {
            if (ElementThreeHorizontalOptions == value)
                return;

            SetValue(ElementThreeHorizontalOptionsProperty, value);
            OnPropertyChanged();
        }
    }
    public string? ElementThreeAsText
    {
        get => (string?)GetValue(ElementThreeAsTextProperty);
        set
        {
            if (string.Equals(ElementThreeAsText, value, StringComparison.Ordinal))
                return;

            SetValue(ElementThreeAsTextProperty, value);
            OnPropertyChanged();
        }
    }
    public object? ElementThreeAsIconValue
    {
        get => GetValue(ElementThreeAsIconProperty);
        set
        {
            if (Equals(ElementThreeAsIconValue, value))
                return;

            SetValue(ElementThreeAsIconProperty, value);
            OnPropertyChanged();
        }
    }
    public Thickness ElementThreeMargin
    {
        get => (Thickness)GetValue(ElementThreeMarginProperty);
        set
        {
            if (ElementThreeMargin == value)
                return;

            SetValue(ElementThreeMarginProperty, value);
            OnPropertyChanged();
        }
    }
    public double ElementThreeFontSize
    {
        get => (double)GetValue(ElementThreeFontSizeProperty);
        set
        {
            if (ElementThreeFontSize == value)
                return;

            SetValue(ElementThreeFontSizeProperty, value);
            OnPropertyChanged();
        }
    }
    public Color ElementThreeColor
    {
        get => (Color)GetValue(ElementThreeColorProperty);
        set
        {
            if (Equals(ElementThreeColor, value))
                return;

            SetValue(ElementThreeColorProperty, value);
            OnPropertyChanged();
        }
    }
    public FontAttributes ElementThreeFontAttribute
    {
        get => (FontAttributes)GetValue(ElementThreeFontAttributeProperty);
        set
        {
            if (ElementThreeFontAttribute == value)
                return;

            SetValue(ElementThreeFontAttributeProperty, value);
            OnPropertyChanged();
        }
    }
    public LayoutOptions ElementFourHorizontalOptions
    {
        get => (LayoutOptions)GetValue(ElementFourHorizontalOptionsProperty);
        set
        {
            if (ElementFourHorizontalOptions == value)
                return;

            SetValue(ElementFourHorizontalOptionsProperty, value);
            OnPropertyChanged();
        }
    }
    public string? ElementFourAsText
    {
        get => (string?)GetValue(ElementFourAsTextProperty);
        set
        {
            if (string.Equals(ElementFourAsText, value, StringComparison.Ordinal))
                return;

            SetValue(ElementFourAsTextProperty, value);
            OnPropertyChanged();
        }
    }
    public object? ElementFourAsIconValue
    {
        get => GetValue(ElementFourAsIconProperty);
        set
        {
            if (Equals(ElementFourAsIconValue, value))
                return;

            SetValue(ElementFourAsIconProperty, value);
            OnPropertyChanged();
        }
    }
    public Thickness ElementFourMargin
    {
        get => (Thickness)GetValue(ElementFourMarginProperty);
        set
        {
            if (ElementFourMargin == value)
                return;

            SetValue(ElementFourMarginProperty, value);
            OnPropertyChanged();
        }
    }
    public double ElementFourFontSize
    {
        get => (double)GetValue(ElementFourFontSizeProperty);
        set
        {
            if (ElementFourFontSize == value)
                return;

            SetValue(ElementFourFontSizeProperty, value);
            OnPropertyChanged();
        }
    }
    public Color ElementFourColor
    {
        get => (Color)GetValue(ElementFourColorProperty);
        set
        {
            if (Equals(ElementFourColor, value))
                return;

            SetValue(ElementFourColorProperty, value);
            OnPropertyChanged();
        }
    }
    public FontAttributes ElementFourFontAttribute
    {
        get => (FontAttributes)GetValue(ElementFourFontAttributeProperty);
        set
        {
            if (ElementFourFontAttribute == value)
                return;

            SetValue(ElementFourFontAttributeProperty, value);
            OnPropertyChanged();
        }
    }
    public LayoutOptions ElementFiveHorizontalOptions
    {
        get => (LayoutOptions)GetValue(ElementFiveHorizontalOptionsProperty);
        set
        {
            if (ElementFiveHorizontalOptions == value)
                return;

            SetValue(ElementFiveHorizontalOptionsProperty, value);
            OnPropertyChanged();
        }
    }
    public string? ElementFiveAsText
    {
        get => (string?)GetValue(ElementFiveAsTextProperty);
        set
        {
            if (string.Equals(ElementFiveAsText, value, StringComparison.Ordinal))
                return;

            SetValue(ElementFiveAsTextProperty, value);
            OnPropertyChanged();
        }
    }
    public object? ElementFiveAsIconValue
    {
        get => GetValue(ElementFiveAsIconProperty);
        set
        {
            if (Equals(ElementFiveAsIconValue, value))
                return;

            SetValue(ElementFiveAsIconProperty, value);
            OnPropertyChanged();
        }
    }
    public Thickness ElementFiveMargin
    {
        get => (Thickness)GetValue(ElementFiveMarginProperty);
        set
        {
            if (ElementFiveMargin == value)
                return;

            SetValue(ElementFiveMarginProperty, value);
            OnPropertyChanged();
        }
    }
    public double ElementFiveFontSize
    {
        get => (double)GetValue(ElementFiveFontSizeProperty);
        set
        {
            if (ElementFiveFontSize == value)
                return;

            SetValue(ElementFiveFontSizeProperty, value);
            OnPropertyChanged();
        }
    }
    public Color ElementFiveColor
    {
        get => (Color)GetValue(ElementFiveColorProperty);
        set
        {
            if (Equals(ElementFiveColor, value))
                return;

            SetValue(ElementFiveColorProperty, value);
            OnPropertyChanged();
        }
    }
    public FontAttributes ElementFiveFontAttribute
    {
        get => (FontAttributes)GetValue(ElementFiveFontAttributeProperty);
        set
        {
            if (ElementFiveFontAttribute == value)
                return;

            SetValue(ElementFiveFontAttributeProperty, value);
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Stored like the other bindable settings; no logic in this class reads it.
    /// </summary>
    public string? HelpText
    {
        get => (string?)GetValue(HelpTextProperty);
        set
        {
            if (string.Equals(HelpText, value, StringComparison.Ordinal))
                return;

            SetValue(HelpTextProperty, value);
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Assigning stores the field and notifies, but nothing here pushes the value into buttonRoot
    /// or its children, so any effect depends on what reads this property.
    /// </summary>
    public double ElementTwoIconSize
    {
        get => elementTwoIconSize;
        set
        {
            // Exact double equality, as with the bindable font sizes.
            if (elementTwoIconSize == value)
                return;

            elementTwoIconSize = value;
            OnPropertyChanged();
        }
    }
    public double ElementThreeIconSize
    {
        get => elementThreeIconSize;
        set
        {
            if (elementThreeIconSize == value)
                return;

            elementThreeIconSize = value;
            OnPropertyChanged();
        }
    }
    public double ElementFourIconSize
    {
        get => elementFourIconSize;
        set
        {
            if (elementFourIconSize == value)
                return;

            elementFourIconSize = value;
            OnPropertyChanged();
        }
    }
    public double ElementFiveIconSize
    {
        get => elementFiveIconSize;
        set
        {
            if (elementFiveIconSize == value)
                return;

            elementFiveIconSize = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Plain-field font family for element one, unlike its other settings.
    /// </summary>
    public string? ElementOneFamily
    {
        get => elementOneFamily;
        set
        {
            // Font family names are compared case-sensitively, so "Icons" and "icons" are treated
            // as different values.
            if (string.Equals(elementOneFamily, value, StringComparison.Ordinal))
                return;

            elementOneFamily = value;
            OnPropertyChanged();
        }
    }
    public string? ElementTwoFamily
    {
        get => elementTwoFamily;
        set
        {
            if (string.Equals(elementTwoFamily, value, StringComparison.Ordinal))
                return;

            elementTwoFamily = value;
            OnPropertyChanged();
        }
    }
    public string? ElementThreeFamily
    {
        get => elementThreeFamily;
        set
        {
            if (string.Equals(elementThreeFamily, value, StringComparison.Ordinal))
                return;

            elementThreeFamily = value;
            OnPropertyChanged();
        }
    }
    public string? ElementFourFamily
    {
        get => elementFourFamily;
        set
        {
            if (string.Equals(elementFourFamily, value, StringComparison.Ordinal))
                return;

            elementFourFamily = value;
            OnPropertyChanged();
        }
    }
    public string? ElementFiveFamily
    {
        get => elementFiveFamily;
        set
        {
            if (string.Equals(elementFiveFamily, value, StringComparison.Ordinal))
                return;

            elementFiveFamily = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Changing this while the view is idle only raises PropertyChanged; buttonRoot keeps its
    /// current color until the next unfocus or release event applies the new value.
    /// </summary>
    public Color ButtonBackgroundColor
    {
        get => buttonBackgroundColor;
        set
        {
            if (Equals(buttonBackgroundColor, value))
                return;

            buttonBackgroundColor = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Likewise applied only when a focus or press event fires, not at assignment time.
    /// </summary>
    public Color ButtonSelectedBackgroundColor
    {
        get => buttonSelectedBackgroundColor;
        set
        {
            if (Equals(buttonSelectedBackgroundColor, value))
                return;

            buttonSelectedBackgroundColor = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Raises PropertyChanged only on real transitions, so repeated press events while already
    /// focused produce one notification.
    /// </summary>
    public bool HasFocus
    {
        get => hasFocus;
        set
        {
            if (hasFocus == value)
                return;

            hasFocus = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Focus and press share one effect: HasFocus becomes true and buttonRoot takes the selected
    /// color read at event time.
    /// </summary>
    void Button_Focused(object sender, FocusEventArgs e)
    {
        HasFocus = true;
        // Sets the color directly on buttonRoot instead of through a binding, so this overrides
        // any value bound to its BackgroundColor.
        buttonRoot.BackgroundColor = ButtonSelectedBackgroundColor;
    }

    /// <summary>
    /// Restores the idle color from ButtonBackgroundColor as it stands now, not as it was when
    /// focus began.
    /// </summary>
    void Button_Unfocused(object sender, FocusEventArgs e)
    {
        HasFocus = false;
        buttonRoot.BackgroundColor = ButtonBackgroundColor;
    }

    /// <summary>
    /// Pressing follows the same path as gaining focus, so a touch press shows the selected color
    /// even on platforms without keyboard focus.
    /// </summary>
    void Button_Pressed(object sender, EventArgs e)
    {
        HasFocus = true;
        buttonRoot.BackgroundColor = ButtonSelectedBackgroundColor;
    }

    /// <summary>
    /// Release clears HasFocus and restores the idle color even if no Unfocused event has arrived,
    /// so after press, release, the flag reads false whatever the platform focus state.
    /// </summary>
    void Button_Released(object sender, EventArgs e)
    {
        HasFocus = false;
        buttonRoot.BackgroundColor = ButtonBackgroundColor;
    }
}
