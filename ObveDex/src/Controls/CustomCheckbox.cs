/*
 * A grid-based checkbox keeps its checked state in a two-way bindable property and reports each
 * change by running a bound command with the new value. The lazily built CheckCommand flips that
 * state, so a tap bound to it goes through the IsChecked setter, then the property's change
 * callback, then CheckedChangedCommand. IsNotValid and Color are only stored and announced through
 * property-change notifications.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;
using ObveDex.Core;

namespace ObveDex.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomCheckbox : Grid
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CustomCheckbox), false,
                                    BindingMode.TwoWay, null, IsCheckedPropertyChanged);

       /// <summary>
       /// Runs on every real change of IsCheckedProperty, including values pushed by a binding that
       /// skip the CLR setter; the command receives the new bool, e.g. true after an unchecked box
       /// is tapped. Exceptions from the command are caught and handed to Print so they stay out of
       /// the property system.
       /// </summary>
       private static void IsCheckedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var cb = bindable as CustomCheckbox;
                if (cb == null)
                {
                    return;
                }
                if (!(newValue is bool)) { return; }
                var val = (bool)newValue;
                cb.CheckedChangedCommand?.Execute(val);
            }
            catch (Exception ex)
            {
                ex.Print();

            }
        }


        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set
            {
                // Returning early on an unchanged value avoids a redundant SetValue and duplicate
                // notifications.
                if (IsChecked == value)
                {
                    return;
                }
                SetValue(IsCheckedProperty, value);
                // Also announces CheckCommand so anything bound to it re-reads the command.
                OnPropertyChanged(nameof(CheckCommand));
                OnPropertyChanged(nameof(IsChecked));
            }
        }
        public static readonly BindableProperty IsNotValidProperty = BindableProperty.Create(nameof(IsNotValid), typeof(bool), typeof(CustomCheckbox), false,
                                    BindingMode.TwoWay);

        public bool IsNotValid
        {
            get { return (bool)GetValue(IsNotValidProperty); }
            set
            {
                if (IsNotValid == value)
                {
                    return;
                }
                SetValue(IsNotValidProperty, value);
                OnPropertyChanged(nameof(IsNotValid));
            }
        }
        ICommand checkCommand;

        public static readonly BindableProperty CheckedChangedCommandProperty = BindableProperty.Create(nameof(CheckedChangedCommand), typeof(ICommand), typeof(CustomCheckbox), null,
                                    BindingMode.TwoWay);

        /// <summary>
        /// Built on first read and reused afterwards; each run negates IsChecked, so false becomes
        /// true and the change callback fires.
        /// </summary>
        public ICommand CheckCommand => checkCommand ?? (checkCommand = new Command(() =>
        {
            IsChecked = !IsChecked;
        }));

        public ICommand CheckedChangedCommand
        {
            get { return (ICommand)GetValue(CheckedChangedCommandProperty); }
            set
            {
                if (object.Equals(CheckedChangedCommand, value))
                {
                    return;
                }
                SetValue(CheckedChangedCommandProperty, value);
                OnPropertyChanged(nameof(CheckedChangedCommand));
            }
        }
        /// <summary>
        /// A plain field, not a bindable property, so Color can be set but cannot be the target of
        /// a binding.
        /// </summary>
        Color ccw;
        public Color Color
        {
            get => ccw; set
            {
                if (ccw == value)
                {
                    return;
                }
                ccw = value;
                OnPropertyChanged(nameof(Color));
            }
        }

        public CustomCheckbox()
        {
            // Set before InitializeComponent so the default colour is already in place while the
            // XAML loads.
            ccw = Color.FromHex("#702082");
            InitializeComponent();
        }
    }
}
