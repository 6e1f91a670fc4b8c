/*
 * Map pin that carries extra display data: an info text, three title/text pairs, a name, selection
 * and click flags, and an image. Each setter returns early on an unchanged value and raises
 * PropertyChanged otherwise. ImageSource is stored in a bindable property, while the other values
 * use plain fields. PinType mirrors FirstTitle, so changing FirstTitle also notifies PinType.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Maps;

namespace ObveDex.Maui.Controls;

public class CustomPin : Pin
{
    /// <summary>
    /// Backing store for ImageSource; it is one-way by default and starts at null.
    /// </summary>
    public static readonly BindableProperty ImageSourceProperty =
        BindableProperty.Create("ImageSource", typeof(ImageSource), typeof(CustomPin), default(ImageSource), BindingMode.OneWay);

    private string infoText;
    private string firstTitle;
    private string firstText;
    private string secondTitle;
    private string secondText;
    private string thirdTitle;
    private string thirdText;
    private string name;
    private bool hasClickedEvent;
    private bool isSelected = false;

    public string InfoText
    {
        get => infoText;
        set
        {
            // The comparison is ordinal, and null equals null, so setting null twice raises
            // nothing.
            if (string.Equals(infoText, value)) return;
            infoText = value;
            OnPropertyChanged();
        }
    }

    public string FirstTitle
    {
        get => firstTitle;
        set
        {
            if (string.Equals(firstTitle, value)) return;
            firstTitle = value;
            // PinType reads FirstTitle, so bindings to PinType must be told that it changed too.
            OnPropertyChanged(nameof(PinType));
            OnPropertyChanged();
        }
    }

    public string FirstText
    {
        get => firstText;
        set
        {
            if (string.Equals(firstText, value)) return;
            firstText = value;
            OnPropertyChanged();
        }
    }

    public string SecondTitle
    {
        get => secondTitle;
        set
        {
            if (string.Equals(secondTitle, value)) return;
            secondTitle = value;
            OnPropertyChanged();
        }
    }

    public string SecondText
    {
        get => secondText;
        set
        {
            if (string.Equals(secondText, value)) return;
            secondText = value;
            OnPropertyChanged();
        }
    }

    public string ThirdTitle
    {
        get => thirdTitle;
        set
        {
            if (string.Equals(thirdTitle, value)) return;
            thirdTitle = value;
            OnPropertyChanged();
        }
    }

    public string ThirdText
    {
        get => thirdText;
        set
        {
            if (string.Equals(thirdText, value)) return;
            thirdText = value;
            OnPropertyChanged();
        }
    }

    public string Name
    {
        get => name;
        set
        {
            if (string.Equals(name, value)) return;
            name = value;
            OnPropertyChanged();
        }
    }

    public bool HasClickedEvent
    {
        get => hasClickedEvent;
        // Only code in this assembly can set the flag; outside code can only read it.
        internal set
        {
            if (hasClickedEvent == value) return;
            hasClickedEvent = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Derived value with no field of its own; its change notification comes from the FirstTitle
    /// setter.
    /// </summary>
    public string PinType
    {
        get { return FirstTitle; }
    }

    public bool IsSelected
    {
        get => isSelected;
        set
        {
            if (isSelected == value) return;
            isSelected = value;
            OnPropertyChanged();
        }
    }

    public ImageSource ImageSource
    {
        get => (ImageSource)GetValue(ImageSourceProperty);
        set
        {
            // Skips the write when the current image equals the new one.
            if (Equals(ImageSource, value)) return;
            SetValue(ImageSourceProperty, value);
            OnPropertyChanged();
        }
    }
}
