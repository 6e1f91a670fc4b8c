/*
 * A rounded button that forwards a tap to a bound command together with its parameter. It also
 * swaps the background of its buttonRoot element between a normal and a highlight colour. Command,
 * parameter, text and icon are bindable properties, so pages can bind them. IconFamily and the two
 * colours are plain properties: they raise change notifications but cannot be binding targets. The
 * four private handlers at the end respond to the inner button's press, release, focus and
 * lost-focus events by setting HasFocus and painting the matching colour.
 */
using System.Windows.Input;

namespace ObveDex.Maui.Controls;

public partial class RoundedImageTextButton : ContentView
{
    ICommand command;
    string _iconFamily = null;
	public RoundedImageTextButton()
	{
		InitializeComponent();
	}

    /// <summary>
    /// Created on first read and then cached. The lambda reads ClickCommand and
    /// ClickCommandParameter only when it runs, so a tap uses whatever is bound at that moment, and
    /// a null ClickCommand makes the tap do nothing.
    /// </summary>
    public ICommand Command => command ??= new Command(() => {
        ClickCommand?.Execute(ClickCommandParameter);
    });

    public static readonly BindableProperty ClickCommandProperty = BindableProperty.Create(nameof(ClickCommand), typeof(ICommand), typeof(RoundedImageTextButton), null, defaultBindingMode: BindingMode.TwoWay);

    public ICommand ClickCommand
    {
        get => (ICommand)GetValue(ClickCommandProperty);
        // Bindings and XAML assign values through SetValue directly, so this equality guard and
        // the extra Command notification run only when the property is assigned in code.
        set
        {
            if (Equals(ClickCommand, value))
                return;
            SetValue(ClickCommandProperty, value);
            // Re-announcing Command returns the same cached instance, which already reads the new
            // ClickCommand when executed.
            OnPropertyChanged(nameof(Command));
            OnPropertyChanged(nameof(ClickCommand));
        }
    }

    public static readonly BindableProperty ClickCommandParameterProperty = BindableProperty.Create(nameof(ClickCommandParameter), typeof(object), typeof(RoundedImageTextButton), null, defaultBindingMode: BindingMode.TwoWay);

    public object ClickCommandParameter
    {
        get => GetValue(ClickCommandParameterProperty);
        set
        {
            if (Equals(ClickCommandParameter, value))
                return;

            SetValue(ClickCommandParameterProperty, value);
            OnPropertyChanged(nameof(Command));
            OnPropertyChanged(nameof(ClickCommandParameter));
        }
    }

    public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(RoundedImageTextButton), null, defaultBindingMode: BindingMode.TwoWay);

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set
        {
            if (string.Equals(Text, value, StringComparison.Ordinal))
                return;
            SetValue(TextProperty, value);
            OnPropertyChanged(nameof(Text));
        }
    }

    public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(object), typeof(RoundedImageTextButton), null, defaultBindingMode: BindingMode.TwoWay);

    public object Icon
    {
        get => GetValue(IconProperty);
        set
        {
            if (Equals(Icon, value))
                return;

            SetValue(IconProperty, value);
            OnPropertyChanged(nameof(Icon));
        }
    }

    public string IconFamily
    {
        get => _iconFamily;
        set
        {
            if (string.Equals(_iconFamily, value, StringComparison.Ordinal))
                return;
            _iconFamily = value;
            OnPropertyChanged(nameof(IconFamily));
        }
    }

    /// <summary>
    /// Defaults to white. The release and lost-focus handlers read it, so a new value is painted
    /// the next time a press or focus ends.
    /// </summary>
    public Color _buttonBackgroundColor = Colors.White;
    public Color ButtonBackgroundColor
    {
        get => _buttonBackgroundColor;
        set
        {
            if (Equals(_buttonBackgroundColor, value))
                return;

            _buttonBackgroundColor = value;
            OnPropertyChanged(nameof(ButtonBackgroundColor));
        }
    }

    /// <summary>
    /// Defaults to light grey. It is painted by the press and focus handlers.
    /// </summary>
    public Color _buttonSelectedBackgroundColor = Colors.LightGray;
    public Color ButtonSelectedBackgroundColor
    {
        get => _buttonSelectedBackgroundColor;
        set
        {
            if (Equals(_buttonSelectedBackgroundColor, value))
                return;

            _buttonSelectedBackgroundColor = value;
            OnPropertyChanged(nameof(ButtonSelectedBackgroundColor));
        }
    }

    /// <summary>
    /// Set only by the four handlers below and read by nothing else in this class.
    /// </summary>
    bool hasFocus;
    public bool HasFocus
    {
        get => hasFocus;
        set
        {
            if (hasFocus == value)
                return;

            hasFocus = value;
            OnPropertyChanged(nameof(HasFocus));
        }
    }

    /// <summary>
    /// Focus and press share one path: HasFocus becomes true and the highlight is painted. Unfocus
    /// and release share the reverse, so whichever of those events comes last decides the colour
    /// shown.
    /// </summary>
    private void Button_Focused(object sender, FocusEventArgs e)
    {
        this.HasFocus = true;
        this.buttonRoot.BackgroundColor = this.ButtonSelectedBackgroundColor;
    }

    private void Button_Unfocused(object sender, FocusEventArgs e)
    {
        this.HasFocus = false;
        this.buttonRoot.BackgroundColor = this.ButtonBackgroundColor;
    }

    private void Button_Pressed(object sender, EventArgs e)
    {

        this.HasFocus = true;
        this.buttonRoot.BackgroundColor = this.ButtonSelectedBackgroundColor;

    }

    private void Button_Released(object sender, EventArgs e)
    {
        this.HasFocus = false;
        this.buttonRoot.BackgroundColor = this.ButtonBackgroundColor;
    }
}
