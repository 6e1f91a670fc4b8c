/*
 * Wraps a text entry whose text is a ValidatableObject<string>, so a validation error set
 * elsewhere is cleared as soon as the user edits. Settings a host page may bind, such as text,
 * placeholder, colours, return type and a text-changed command, are bindable properties; the rest
 * are plain properties that only raise change notifications. Entry events drive the handlers at
 * the end: each text change resets the validity flag, and the return key hides the soft keyboard
 * before Completed is raised.
 */
using System.Windows.Input;
using ObveDex.Core;

namespace ObveDex.Maui.Controls;

public partial class OutlinedEntry : ContentView
{
    #region Properties

    #region Main

    /// <summary>
    /// Two-way by default, but the value is a ValidatableObject reference, so the control and its
    /// owner share one instance and a change to IsValid made here is seen by the owner. The default
    /// is null, which TextBox_TextChanged tolerates.
    /// </summary>
    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(nameof(Text), typeof(ValidatableObject<string>), typeof(OutlinedEntry), null, BindingMode.TwoWay);

    public ValidatableObject<string> Text
    {
        get => (ValidatableObject<string>)GetValue(TextProperty);
        // Like every setter in this control, returns early when the value is unchanged, so a
        // repeated assignment raises no change notification.
        set
        {
            if (Equals(Text, value))
                return;

            SetValue(TextProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Defaults to false; one-way, so the control reads it but never pushes it back to a binding
    /// source.
    /// </summary>
    public static readonly BindableProperty ShowPlaceholderGradientProperty =
        BindableProperty.Create(nameof(ShowPlaceholderGradient), typeof(bool), typeof(OutlinedEntry), false, BindingMode.OneWay);
    public bool ShowPlaceholderGradient
    {
        get => (bool)GetValue(ShowPlaceholderGradientProperty);
        set
        {
            if (ShowPlaceholderGradient == value) return;

            SetValue(ShowPlaceholderGradientProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty ReturnTypeProperty =
        BindableProperty.Create(nameof(ReturnType), typeof(ReturnType), typeof(OutlinedEntry), ReturnType.Default, BindingMode.OneWay);
    public ReturnType ReturnType
    {
        get => (ReturnType)GetValue(ReturnTypeProperty);
        set
        {
            if (ReturnType == value) return;

            SetValue(ReturnTypeProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty TextChangedCommandProperty =
        BindableProperty.Create(nameof(TextChangedCommand), typeof(ICommand), typeof(FrameEntry), null, BindingMode.OneWay);

    public ICommand TextChangedCommand
    {
        get => (ICommand)GetValue(TextChangedCommandProperty);
        set
        {
            if (Equals(TextChangedCommand, value))
                return;

            SetValue(TextChangedCommandProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty PlaceholderProperty =
        BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(OutlinedEntry), null, BindingMode.OneWay);

    public string Placeholder
    {
        get => (string)GetValue(PlaceholderProperty);
        set
        {
            if (string.Equals(Placeholder, value, StringComparison.Ordinal))
                return;

            SetValue(PlaceholderProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Plain property rather than a bindable one: it can be assigned in XAML or code but cannot be
    /// the target of a binding from the host page, which holds for every field-backed property
    /// below.
    /// </summary>
    private Keyboard _keyboard;
    public Keyboard Keyboard
    {
        get => _keyboard;
        set
        {
            if (Equals(_keyboard, value))
                return;
            _keyboard = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Kept separate from the bindable Placeholder; nothing in this control copies one into the
    /// other.
    /// </summary>
    private string _internalPlaceholder;
    public string InternalPlaceholder
    {
        get => _internalPlaceholder;
        set
        {
            if (string.Equals(_internalPlaceholder, value, StringComparison.Ordinal))
                return;

            _internalPlaceholder = value;
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty PlaceholderColorProperty =
        BindableProperty.Create(nameof(PlaceholderColor), typeof(Color), typeof(OutlinedEntry), null, BindingMode.OneWay);

    public Color PlaceholderColor
    {
        get => (Color)GetValue(PlaceholderColorProperty);
        set
        {
            if (Equals(PlaceholderColor, value))
                return;

            SetValue(PlaceholderColorProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Defaults to white, unlike PlaceholderColor, which defaults to null.
    /// </summary>
    public static readonly BindableProperty PlaceholderBackgroundColorProperty =
        BindableProperty.Create(nameof(PlaceholderBackgroundColor), typeof(Color), typeof(OutlinedEntry), Colors.White, BindingMode.OneWay);

    public Color PlaceholderBackgroundColor
    {
        get => (Color)GetValue(PlaceholderBackgroundColorProperty);
        set
        {
            if (Equals(PlaceholderBackgroundColor, value))
                return;

            SetValue(PlaceholderBackgroundColorProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The field is named _isFocused but only backs IsHeaderVisible; the focus handlers leave it
    /// untouched, so it stays false unless assigned.
    /// </summary>
    private bool _isFocused;
    public bool IsHeaderVisible
    {
        get => _isFocused;
        set
        {
            if (_isFocused == value)
                return;

            _isFocused = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// This default is computed from Application.Current once, when the static field is
    /// initialised, and is then shared by every instance; the field-backed colours below call the
    /// same helper again for each new control.
    /// </summary>
    public static readonly BindableProperty BorderColorProperty =
        BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(OutlinedEntry), ApplicationExtension.DarkPrimaryColor(Application.Current), BindingMode.OneWay);
    public Color BorderColor
    {
        get => (Color)GetValue(BorderColorProperty);
        set
        {
            if (Equals(BorderColor, value))
                return;

            SetValue(BorderColorProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Starts with the same dark primary colour as BorderColor, resolved per instance at
    /// construction.
    /// </summary>
    private Color _selectedBorderColor = ApplicationExtension.DarkPrimaryColor(Application.Current);
    public Color SelectedBorderColor
    {
        get => _selectedBorderColor;
        set
        {
            if (Equals(_selectedBorderColor, value))
                return;

            _selectedBorderColor = value;
            OnPropertyChanged();
        }
    }

    private Color _internalBorderColor = ApplicationExtension.DarkPrimaryColor(Application.Current);
    public Color InternalBorderColor
    {
        get => _internalBorderColor;
        set
        {
            if (Equals(_internalBorderColor, value))
                return;

            _internalBorderColor = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Defaults to true, so the static text shows unless a page turns it off.
    /// </summary>
    public static readonly BindableProperty StaticTextVisibleProperty =
        BindableProperty.Create(nameof(StaticTextVisible), typeof(bool), typeof(OutlinedEntry), true, BindingMode.OneWay);
    public bool StaticTextVisible
    {
        get => (bool)GetValue(StaticTextVisibleProperty);
        set
        {
            if (StaticTextVisible == value)
                return;

            SetValue(StaticTextVisibleProperty, value);
            OnPropertyChanged();
        }
    }

    private bool isPassword;

    public bool IsPassword
    {
        get => isPassword;
        set
        {
            if (isPassword == value)
                return;

            isPassword = value;
            OnPropertyChanged();
        }
    }

    private string _iconFontFamily;

    public string IconFontFamily
    {
        get => _iconFontFamily;
        set
        {
            if (string.Equals(_iconFontFamily, value, StringComparison.Ordinal))
                return;

            _iconFontFamily = value;
            OnPropertyChanged();
        }
    }

    private string _iconTextSource;

    public string IconTextSource
    {
        get => _iconTextSource;
        set
        {
            if (string.Equals(_iconTextSource, value, StringComparison.Ordinal))
                return;

            _iconTextSource = value;
            // HasIcon is derived from this value, so its notification is raised too; without it,
            // bindings on HasIcon would keep the old answer. Setting null or an empty string makes
            // HasIcon false.
            OnPropertyChanged(nameof(HasIcon));
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// True for any non-empty source, so a value of " " still counts as an icon.
    /// </summary>
    public bool HasIcon => !string.IsNullOrEmpty(IconTextSource);

    private string _imageSource;

    public string ImageSource
    {
        get => _imageSource;
        set
        {
            if (string.Equals(_imageSource, value, StringComparison.Ordinal))
                return;

            _imageSource = value;
            // Same pattern as IconTextSource: HasImage is refreshed together with it.
            OnPropertyChanged(nameof(HasImage));
            OnPropertyChanged();
        }
    }

    public bool HasImage => !string.IsNullOrEmpty(ImageSource);

    private Color _iconColor = ApplicationExtension.DarkPrimaryColor(Application.Current);
    public Color IconColor
    {
        get => _iconColor;
        set
        {
            if (Equals(_iconColor, value))
                return;

            _iconColor = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Defaults to 255 characters; no check rejects zero or negative values.
    /// </summary>
    private int _maxLength = 255;
    public int MaxLength
    {
        get => _maxLength;
        set
        {
            if (_maxLength == value)
                return;

            _maxLength = value;
            OnPropertyChanged();
        }
    }
    #endregion
    #endregion
    #region Methods

    /// <summary>
    /// Loads the layout declared for this partial class.
    /// </summary>
    public OutlinedEntry()
    {
        InitializeComponent();
    }

    protected override void OnParentSet()
    {
        base.OnParentSet();
    }

    /// <summary>
    /// Resets the validity flag so an error shown for Text disappears; expects Text to be set,
    /// since it reads Text.IsValid without a null check.
    /// </summary>
    public void UpdateText()
    {
        if (!Text.IsValid)
        {
            Text.IsValid = true;
        }
    }

    private void TextBox_Focused(object sender, FocusEventArgs e)
    {
    }

    /// <summary>
    /// Raised from Entry_Completed after the keyboard is hidden; the sender is this control, not
    /// the inner entry.
    /// </summary>
    public event EventHandler Completed;

    private void TextBox_Unfocused(object sender, FocusEventArgs e)
    {
    }

    /// <summary>
    /// Runs when the user presses the return key. On Android the soft keyboard of the currently
    /// focused native view is closed first, then Completed is raised with the original event args,
    /// so listeners run with the keyboard already gone; with no focused view only the event is
    /// raised.
    /// </summary>
    private void Entry_Completed(object sender, EventArgs e)
    {
#if ANDROID
        if (Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.CurrentFocus != null)
        {
            Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.HideKeyboard(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.CurrentFocus);
        }
#else
        _ = (sender as Entry)?.HideSoftInputAsync(CancellationToken.None);
#endif

        Completed?.Invoke(this, e);
    }

    /// <summary>
    /// Clears a pending error on each edit: if validation set IsValid to false, typing one
    /// character sets it back to true, and later keystrokes find it already true and change
    /// nothing. A null Text is skipped.
    /// </summary>
    private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (Text != null && !Text.IsValid)
        {
            Text.IsValid = true;
        }
    }

    private double GetPlaceholderDistance(Label control)
    {
        double num = 0;

        if (DeviceInfo.Platform == DevicePlatform.iOS)
            num = 0;
        else
            num = 5;

        num = control.Height + num;

        return num;
    }

    #endregion
}
