/*
 * Declares the bindable settings of a switch-style tile. Each static BindableProperty field
 * registers one setting with its default value. The matching CLR property reads and writes that
 * setting through GetValue and SetValue, so values from layouts, bindings or code all land in the
 * same store and raise change notifications. The class holds no other state and runs no logic when
 * a value changes.
 */
using System.Windows.Input;

namespace ObveDex.Maui.Controls;

public partial class SwitchWidget : ContentView
{
    /// <summary>
    /// Like every property here, this is registered with no propertyChanged callback, so a new
    /// value only updates the store and notifies bindings.
    /// </summary>
    public static readonly BindableProperty ClickCommandProperty = BindableProperty.Create(nameof(ClickCommand), typeof(ICommand), typeof(SwitchWidget), default(ICommand));
    /// <summary>
    /// Typed object, so any value, including null, is accepted and passed through unchanged.
    /// </summary>
    public static readonly BindableProperty ClickCommandParameterProperty = BindableProperty.Create(nameof(ClickCommandParameter), typeof(object), typeof(SwitchWidget), default(object));
    public static readonly BindableProperty TextTitleProperty = BindableProperty.Create(nameof(TextTitle), typeof(string), typeof(SwitchWidget), default(string));
    public static readonly BindableProperty TextDescriptionProperty = BindableProperty.Create(nameof(TextDescription), typeof(string), typeof(SwitchWidget), default(string));
    /// <summary>
    /// Defaults to true, so the value and unit show unless a layout turns them off.
    /// </summary>
    public static readonly BindableProperty ShowValueProperty = BindableProperty.Create(nameof(ShowValue), typeof(bool), typeof(SwitchWidget), true);
    /// <summary>
    /// An unset Value or Unit reads back as null, not as an empty string, because the registered
    /// default is default(string).
    /// </summary>
    public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(string), typeof(SwitchWidget), default(string));
    public static readonly BindableProperty UnitProperty = BindableProperty.Create(nameof(Unit), typeof(string), typeof(SwitchWidget), default(string));
    public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(object), typeof(SwitchWidget), null);
    public static readonly BindableProperty LogoProperty = BindableProperty.Create(nameof(Logo), typeof(object), typeof(SwitchWidget), null);
    public static readonly BindableProperty ShowLogoProperty = BindableProperty.Create(nameof(ShowLogo), typeof(bool), typeof(SwitchWidget), true);
    /// <summary>
    /// The colours are typed object rather than Color, so no conversion or check happens here; the
    /// getter returns whatever object was stored.
    /// </summary>
    public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(object), typeof(SwitchWidget), null);
    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(object), typeof(SwitchWidget), null);
    /// <summary>
    /// Defaults to false while IsToggled below defaults to true, so a tile with neither set starts
    /// toggled with IsNotGray off.
    /// </summary>
    public static readonly BindableProperty IsNotGrayProperty = BindableProperty.Create(nameof(IsNotGray), typeof(bool), typeof(SwitchWidget), false);
    public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(SwitchWidget), true);

    public ICommand ClickCommand
    {
        // Returns null while no command is set or bound, so a caller must check before executing
        // it.
        get { return (ICommand)GetValue(ClickCommandProperty); }
        set { SetValue(ClickCommandProperty, value); }
    }

    public object ClickCommandParameter
    {
        get { return GetValue(ClickCommandParameterProperty); }
        set { SetValue(ClickCommandParameterProperty, value); }
    }

    public string TextTitle
    {
        get { return (string)GetValue(TextTitleProperty); }
        set { SetValue(TextTitleProperty, value); }
    }

    public string TextDescription
    {
        get { return (string)GetValue(TextDescriptionProperty); }
        set { SetValue(TextDescriptionProperty, value); }
    }

    public bool ShowValue
    {
        // The bool cast always has a value to unbox, because the registered default is true rather
        // than null.
        get { return (bool)GetValue(ShowValueProperty); }
        set { SetValue(ShowValueProperty, value); }
    }

    public string Value
    {
        get { return (string)GetValue(ValueProperty); }
        set { SetValue(ValueProperty, value); }
    }

    public string Unit
    {
        get { return (string)GetValue(UnitProperty); }
        set { SetValue(UnitProperty, value); }
    }

    public object Icon
    {
        get { return GetValue(IconProperty); }
        set { SetValue(IconProperty, value); }
    }

    public object Logo
    {
        get { return GetValue(LogoProperty); }
        set { SetValue(LogoProperty, value); }
    }

    public bool ShowLogo
    {
        get { return (bool)GetValue(ShowLogoProperty); }
        set { SetValue(ShowLogoProperty, value); }
    }

    public object Color
    {
        get { return GetValue(ColorProperty); }
        set { SetValue(ColorProperty, value); }
    }

    public object TextColor
    {
        get { return GetValue(TextColorProperty); }
        set { SetValue(TextColorProperty, value); }
    }

    public bool IsNotGray
    {
        get { return (bool)GetValue(IsNotGrayProperty); }
        set { SetValue(IsNotGrayProperty, value); }
    }

    public bool IsToggled
    {
        get { return (bool)GetValue(IsToggledProperty); }
        set { SetValue(IsToggledProperty, value); }
    }
}
