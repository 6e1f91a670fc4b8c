// Stands in for CommunityToolkit.Maui's ValidationBehavior and NumericValidationBehavior: checks the
// attached input's text whenever it changes and hands the result out through IsValid.
using System.Globalization;

namespace CommunityToolkit.Maui.Behaviors;

/// <summary>
/// Unlike the toolkit's ValidationBehavior, this one has no ValidationMode, ValidStyle,
/// InvalidStyle, IsNotValid or Flags. Only IsValid is handed out.
/// </summary>
public abstract class ValidationBehavior : Behavior<VisualElement>
{
    public static readonly BindableProperty IsValidProperty =
        BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(ValidationBehavior), true, BindingMode.OneWayToSource);

    VisualElement element;

    public bool IsValid
    {
        get => (bool)GetValue(IsValidProperty);
        set => SetValue(IsValidProperty, value);
    }

    protected override void OnAttachedTo(VisualElement bindable)
    {
        base.OnAttachedTo(bindable);
        element = bindable;
        BindingContext = bindable.BindingContext;
        bindable.BindingContextChanged += OnElementBindingContextChanged;
        bindable.PropertyChanged += OnElementPropertyChanged;
    }

    protected override void OnDetachingFrom(VisualElement bindable)
    {
        bindable.BindingContextChanged -= OnElementBindingContextChanged;
        bindable.PropertyChanged -= OnElementPropertyChanged;
        element = null;
        BindingContext = null;
        base.OnDetachingFrom(bindable);
    }

    protected abstract bool Validate(string text);

    void OnElementBindingContextChanged(object sender, EventArgs e) => BindingContext = element.BindingContext;

    void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == InputView.TextProperty.PropertyName && element is InputView input)
            IsValid = Validate(input.Text);
    }
}

/// <summary>
/// The toolkit's NumericValidationBehavior also bounds the count of decimal places through
/// MinimumDecimalPlaces and MaximumDecimalPlaces. This stub checks only the value range.
/// </summary>
public class NumericValidationBehavior : ValidationBehavior
{
    public static readonly BindableProperty MinimumValueProperty =
        BindableProperty.Create(nameof(MinimumValue), typeof(double), typeof(NumericValidationBehavior), double.NegativeInfinity);

    public static readonly BindableProperty MaximumValueProperty =
        BindableProperty.Create(nameof(MaximumValue), typeof(double), typeof(NumericValidationBehavior), double.PositiveInfinity);

    public double MinimumValue
    {
        get => (double)GetValue(MinimumValueProperty);
        set => SetValue(MinimumValueProperty, value);
    }

    public double MaximumValue
    {
        get => (double)GetValue(MaximumValueProperty);
        set => SetValue(MaximumValueProperty, value);
    }

    protected override bool Validate(string text) =>
        double.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out var number) && number >= MinimumValue && number <= MaximumValue;
}
