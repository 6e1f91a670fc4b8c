/*
 * Wraps a borderless entry in a view that keeps three display states in step with a validatable
 * text value: whether the floating header shows, which placeholder text is visible, and which
 * border colour is drawn. OnParentSet sets the resting state once the view is placed. Focus
 * switches to the selected colour and hides the placeholder. Leaving focus recomputes the resting
 * state from the current value, clears the invalid flag and runs the bound command. Each edit
 * resets the flag and then calls Validate on the same object.
 */
using ObveDex.Core;
using Microsoft.Maui.Graphics;
using System;
using System.Windows.Input;

namespace ObveDex.Maui.Controls
{
    public partial class FrameEntry : ContentView
    {
        /// <summary>
        /// Holds the whole validatable object, not a string, and binds two-way by default. Bindings
        /// write through SetValue directly, so the equality check in the Text setter only runs for
        /// code that assigns the property.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(ValidatableObject<string>), typeof(FrameEntry), null, BindingMode.TwoWay, null, propertyChanged: TextChanged);
        public static readonly BindableProperty TextChangedCommandProperty =
            BindableProperty.Create(nameof(TextChangedCommand), typeof(ICommand), typeof(FrameEntry), null, BindingMode.OneWay, null);
        public static readonly BindableProperty CursorPositionProperty =
            BindableProperty.Create(nameof(CursorPosition), typeof(int), typeof(FrameEntry), 0, BindingMode.OneWay, null);
        public static readonly BindableProperty MaxLengthProperty =
            BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(FrameEntry), 0, BindingMode.OneWay, null);

        Keyboard keyboard;
        string internalPlaceholder, placeholder;
        bool isHeaderVisible, isPassword;
        /// <summary>
        /// Every colour starts from the application's dark primary colour, read per instance when
        /// the view is constructed, so the borders, placeholder and icon all match until a caller
        /// sets them.
        /// </summary>
        Color placeholderColor = ApplicationExtension.DarkPrimaryColor(Application.Current);
        Color borderColor = ApplicationExtension.DarkPrimaryColor(Application.Current);
        Color selectedBorderColor = ApplicationExtension.DarkPrimaryColor(Application.Current);
        Color internalBorderColor = ApplicationExtension.DarkPrimaryColor(Application.Current);
        string iconFontFamily, iconTextSource, imageSource;
        Color iconColor = ApplicationExtension.DarkPrimaryColor(Application.Current);

        public FrameEntry()
        {
            InitializeComponent();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // The header state must be set first because the placeholder line below reads it. For
            // example, a value of "123" shows the header and empties the placeholder, while null
            // or empty text hides the header and shows Placeholder.
            IsHeaderVisible = !string.IsNullOrEmpty(Text?.Value);
            InternalPlaceholder = IsHeaderVisible ? string.Empty : Placeholder;
            InternalBorderColor = BorderColor;
        }

        /// <summary>
        /// Acts only when Text goes from null to an object, applying the same resting state as
        /// OnParentSet. A later replacement of one object by another is ignored here.
        /// </summary>
        private static void TextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is FrameEntry entry && oldValue is null && newValue is not null)
            {
                entry.IsHeaderVisible = !string.IsNullOrEmpty((newValue as ValidatableObject<string>)?.Value);
                entry.InternalPlaceholder = entry.IsHeaderVisible ? string.Empty : entry.Placeholder;
                entry.InternalBorderColor = entry.BorderColor;
            }
        }

        private void BorderlessEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // On each edit an earlier invalid flag is forced back to true before Validate is
            // called. A null Text skips both steps.
            if (Text is not null && !Text.IsValid)
            {
                Text.IsValid = true;
            }

            Text?.Validate();
        }

        private void BorderlessEntry_Focused(object sender, FocusEventArgs e)
        {
            // Focus always shows the header, even over empty text, so an empty field still has its
            // header while it is being edited.
            if (!IsHeaderVisible)
            {
                IsHeaderVisible = true;
            }

            InternalBorderColor = SelectedBorderColor;
            InternalPlaceholder = string.Empty;
        }

        private void BorderlessEntry_Unfocused(object sender, FocusEventArgs e)
        {
            // With no Text object nothing is reset: the selected border colour and hidden
            // placeholder from focus stay in place, and the command does not run.
            if (Text is null)
            {
                return;
            }

            IsHeaderVisible = !string.IsNullOrEmpty(Text.Value);
            InternalPlaceholder = IsHeaderVisible ? string.Empty : Placeholder;
            InternalBorderColor = BorderColor;

            // Leaving the field clears any invalid flag, so an error state is not kept after focus
            // moves away.
            if (!Text.IsValid)
            {
                Text.IsValid = true;
            }

            // Runs on every focus loss and passes the ValidatableObject itself as the parameter,
            // not its string value. CanExecute is not checked first.
            TextChangedCommand?.Execute(Text);
        }

        public ValidatableObject<string> Text
        {
            get { return (ValidatableObject<string>)GetValue(TextProperty); }
            set
            {
                if (Equals(Text, value))
                    return;

                SetValue(TextProperty, value);
                OnPropertyChanged(nameof(Text));
            }
        }

        public ICommand TextChangedCommand
        {
            get { return (ICommand)GetValue(TextChangedCommandProperty); }
            set
            {
                if (Equals(TextChangedCommand, value))
                    return;

                SetValue(TextChangedCommandProperty, value);
                OnPropertyChanged(nameof(TextChangedCommand));
            }
        }

        public int CursorPosition
        {
            get { return (int)GetValue(CursorPositionProperty); }
            set
            {
                if (CursorPosition == value)
                    return;

                SetValue(CursorPositionProperty, value);
                OnPropertyChanged(nameof(CursorPosition));
            }
        }

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set
            {
                if (MaxLength == value)
                    return;

                SetValue(MaxLengthProperty, value);
                OnPropertyChanged(nameof(MaxLength));
            }
        }

        /// <summary>
        /// From here down the properties are plain fields, not BindableProperty. They raise
        /// PropertyChanged so that bindings using this view as their source see new values.
        /// </summary>
        public Keyboard Keyboard
        {
            get => keyboard;
            set
            {
                if (Equals(keyboard, value))
                    return;

                keyboard = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The placeholder actually shown is either Placeholder or empty. It is recomputed only on
        /// parent set, focus and unfocus, so a later change to Placeholder does not appear until
        /// one of those runs.
        /// </summary>
        public string InternalPlaceholder
        {
            get => internalPlaceholder;
            set
            {
                if (string.Equals(internalPlaceholder, value, StringComparison.Ordinal))
                    return;

                internalPlaceholder = value;
                OnPropertyChanged();
            }
        }

        public string Placeholder
        {
            get => placeholder;
            set
            {
                if (string.Equals(placeholder, value, StringComparison.Ordinal))
                    return;

                placeholder = value;
                OnPropertyChanged();
            }
        }

        public bool IsHeaderVisible
        {
            get => isHeaderVisible;
            set
            {
                if (isHeaderVisible == value)
                    return;

                isHeaderVisible = value;
                OnPropertyChanged();
            }
        }

        public Color PlaceholderColor
        {
            get => placeholderColor;
            set
            {
                if (Equals(placeholderColor, value))
                    return;

                placeholderColor = value;
                OnPropertyChanged();
            }
        }

        public Color BorderColor
        {
            get => borderColor;
            set
            {
                if (Equals(borderColor, value))
                    return;

                borderColor = value;
                OnPropertyChanged();
            }
        }

        public Color SelectedBorderColor
        {
            get => selectedBorderColor;
            set
            {
                if (Equals(selectedBorderColor, value))
                    return;

                selectedBorderColor = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The border colour actually drawn, switched between BorderColor at rest and
        /// SelectedBorderColor while focused. As with the placeholder, a later change to
        /// BorderColor only appears at the next recompute.
        /// </summary>
        public Color InternalBorderColor
        {
            get => internalBorderColor;
            set
            {
                if (Equals(internalBorderColor, value))
                    return;

                internalBorderColor = value;
                OnPropertyChanged();
            }
        }

        public bool IsPassword
        {
            get => isPassword;
            set
            {
                if (isPassword == value)
                    return;

                isPassword = value;
                OnPropertyChanged(nameof(IsPassword));
            }
        }

        public string IconFontFamily
        {
            get => iconFontFamily;
            set
            {
                if (string.Equals(iconFontFamily, value, StringComparison.Ordinal))
                    return;

                iconFontFamily = value;
                OnPropertyChanged(nameof(IconFontFamily));
            }
        }

        public string IconTextSource
        {
            get => iconTextSource;
            set
            {
                if (string.Equals(iconTextSource, value, StringComparison.Ordinal))
                    return;

                iconTextSource = value;
                // HasIcon has no setter and depends on this value, so its change is raised here as
                // well.
                OnPropertyChanged(nameof(HasIcon));
                OnPropertyChanged(nameof(IconTextSource));
            }
        }

        public bool HasIcon => !string.IsNullOrEmpty(IconTextSource);

        public string ImageSource
        {
            get => imageSource;
            set
            {
                if (string.Equals(imageSource, value, StringComparison.Ordinal))
                    return;

                imageSource = value;
                // Same pairing as for the icon: HasImage is derived from this value, so both
                // notifications are raised.
                OnPropertyChanged(nameof(HasImage));
                OnPropertyChanged(nameof(ImageSource));
            }
        }

        public bool HasImage => !string.IsNullOrEmpty(ImageSource);

        public Color IconColor
        {
            get => iconColor;
            set
            {
                if (Equals(iconColor, value))
                    return;

                iconColor = value;
                OnPropertyChanged(nameof(IconColor));
            }
        }
    }
}
