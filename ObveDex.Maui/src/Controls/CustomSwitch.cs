/*
 * A Switch subclass that adds four bindable appearance values: off colour, on colour, thumb colour
 * and thumb image name. Each one stores its value through SetValue and raises a change
 * notification.
 */
using Microsoft.Maui.Graphics;
using System;

namespace ObveDex.Maui.Controls
{
    public class CustomSwitch : Switch
    {
        /// <summary>
        /// Declared with TwoWay as the default binding mode. A null default means no off colour has
        /// been chosen.
        /// </summary>
        public static readonly BindableProperty SwitchOffColorProperty = BindableProperty.Create(nameof(SwitchOffColor), typeof(Microsoft.Maui.Graphics.Color), typeof(CustomSwitch), null, BindingMode.TwoWay);

        public Microsoft.Maui.Graphics.Color SwitchOffColor
        {
            get
            {
                return (Microsoft.Maui.Graphics.Color)GetValue(SwitchOffColorProperty);
            }
            set
            {
                // Bindings and XAML call SetValue directly and skip this guard, which only applies
                // when the property is set in code.
                if (Equals(SwitchOffColor, value))
                    return;
                SetValue(SwitchOffColorProperty, value);
                this.OnPropertyChanged(nameof(SwitchOffColor));
            }
        }

        public static readonly BindableProperty SwitchOnColorProperty = BindableProperty.Create(nameof(SwitchOnColor), typeof(Microsoft.Maui.Graphics.Color), typeof(CustomSwitch), null, BindingMode.TwoWay);

        public Microsoft.Maui.Graphics.Color SwitchOnColor
        {
            get
            {
                return (Microsoft.Maui.Graphics.Color)GetValue(SwitchOnColorProperty);
            }
            set
            {
                if (Equals(SwitchOnColor, value))
                    return;
                SetValue(SwitchOnColorProperty, value);
                this.OnPropertyChanged(nameof(SwitchOnColor));
            }
        }

        public static readonly BindableProperty SwitchThumbColorProperty = BindableProperty.Create(nameof(SwitchThumbColor), typeof(Microsoft.Maui.Graphics.Color), typeof(CustomSwitch), null, BindingMode.TwoWay);

        public Microsoft.Maui.Graphics.Color SwitchThumbColor
        {
            get
            {
                return (Microsoft.Maui.Graphics.Color)GetValue(SwitchThumbColorProperty);
            }
            set
            {
                if (Equals(SwitchThumbColor, value))
                    return;
                SetValue(SwitchThumbColorProperty, value);
                this.OnPropertyChanged(nameof(SwitchThumbColor));
            }
        }

        /// <summary>
        /// Unlike the colour properties, this one defaults to an empty string rather than null, so
        /// reading it before any assignment never returns null.
        /// </summary>
        public static readonly BindableProperty SwitchThumbImageProperty = BindableProperty.Create(nameof(SwitchThumbImage), typeof(string), typeof(CustomSwitch), string.Empty, BindingMode.TwoWay);

        public string SwitchThumbImage
        {
            get => (string)GetValue(SwitchThumbImageProperty);
            set
            {
                // Ordinal comparison means names differing only in letter case count as different
                // values.
                if (string.Equals(SwitchThumbImage, value, StringComparison.Ordinal))
                    return;

                SetValue(SwitchThumbImageProperty, value);
                OnPropertyChanged(nameof(SwitchThumbImage));
            }
        }
    }
}
