/*
 * A checkbox control that keeps its checked state in a two-way bindable property. Executing
 * CheckCommand flips IsChecked. Each change to the stored value runs the static change callback,
 * which passes the new bool to any bound CheckedChangedCommand. The setters return early when the
 * value is unchanged, so repeated values raise no notifications. Color is a plain property held in
 * a field, with a hex default.
 */
using System.Windows.Input;
using ObveDex.Core;

namespace ObveDex.Maui.Controls;

public partial class CustomCheckbox
{
    private ICommand? checkCommand;

    public CustomCheckbox()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Created on first read and cached in checkCommand, so later reads return the same instance.
    /// </summary>
    public ICommand CheckCommand => checkCommand ??= new Command(() =>
    {
        IsChecked = !IsChecked;
    });

    /// <summary>
    /// The callback is registered on the property itself, so it also runs when a binding writes the
    /// value directly and bypasses SetIsChecked.
    /// </summary>
    public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CustomCheckbox), false, BindingMode.TwoWay, propertyChanged: IsCheckedPropertyChanged);

    public bool IsChecked
    {
        get => (bool)GetValue(IsCheckedProperty);
        set => SetIsChecked(value);
    }

    public static readonly BindableProperty IsNotValidProperty = BindableProperty.Create(nameof(IsNotValid), typeof(bool), typeof(CustomCheckbox), false, BindingMode.TwoWay);

    #region Validation

    public bool IsNotValid
    {
        get => (bool)GetValue(IsNotValidProperty);
        set => SetIsNotValid(value);
    }

    #endregion

    private static void IsCheckedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // An exception thrown by the bound command is printed and swallowed here, so a failing
        // handler does not escape the property change.
        try
        {
            if (bindable is not CustomCheckbox customCheckbox) { return; }
            if (newValue is not bool isChecked) { return; }

            customCheckbox.CheckedChangedCommand?.Execute(isChecked);
        }
        catch (Exception ex)
        {
            ex.Print();
        }
    }

    private void SetIsChecked(bool isChecked)
    {
        // Skipping equal values avoids a redundant SetValue and the two extra change notifications
        // below.
        if (IsChecked == isChecked) { return; }

        SetValue(IsCheckedProperty, isChecked);
        OnPropertyChanged(nameof(CheckCommand));
        OnPropertyChanged(nameof(IsChecked));
    }

    private void SetIsNotValid(bool isNotValid)
    {
        if (IsNotValid == isNotValid) { return; }

        SetValue(IsNotValidProperty, isNotValid);
        OnPropertyChanged(nameof(IsNotValid));
    }

    public static readonly BindableProperty CheckedChangedCommandProperty = BindableProperty.Create(nameof(CheckedChangedCommand), typeof(ICommand), typeof(CustomCheckbox), null, BindingMode.TwoWay);

    public ICommand CheckedChangedCommand
    {
        get => (ICommand)GetValue(CheckedChangedCommandProperty);
        set => SetCheckedChangedCommand(value);
    }

    private void SetCheckedChangedCommand(ICommand? checkedChangedCommand)
    {
        if (Equals(CheckedChangedCommand, checkedChangedCommand)) { return; }

        SetValue(CheckedChangedCommandProperty, checkedChangedCommand);
        OnPropertyChanged(nameof(CheckedChangedCommand));
    }

    /// <summary>
    /// A plain backing field rather than a BindableProperty, so changes reach listeners only
    /// through OnPropertyChanged in SetColor.
    /// </summary>
    private Color color = Color.FromArgb("#702082");

    public Color Color
    {
        get => color;
        set => SetColor(value);
    }

    private void SetColor(Color color)
    {
        if (Equals(Color, color)) { return; }
        this.color = color;
        OnPropertyChanged(nameof(Color));
    }
}
