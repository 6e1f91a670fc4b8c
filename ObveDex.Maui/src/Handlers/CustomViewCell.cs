/*
 * ViewCell with a bindable SelectedBackgroundColor that defaults to white and binds two-way by
 * default, with no validation, change or coercion callbacks.
 */
namespace ObveDex.Maui.Handlers;

public class CustomViewCell : ViewCell
{
    public static readonly BindableProperty SelectedBackgroundColorProperty =
        BindableProperty.Create(nameof(SelectedBackgroundColor), typeof(Color), typeof(CustomViewCell),
            Colors.White, BindingMode.TwoWay, (BindableProperty.ValidateValueDelegate)null,
            (BindableProperty.BindingPropertyChangedDelegate)null, (BindableProperty.BindingPropertyChangingDelegate)null,
            (BindableProperty.CoerceValueDelegate)null, (BindableProperty.CreateDefaultValueDelegate)null);

    public Color SelectedBackgroundColor
    {
        get { return (Color)GetValue(SelectedBackgroundColorProperty); }
        set
        {
            // Assigning an equal colour returns early, so neither SetValue nor the extra
            // PropertyChanged raise happens.
            if (Equals(SelectedBackgroundColor, value))
                return;
            SetValue(SelectedBackgroundColorProperty, value);
            OnPropertyChanged(nameof(SelectedBackgroundColor));
        }
    }
}
