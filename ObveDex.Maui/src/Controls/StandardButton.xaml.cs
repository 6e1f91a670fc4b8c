/*
 * Backs a button-like ContentView whose look is exposed as bindable properties (text, colours,
 * stroke, icon, fonts, help text). The background of the buttonRoot element switches between
 * ButtonColor and ButtonSelectedBackgroundColor as the focus and press handlers run, and the same
 * handlers toggle HasFocus. Command wraps the consumer's ClickCommand: executing it runs
 * ClickCommand with ClickCommandParameter and then raises Clicked, so one tap serves both command
 * and event subscribers.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls.Xaml;

namespace ObveDex.Maui.Controls
{
    public partial class StandardButton : ContentView
    {
        public StandardButton()
        {
            // Must run before any handler touches buttonRoot, because that element field is
            // assigned here from the markup.
            InitializeComponent();
        }

        /// <summary>
        /// Created on the first read of Command and cached, so every later read returns the same
        /// instance.
        /// </summary>
        private ICommand command;
        public ICommand Command
        {
            get
            {
                // The lambda reads ClickCommand and ClickCommandParameter when it runs, not when
                // it is created, so rebinding either later takes effect without replacing the
                // cached command. With no CanExecute delegate supplied, this Command always
                // reports it can execute.
                return command ?? (command = new Command(() =>
                {
                    // A null ClickCommand is skipped, but Clicked is still raised on the next
                    // line.
                    ClickCommand?.Execute(ClickCommandParameter);
                    OnClicked();
                }));
            }
        }

        public static readonly BindableProperty ClickCommandProperty = BindableProperty.Create(
           propertyName: nameof(ClickCommand),
           returnType: typeof(ICommand),
           declaringType: typeof(StandardButton),
           propertyChanged: null, defaultBindingMode: BindingMode.TwoWay);

        public ICommand ClickCommand
        {
            get
            {
                return (ICommand)GetValue(ClickCommandProperty);
            }
            set
            {
                if (Equals(ClickCommand, value))
                {
                    return;
                }
                SetValue(ClickCommandProperty, value);
                // Announces Command as changed so bindings re-read it, even though the getter
                // keeps returning the same cached instance.
                OnPropertyChanged(nameof(Command));
                OnPropertyChanged(nameof(ClickCommand));
            }
        }

        public static readonly BindableProperty ClickCommandParameterProperty = BindableProperty.Create(
          propertyName: nameof(ClickCommandParameter),
          returnType: typeof(object),
          declaringType: typeof(StandardButton),
          propertyChanged: null, defaultBindingMode: BindingMode.TwoWay);

        public object ClickCommandParameter
        {
            get
            {
                return GetValue(ClickCommandParameterProperty);
            }
            set
            {
                if (Equals(ClickCommandParameter, value))
                {
                    return;
                }
                SetValue(ClickCommandParameterProperty, value);
                OnPropertyChanged(nameof(Command));
                OnPropertyChanged(nameof(ClickCommandParameter));
            }
        }

        public static readonly BindableProperty TextProperty = BindableProperty.Create(
           propertyName: nameof(Text),
           returnType: typeof(string),
           declaringType: typeof(StandardButton),
           propertyChanged: null, defaultBindingMode: BindingMode.TwoWay);

        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                // Ordinal comparison, so values that differ only in letter case count as a change
                // and are stored.
                if (string.Equals(Text, value, StringComparison.Ordinal))
                {
                    return;
                }
                SetValue(TextProperty, value);
                OnPropertyChanged(nameof(Text));
            }
        }

        /// <summary>
        /// Defaults to White, the same default as ButtonColor, so unless one of them is set, text
        /// and button background share a colour.
        /// </summary>
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
          propertyName: nameof(TextColor),
          returnType: typeof(Color),
          declaringType: typeof(StandardButton),
          defaultValue: Colors.White,
          propertyChanged: null, defaultBindingMode: BindingMode.TwoWay);

        public Color TextColor
        {
            get
            {
                return (Color)GetValue(TextColorProperty);
            }
            set
            {
                if (Equals(TextColor, value))
                {
                    return;
                }
                SetValue(TextColorProperty, value);
                OnPropertyChanged(nameof(TextColor));
            }
        }

        /// <summary>
        /// Restored onto buttonRoot on unfocus and on release, so the latest value is the one shown
        /// after the selected state ends.
        /// </summary>
        public static readonly BindableProperty ButtonColorProperty = BindableProperty.Create(
          propertyName: nameof(ButtonColor),
          returnType: typeof(Color),
          declaringType: typeof(StandardButton),
          defaultValue: Colors.White,
          propertyChanged: null,
          defaultBindingMode: BindingMode.TwoWay);

        public Color ButtonColor
        {
            get
            {
                return (Color)GetValue(ButtonColorProperty);
            }
            set
            {
                if (Equals(ButtonColor, value))
                {
                    return;
                }
                SetValue(ButtonColorProperty, value);
                OnPropertyChanged(nameof(ButtonColor));
            }
        }

        public static readonly BindableProperty StrokeColorProperty = BindableProperty.Create(
         propertyName: nameof(StrokeColor),
         returnType: typeof(Color),
         declaringType: typeof(StandardButton),
         defaultValue: Colors.Transparent,
         propertyChanged: null, defaultBindingMode: BindingMode.TwoWay);

        public Color StrokeColor
        {
            get
            {
                return (Color)GetValue(StrokeColorProperty);
            }
            set
            {
                if (Equals(StrokeColor, value))
                {
                    return;
                }
                SetValue(StrokeColorProperty, value);
                OnPropertyChanged(nameof(StrokeColor));
            }
        }

        /// <summary>
        /// Typed as object, so any value can be bound and no conversion is applied in this class.
        /// </summary>
        public static readonly BindableProperty IconProperty = BindableProperty.Create(
          propertyName: nameof(Icon),
          returnType: typeof(object),
          declaringType: typeof(StandardButton),
          propertyChanged: null, defaultBindingMode: BindingMode.TwoWay);

        public object Icon
        {
            get
            {
                return GetValue(IconProperty);
            }
            set
            {
                if (Equals(Icon, value))
                {
                    return;
                }
                SetValue(IconProperty, value);
                OnPropertyChanged(nameof(Icon));
            }
        }

        public static readonly BindableProperty HelpTextProperty = BindableProperty.Create(
         propertyName: nameof(HelpText),
         returnType: typeof(string),
         declaringType: typeof(StandardButton),
         propertyChanged: null, defaultBindingMode: BindingMode.TwoWay);

        public string HelpText
        {
            get
            {
                return (string)GetValue(HelpTextProperty);
            }
            set
            {
                if (string.Equals(HelpText, value, StringComparison.Ordinal))
                {
                    return;
                }
                SetValue(HelpTextProperty, value);
                OnPropertyChanged(nameof(HelpText));
            }
        }

        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(
        propertyName: nameof(FontFamily),
        returnType: typeof(string),
        declaringType: typeof(StandardButton),
        defaultValue: "SKSansRegular",
        propertyChanged: null, defaultBindingMode: BindingMode.TwoWay);

        public string FontFamily
        {
            get
            {
                return (string)GetValue(FontFamilyProperty);
            }
            set
            {
                if (string.Equals(FontFamily, value, StringComparison.Ordinal))
                {
                    return;
                }
                SetValue(FontFamilyProperty, value);
                OnPropertyChanged(nameof(FontFamily));
            }
        }

        public static readonly BindableProperty IconFamilyProperty = BindableProperty.Create(
        propertyName: nameof(IconFamily),
        returnType: typeof(string),
        declaringType: typeof(StandardButton),
        propertyChanged: null, defaultBindingMode: BindingMode.TwoWay);

        public string IconFamily
        {
            get
            {
                return (string)GetValue(IconFamilyProperty);
            }
            set
            {
                if (string.Equals(IconFamily, value, StringComparison.Ordinal))
                {
                    return;
                }
                SetValue(IconFamilyProperty, value);
                OnPropertyChanged(nameof(IconFamily));
            }
        }

        /// <summary>
        /// Applied to buttonRoot while focused or pressed; with the Transparent default, the
        /// selected state shows whatever is behind buttonRoot.
        /// </summary>
        public static readonly BindableProperty ButtonSelectedBackgroundColorProperty = BindableProperty.Create(
        propertyName: nameof(ButtonSelectedBackgroundColor),
        returnType: typeof(Color),
        declaringType: typeof(StandardButton),
        defaultValue: Colors.Transparent,
        propertyChanged: null, defaultBindingMode: BindingMode.TwoWay);

        public Color ButtonSelectedBackgroundColor
        {
            get
            {
                return (Color)GetValue(ButtonSelectedBackgroundColorProperty);
            }
            set
            {
                if (Equals(ButtonSelectedBackgroundColor, value))
                {
                    return;
                }
                SetValue(ButtonSelectedBackgroundColorProperty, value);
                OnPropertyChanged(nameof(ButtonSelectedBackgroundColor));
            }
        }

        /// <summary>
        /// Not a bindable property, so it cannot be the target of a binding or a style setter, but
        /// it raises change notification so it can still serve as a binding source.
        /// </summary>
        private bool hasFocus;
        public bool HasFocus
        {
            get { return hasFocus; }
            set
            {
                if (hasFocus == value)
                {
                    return;
                }
                hasFocus = value;
                OnPropertyChanged(nameof(HasFocus));
            }
        }

        /// <summary>
        /// Focus and press share the selected look. The handlers do not track each other, so a
        /// release while the button still has focus sets HasFocus to false and restores
        /// ButtonColor.
        /// </summary>
        private void Button_Focused(object sender, FocusEventArgs e)
        {
            HasFocus = true;
            // Reads the property at event time, so a new ButtonSelectedBackgroundColor shows on
            // the next focus or press, not immediately.
            buttonRoot.BackgroundColor = ButtonSelectedBackgroundColor;
        }

        private void Button_Unfocused(object sender, FocusEventArgs e)
        {
            HasFocus = false;
            buttonRoot.BackgroundColor = ButtonColor;
        }

        private void Button_Pressed(object sender, EventArgs e)
        {
            HasFocus = true;
            buttonRoot.BackgroundColor = ButtonSelectedBackgroundColor;
        }

        private void Button_Released(object sender, EventArgs e)
        {
            HasFocus = false;
            buttonRoot.BackgroundColor = ButtonColor;
        }

        public event EventHandler Clicked;
        /// <summary>
        /// Runs after ClickCommand inside Command's action; virtual, so a subclass can add click
        /// handling and call the base method to keep raising the event.
        /// </summary>
        protected virtual void OnClicked()
        {
            // The null-conditional call means a click with no subscribers does nothing instead of
            // throwing.
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
