/*
 * A framed text entry bound to a ValidatableObject<string>. When the field is focused or holds
 * text, the placeholder moves into a header that fades in, and the frame border switches between
 * BorderColor and SelectedBorderColor. Editing or leaving the field resets the object's IsValid
 * flag. On leaving, TextChangedCommand runs with the ValidatableObject. Only Text and
 * TextChangedCommand are bindable properties; the rest are plain properties that raise change
 * notifications for the control's own XAML.
 */
using System;
using System.Windows.Input;
using ObveDex.Core;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrameEntry : ContentView
    {
        /// <summary>
        /// TwoWay by default; TextChanged sets the initial header state when a value first arrives.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(ValidatableObject<string>), typeof(FrameEntry), null,
                BindingMode.TwoWay, propertyChanged: TextChanged);
        
        public static readonly BindableProperty TextChangedCommandProperty =
            BindableProperty.Create(nameof(TextChangedCommand), typeof(ICommand), typeof(FrameEntry), null,
                BindingMode.OneWay);
        
        /// <summary>
        /// These defaults are set in the constructor, so values a page assigns to the control in
        /// its markup replace them afterwards; MaxLength starts at 255.
        /// </summary>
        public FrameEntry()
        {
            PlaceholderColor = Application.Current.DarkPrimaryColor();
            BorderColor = Application.Current.DarkPrimaryColor();
            SelectedBorderColor = Application.Current.DarkPrimaryColor();
            InternalBorderColor = Application.Current.DarkPrimaryColor();
            IconColor = Application.Current.DarkPrimaryColor();

            MaxLength = 255;
            InitializeComponent();
        }

        /// <summary>
        /// Recomputes the header state once the control is attached to a parent. For example, when
        /// Text.Value is "abc", the header is visible, the inline placeholder is empty and the
        /// border takes BorderColor.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            IsHeaderVisible = !string.IsNullOrEmpty(Text?.Value);
            InternalPlaceholder = IsHeaderVisible ? string.Empty : Placeholder;
            InternalBorderColor = BorderColor;
        }

        private static void TextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is FrameEntry view))
            {
                return;
            }

            // Reacts only to the first assignment, from null to an object; later replacements of
            // the ValidatableObject are handled by the focus and unfocus handlers instead.
            if (oldValue != null || newValue == null)
            {
                return;
            }

            view.IsHeaderVisible = !string.IsNullOrEmpty((newValue as ValidatableObject<string>)?.Value);
            view.InternalPlaceholder = view.IsHeaderVisible ? string.Empty : view.Placeholder;
            view.InternalBorderColor = view.BorderColor;

            if (view.IsHeaderVisible)
            {
                // The header fades in over 100 ms on the main thread when the initial value
                // already holds text.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await view.FramePlaceholder.FadeTo(1, 100);
                });
            }
        }

        /// <summary>
        /// Any edit marks an invalid value as valid again, so the error state clears as soon as the
        /// user types.
        /// </summary>
        private void BorderlessEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Text != null && Text.IsValid == false)
            {
                Text.IsValid = true;
            }
        }

        /// <summary>
        /// Focusing always shows the header and the selected border, even for an empty field, and
        /// hides the inline placeholder.
        /// </summary>
        private void BorderlessEntry_Focused(object sender, FocusEventArgs e)
        {
            if (!IsHeaderVisible)
            {
                IsHeaderVisible = true;
                Device.BeginInvokeOnMainThread(async () => { await FramePlaceholder.FadeTo(1, 100); });
            }

            InternalBorderColor = SelectedBorderColor;
            InternalPlaceholder = string.Empty;
        }

        /// <summary>
        /// When Text is null, this returns early, so neither the IsValid reset nor the command
        /// runs.
        /// </summary>
        private void BorderlessEntry_Unfocused(object sender, FocusEventArgs e)
        {
            if (Text == null)
            {
                return;
            }

            IsHeaderVisible = !string.IsNullOrEmpty(Text.Value);
            InternalPlaceholder = IsHeaderVisible ? string.Empty : Placeholder;
            InternalBorderColor = BorderColor;

            // Leaving an empty field fades the header out and restores Placeholder inline.
            if (!IsHeaderVisible)
            {
                Device.BeginInvokeOnMainThread(async () => { await FramePlaceholder.FadeTo(0, 100); });
            }

            if (Text.IsValid == false)
            {
                Text.IsValid = true;
            }

            // Passes the whole ValidatableObject, not just its string, to the command.
            TextChangedCommand?.Execute(Text);
        }

        public ValidatableObject<string> Text
        {
            // SetValue in the setter triggers the static TextChanged callback, in addition to the
            // OnPropertyChanged notification.
            get => (ValidatableObject<string>) GetValue(TextProperty);
            set
            {
                if (Equals(Text, value))
                {
                    return;
                }

                SetValue(TextProperty, value);
                OnPropertyChanged();
            }
        }

        public ICommand TextChangedCommand
        {
            get => (ICommand) GetValue(TextChangedCommandProperty);
            set
            {
                if (Equals(TextChangedCommand, value))
                {
                    return;
                }

                SetValue(TextChangedCommandProperty, value);
                OnPropertyChanged();
            }
        }

        private Keyboard keyboard;

        public Keyboard Keyboard
        {
            get => keyboard;
            set
            {
                if (Equals(keyboard, value))
                {
                    return;
                }

                keyboard = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Holds the text the inner entry actually shows: Placeholder while the header is hidden,
        /// and empty while it is visible.
        /// </summary>
        private string internalPlaceholder;

        public string InternalPlaceholder
        {
            get => internalPlaceholder;
            set
            {
                // String properties here use ordinal comparison, so a change in case alone counts
                // as a change.
                if (string.Equals(internalPlaceholder, value, StringComparison.Ordinal))
                {
                    return;
                }

                internalPlaceholder = value;
                OnPropertyChanged();
            }
        }

        private string placeholder;

        public string Placeholder
        {
            get => placeholder;
            set
            {
                if (string.Equals(placeholder, value, StringComparison.Ordinal))
                {
                    return;
                }

                placeholder = value;
                OnPropertyChanged();
            }
        }

        private bool isHeaderVisible;

        public bool IsHeaderVisible
        {
            get => isHeaderVisible;
            set
            {
                if (isHeaderVisible == value)
                {
                    return;
                }

                isHeaderVisible = value;
                OnPropertyChanged();
            }
        }

        private Color placeholderColor;

        public Color PlaceholderColor
        {
            get => placeholderColor;
            set
            {
                if (placeholderColor == value)
                {
                    return;
                }

                placeholderColor = value;
                OnPropertyChanged();
            }
        }

        private Color borderColor;

        public Color BorderColor
        {
            get => borderColor;
            set
            {
                if (borderColor == value)
                {
                    return;
                }

                borderColor = value;
                OnPropertyChanged();
            }
        }

        private Color selectedBorderColor;

        public Color SelectedBorderColor
        {
            get => selectedBorderColor;
            set
            {
                if (selectedBorderColor == value)
                {
                    return;
                }

                selectedBorderColor = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Holds the color the frame actually draws: SelectedBorderColor while focused, and
        /// BorderColor after the field is attached or left.
        /// </summary>
        private Color internalBorderColor;

        public Color InternalBorderColor
        {
            get => internalBorderColor;
            set
            {
                if (internalBorderColor == value)
                {
                    return;
                }

                internalBorderColor = value;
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
                {
                    return;
                }

                isPassword = value;
                OnPropertyChanged();
            }
        }

        private string iconFontFamily;

        public string IconFontFamily
        {
            get => iconFontFamily;
            set
            {
                if (string.Equals(iconFontFamily, value, StringComparison.Ordinal))
                {
                    return;
                }

                iconFontFamily = value;
                OnPropertyChanged();
            }
        }

        private string iconTextSource;

        public string IconTextSource
        {
            get => iconTextSource;
            set
            {
                if (string.Equals(iconTextSource, value, StringComparison.Ordinal))
                {
                    return;
                }

                iconTextSource = value;
                // HasIcon is derived from this value, so it is notified first to keep the bound
                // icon visibility in step.
                OnPropertyChanged(nameof(HasIcon));
                OnPropertyChanged();
            }
        }

        public bool HasIcon => !string.IsNullOrEmpty(IconTextSource);


        private string imageSource;

        public string ImageSource
        {
            get => imageSource;
            set
            {
                if (string.Equals(imageSource, value, StringComparison.Ordinal))
                {
                    return;
                }

                imageSource = value;
                // HasImage is derived from ImageSource, so it is notified along with it.
                OnPropertyChanged(nameof(HasImage));
                OnPropertyChanged();
            }
        }

        public bool HasImage => !string.IsNullOrEmpty(ImageSource);

        private Color iconColor;

        public Color IconColor
        {
            get => iconColor;
            set
            {
                if (iconColor == value)
                {
                    return;
                }

                iconColor = value;
                OnPropertyChanged();
            }
        }

        private int maxLength;

        public int MaxLength
        {
            get => maxLength;
            set
            {
                if (maxLength == value)
                {
                    return;
                }

                maxLength = value;
                OnPropertyChanged();
            }
        }
    }
}
