/*
 * Keeps the button's caption, icon, command and colour settings, and swaps the rounded frame's
 * background while the overlaid transparent Button is pressed or focused. A tap on either the
 * frame or that Button runs Command, which passes ClickCommand the current ClickCommandParameter.
 * Pressed and Focused set HasFocus and the selected colour, while Released and Unfocused clear
 * HasFocus and restore the normal colour. The frame starts with the White given in markup, so both
 * colour properties take effect only at the next press or focus event.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoundedImageTextButton : ContentView
    {
        private ICommand command;
        private string iconFamily;
        private Color buttonBackgroundColor;
        private Color buttonSelectedBackgroundColor;
        private bool hasFocus;

        public RoundedImageTextButton()
        {
            // These defaults are assigned before InitializeComponent, so they exist before the
            // markup is loaded, but the frame's first colour still comes from the markup.
            ButtonBackgroundColor = Color.White;
            ButtonSelectedBackgroundColor = Color.LightGray;
            InitializeComponent();
        }

        /// <summary>
        /// Created once and cached, so bindings always see the same instance. It reads ClickCommand
        /// and ClickCommandParameter only when it executes, so later changes apply without
        /// rebuilding it. A null ClickCommand makes a tap do nothing.
        /// </summary>
        public ICommand Command => command ?? (command = new Command(() => { ClickCommand?.Execute(ClickCommandParameter); }));

        public ICommand ClickCommand
        {
            get => (ICommand)GetValue(ClickCommandProperty);
            set
            {
                // Bindings write through SetValue directly, so this check and the Command
                // notification below run only when the property is assigned in code.
                if (Equals(ClickCommand, value))
                    return;
                SetValue(ClickCommandProperty, value);
                OnPropertyChanged(nameof(Command));
                OnPropertyChanged();
            }
        }

        public object ClickCommandParameter
        {
            get => GetValue(ClickCommandParameterProperty);
            set
            {
                if (Equals(ClickCommandParameter, value))
                    return;
                SetValue(ClickCommandParameterProperty, value);
                OnPropertyChanged(nameof(Command));
                OnPropertyChanged();
            }
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set
            {
                // An ordinal comparison, so two nulls count as equal and only a real text change
                // raises a notification.
                if (String.Equals(Text, value, StringComparison.Ordinal))
                    return;
                SetValue(TextProperty, value);
                OnPropertyChanged();
            }
        }

        public object Icon
        {
            get => GetValue(IconProperty);
            set
            {
                if (Equals(Icon, value))
                    return;
                SetValue(IconProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A plain field rather than a BindableProperty, so it accepts a literal from markup but
        /// cannot be the target of a binding.
        /// </summary>
        public string IconFamily
        {
            get => iconFamily;
            set
            {
                if (String.Equals(iconFamily, value, StringComparison.Ordinal))
                    return;
                iconFamily = value;
                OnPropertyChanged();
            }
        }

        public Color ButtonBackgroundColor
        {
            get => buttonBackgroundColor;
            set
            {
                if (buttonBackgroundColor == value)
                    return;
                buttonBackgroundColor = value;
                OnPropertyChanged();
            }
        }

        public Color ButtonSelectedBackgroundColor
        {
            get => buttonSelectedBackgroundColor;
            set
            {
                if (buttonSelectedBackgroundColor == value)
                    return;
                buttonSelectedBackgroundColor = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A notification is raised only on a real transition, such as false to true on the first
        /// press.
        /// </summary>
        public bool HasFocus
        {
            get => hasFocus;
            set
            {
                if (hasFocus == value)
                    return;
                hasFocus = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// No default value is given, so it starts as null. This leaves Command inert until a
        /// command is supplied.
        /// </summary>
        public static readonly BindableProperty ClickCommandProperty = BindableProperty.Create(nameof(ClickCommand), typeof(ICommand), typeof(RoundedImageTextButton));

        public static readonly BindableProperty ClickCommandParameterProperty = BindableProperty.Create(nameof(ClickCommandParameter), typeof(object), typeof(RoundedImageTextButton));

        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(RoundedImageTextButton));

        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(object), typeof(RoundedImageTextButton));

        /// <summary>
        /// Focus and press share the same colours. So Focused, then Pressed, then Released leaves
        /// the normal colour and HasFocus false while the Button may still hold focus.
        /// </summary>
        private void Button_Focused(object sender, FocusEventArgs e)
        {
            HasFocus = true;
            frameRoot.BackgroundColor = ButtonSelectedBackgroundColor;
        }

        private void Button_Unfocused(object sender, FocusEventArgs e)
        {
            HasFocus = false;
            frameRoot.BackgroundColor = ButtonBackgroundColor;
        }

        private void Button_Pressed(object sender, EventArgs e)
        {
            HasFocus = true;
            frameRoot.BackgroundColor = ButtonSelectedBackgroundColor;
        }

        private void Button_Released(object sender, EventArgs e)
        {
            HasFocus = false;
            frameRoot.BackgroundColor = ButtonBackgroundColor;
        }
    }
}
