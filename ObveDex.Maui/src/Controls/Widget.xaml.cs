/*
 * A content view whose display and behaviour come from bindable properties: text, value and unit
 * strings, visibility flags, icon, logo and colours. Click and drag gestures go through five
 * cached wrapper commands. When run, each wrapper forwards to whichever command and parameter are
 * currently stored in the matching bindable properties. Every CLR setter returns early on an equal
 * value, writes the bindable property and raises change notifications, including one for the
 * wrapper that reads it where there is one. The click wrapper also recolours the background for
 * one second as feedback.
 */
using ObveDex.Maui;
using System.Diagnostics;
using System.Windows.Input;
using Application = Microsoft.Maui.Controls.Application;
using BindableObject = Microsoft.Maui.Controls.BindableObject;
using Button = Microsoft.Maui.Controls.Button;
using CheckBox = Microsoft.Maui.Controls.CheckBox;
using Color = Microsoft.Maui.Graphics.Color;
using ContentView = Microsoft.Maui.Controls.ContentView;
using Label = Microsoft.Maui.Controls.Label;
using StackLayout = Microsoft.Maui.Controls.StackLayout;

namespace ObveDex.Maui.Controls
{
    public partial class Widget : ContentView
    {
        /// <summary>
        /// Backing fields for the wrapper commands; each is created on the first read of its
        /// property and then reused, so every binding sees the same instance.
        /// </summary>
        private ICommand? command;
        private ICommand? dragCommand;
        private ICommand? droppedCommand;
        private ICommand? dragLeftCommand;
        private ICommand? draggedOverCommand;

        /// <summary>
        /// Each command/parameter pair is read by a wrapper only when that wrapper runs, so binding
        /// a new command or parameter takes effect without replacing the wrapper.
        /// </summary>
        public static readonly BindableProperty DragStartingCommandProperty = BindableProperty.Create(nameof(DragStartingCommand), typeof(ICommand), typeof(Widget));
        public static readonly BindableProperty DragStartingCommandParameterProperty = BindableProperty.Create(nameof(DragStartingCommandParameter), typeof(object), typeof(Widget));
        public static readonly BindableProperty DragOverCommandProperty = BindableProperty.Create(nameof(DragOverCommand), typeof(ICommand), typeof(Widget));
        public static readonly BindableProperty DragOverCommandParameterProperty = BindableProperty.Create(nameof(DragOverCommandParameter), typeof(object), typeof(Widget));
        public static readonly BindableProperty DragLeaveCommandProperty = BindableProperty.Create(nameof(DragLeaveCommand), typeof(ICommand), typeof(Widget));
        public static readonly BindableProperty DragLeaveCommandParameterProperty = BindableProperty.Create(nameof(DragLeaveCommandParameter), typeof(object), typeof(Widget));
        public static readonly BindableProperty DropCommandProperty = BindableProperty.Create(nameof(DropCommand), typeof(ICommand), typeof(Widget));
        public static readonly BindableProperty DropCommandParameterProperty = BindableProperty.Create(nameof(DropCommandParameter), typeof(object), typeof(Widget));
        public static readonly BindableProperty ClickCommandProperty = BindableProperty.Create(nameof(ClickCommand), typeof(ICommand), typeof(Widget));
        public static readonly BindableProperty ClickCommandParameterProperty = BindableProperty.Create(nameof(ClickCommandParameter), typeof(object), typeof(Widget));
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Widget));
        /// <summary>
        /// Visibility flags: ShowValue and ShowLogo default to true, ShowChargingStatus to false.
        /// </summary>
        public static readonly BindableProperty ShowValueProperty = BindableProperty.Create(nameof(ShowValue), typeof(bool), typeof(Widget), true);
        public static readonly BindableProperty ShowChargingStatusProperty = BindableProperty.Create(nameof(ShowChargingStatus), typeof(bool), typeof(Widget), false);
        public static readonly BindableProperty ChargingStatusValueProperty = BindableProperty.Create(nameof(ChargingStatusValue), typeof(string), typeof(Widget));
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(string), typeof(Widget));
        public static readonly BindableProperty UnitProperty = BindableProperty.Create(nameof(Unit), typeof(string), typeof(Widget));
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(object), typeof(Widget));
        public static readonly BindableProperty LogoProperty = BindableProperty.Create(nameof(Logo), typeof(object), typeof(Widget));
        public static readonly BindableProperty ShowLogoProperty = BindableProperty.Create(nameof(ShowLogo), typeof(bool), typeof(Widget), true);
        /// <summary>
        /// These colour defaults are computed once, when the Widget type is first initialised, from
        /// Application.Current, which must already exist by then. Later changes to the
        /// application's colours leave them as they were. The colour properties are typed object,
        /// so a value of any type is accepted.
        /// </summary>
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(object), typeof(Widget), Application.Current!.PrimaryColor());
        public static readonly BindableProperty ChargingBoxTextColorProperty = BindableProperty.Create(nameof(ChargingBoxTextColor), typeof(object), typeof(Widget), Application.Current!.TextColor());
        /// <summary>
        /// Registered under the name BackgroundColor but declared on Widget with an object type and
        /// a PlainWhite default, this is a separate property from the one VisualElement defines;
        /// writing it leaves the inherited background property untouched.
        /// </summary>
        public static readonly BindableProperty BackgroudColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(object), typeof(Widget), Application.Current!.PlainWhite());
        /// <summary>
        /// Hides the inherited BackgroundColorProperty field with the same instance as
        /// BackgroudColorProperty, so Widget.BackgroundColorProperty names the Widget's own
        /// property.
        /// </summary>
        public static new readonly BindableProperty BackgroundColorProperty = BackgroudColorProperty;
        public static readonly BindableProperty LabelTextColorProperty = BindableProperty.Create(nameof(LabelTextColor), typeof(object), typeof(Widget), Application.Current!.TextColor());

        public Widget()
        {
            InitializeComponent();
            // Loaded can fire again when the view is re-attached to a visual tree; the handler
            // just sets the same alignment again.
            Loaded += Widget_Loaded;
        }

        private void Widget_Loaded(object? sender, EventArgs e)
        {
            TextLabel.HorizontalTextAlignment = Microsoft.Maui.TextAlignment.Center;
        }

        /* Button Functions */
        public ICommand Command => command ??= new Command(async () =>
        {
            // Sets the Widget's own BackgroundColor, runs the bound click command, then after one
            // second sets PlainWhite whatever the colour was before. Execute is called without
            // checking CanExecute, and a null ClickCommand is skipped. A second click within that
            // second recolours again, and the first click's delay still resets to PlainWhite on
            // its own schedule.
            BackgroundColor = Application.Current!.LightPurple();
            ClickCommand?.Execute(ClickCommandParameter);
            await Task.Delay(1000);
            BackgroundColor = Application.Current!.PlainWhite();
        });

        /* Draggable Functions */
        public ICommand DragCommand => dragCommand ??= new Command(() =>
        {
            // The wrapper has no CanExecute of its own, so it is always enabled; a null
            // DragStartingCommand makes it do nothing.
            DragStartingCommand?.Execute(DragStartingCommandParameter);
        });

        public ICommand DroppedCommand => droppedCommand ??= new Command(() =>
        {
            // Same forwarding as DragCommand, reading DropCommand and its parameter at execution
            // time.
            DropCommand?.Execute(DropCommandParameter);
        });

        public ICommand DragLeftCommand => dragLeftCommand ??= new Command(() =>
        {
            DragLeaveCommand?.Execute(DragLeaveCommandParameter);
        });

        public ICommand DraggedOverCommand => draggedOverCommand ??= new Command(() =>
        {
            DragOverCommand?.Execute(DragOverCommandParameter);
        });

        /// <summary>
        /// Setter pattern used by every property below: equal values return early; otherwise the
        /// bindable property is written and a change is announced. Bindings and styles write
        /// through SetValue directly, so the extra notifications here happen only when code assigns
        /// the CLR property.
        /// </summary>
        public ICommand? DragStartingCommand
        {
            get => (ICommand?)GetValue(DragStartingCommandProperty);
            set
            {
                if (Equals(DragStartingCommand, value))
                    return;

                SetValue(DragStartingCommandProperty, value);
                // Announcing DragCommand makes bindings re-read the wrapper; the getter returns
                // the same cached instance, which already forwards to the new value.
                OnPropertyChanged(nameof(DragCommand));
                OnPropertyChanged(nameof(DragStartingCommand));
            }
        }

        /// <summary>
        /// Passed unchanged to DragStartingCommand.Execute; null is passed through as well.
        /// </summary>
        public object? DragStartingCommandParameter
        {
            get => GetValue(DragStartingCommandParameterProperty);
            set
            {
                if (Equals(DragStartingCommandParameter, value))
                    return;

                SetValue(DragStartingCommandParameterProperty, value);
                OnPropertyChanged(nameof(DragCommand));
                OnPropertyChanged(nameof(DragStartingCommandParameter));
            }
        }

        /// <summary>
        /// Read by the DraggedOverCommand wrapper, which is why that name is announced alongside
        /// this one.
        /// </summary>
        public ICommand? DragOverCommand
        {
            get => (ICommand?)GetValue(DragOverCommandProperty);
            set
            {
                if (Equals(DragOverCommand, value))
                    return;

                SetValue(DragOverCommandProperty, value);
                OnPropertyChanged(nameof(DraggedOverCommand));
                OnPropertyChanged(nameof(DragOverCommand));
            }
        }

        public object? DragOverCommandParameter
        {
            get => GetValue(DragOverCommandParameterProperty);
            set
            {
                if (Equals(DragOverCommandParameter, value))
                    return;

                SetValue(DragOverCommandParameterProperty, value);
                OnPropertyChanged(nameof(DraggedOverCommand));
                OnPropertyChanged(nameof(DragOverCommandParameter));
            }
        }

        /// <summary>
        /// Read by the DragLeftCommand wrapper, so both names are announced on change.
        /// </summary>
        public ICommand? DragLeaveCommand
        {
            get => (ICommand?)GetValue(DragLeaveCommandProperty);
            set
            {
                if (Equals(DragLeaveCommand, value))
                    return;

                SetValue(DragLeaveCommandProperty, value);
                OnPropertyChanged(nameof(DragLeftCommand));
                OnPropertyChanged(nameof(DragLeaveCommand));
            }
        }

        public object? DragLeaveCommandParameter
        {
            get => GetValue(DragLeaveCommandParameterProperty);
            set
            {
                if (Equals(DragLeaveCommandParameter, value))
                    return;

                SetValue(DragLeaveCommandParameterProperty, value);
                OnPropertyChanged(nameof(DragLeftCommand));
                OnPropertyChanged(nameof(DragLeaveCommandParameter));
            }
        }

        /// <summary>
        /// Read by the DroppedCommand wrapper, so both names are announced on change.
        /// </summary>
        public ICommand? DropCommand
        {
            get => (ICommand?)GetValue(DropCommandProperty);
            set
            {
                if (Equals(DropCommand, value))
                    return;

                SetValue(DropCommandProperty, value);
                OnPropertyChanged(nameof(DroppedCommand));
                OnPropertyChanged(nameof(DropCommand));
            }
        }

        public object? DropCommandParameter
        {
            get => GetValue(DropCommandParameterProperty);
            set
            {
                if (Equals(DropCommandParameter, value))
                    return;

                SetValue(DropCommandParameterProperty, value);
                OnPropertyChanged(nameof(DroppedCommand));
                OnPropertyChanged(nameof(DropCommandParameter));
            }
        }

        /// <summary>
        /// Unlike the drag commands, a change here announces only ClickCommand, though the Command
        /// wrapper reads it on each click.
        /// </summary>
        public ICommand? ClickCommand
        {
            get => (ICommand?)GetValue(ClickCommandProperty);
            set
            {
                if (Equals(ClickCommand, value))
                    return;

                SetValue(ClickCommandProperty, value);
                OnPropertyChanged(nameof(ClickCommand));
            }
        }

        public object? ClickCommandParameter
        {
            get => GetValue(ClickCommandParameterProperty);
            set
            {
                if (Equals(ClickCommandParameter, value))
                    return;

                SetValue(ClickCommandParameterProperty, value);
                OnPropertyChanged(nameof(ClickCommandParameter));
            }
        }

        public string? Text
        {
            get => (string?)GetValue(TextProperty);
            set
            {
                // Ordinal comparison: a change in letter case alone counts as a new value and is
                // written, while two nulls compare equal and return early.
                if (string.Equals(Text, value, StringComparison.Ordinal))
                    return;

                SetValue(TextProperty, value);
                OnPropertyChanged(nameof(Text));
            }
        }

        public bool ShowValue
        {
            get => (bool)GetValue(ShowValueProperty);
            set
            {
                if (ShowValue == value)
                    return;

                SetValue(ShowValueProperty, value);
                OnPropertyChanged(nameof(ShowValue));
            }
        }

        /// <summary>
        /// ChargingStatusValue supplies the text that goes with this flag; the two are set
        /// independently.
        /// </summary>
        public bool ShowChargingStatus
        {
            get => (bool)GetValue(ShowChargingStatusProperty);
            set
            {
                if (ShowChargingStatus == value)
                    return;

                SetValue(ShowChargingStatusProperty, value);
                OnPropertyChanged(nameof(ShowChargingStatus));
            }
        }

        public string? ChargingStatusValue
        {
            get => (string?)GetValue(ChargingStatusValueProperty);
            set
            {
                // The string properties are stored exactly as given; no formatting or parsing
                // happens here.
                if (string.Equals(ChargingStatusValue, value, StringComparison.Ordinal))
                    return;

                SetValue(ChargingStatusValueProperty, value);
                OnPropertyChanged(nameof(ChargingStatusValue));
            }
        }

        public string? Value
        {
            get => (string?)GetValue(ValueProperty);
            set
            {
                if (string.Equals(Value, value, StringComparison.Ordinal))
                    return;

                SetValue(ValueProperty, value);
                OnPropertyChanged(nameof(Value));
            }
        }

        public string? Unit
        {
            get => (string?)GetValue(UnitProperty);
            set
            {
                if (string.Equals(Unit, value, StringComparison.Ordinal))
                    return;

                SetValue(UnitProperty, value);
                OnPropertyChanged(nameof(Unit));
            }
        }

        /// <summary>
        /// Icon and Logo accept values of any type; object.Equals treats two nulls as equal and
        /// otherwise defers to the value's own Equals.
        /// </summary>
        public object? Icon
        {
            get => GetValue(IconProperty);
            set
            {
                if (Equals(Icon, value))
                    return;

                SetValue(IconProperty, value);
                OnPropertyChanged(nameof(Icon));
            }
        }

        public object? Logo
        {
            get => GetValue(LogoProperty);
            set
            {
                if (Equals(Logo, value))
                    return;

                SetValue(LogoProperty, value);
                OnPropertyChanged(nameof(Logo));
            }
        }

        public bool ShowLogo
        {
            get => (bool)GetValue(ShowLogoProperty);
            set
            {
                if (ShowLogo == value)
                    return;

                SetValue(ShowLogoProperty, value);
                OnPropertyChanged(nameof(ShowLogo));
            }
        }

        /// <summary>
        /// Compared with object.Equals, so assigning a different object that reports itself equal
        /// does not write or notify.
        /// </summary>
        public object? Color
        {
            get => GetValue(ColorProperty);
            set
            {
                if (Equals(Color, value))
                    return;

                SetValue(ColorProperty, value);
                OnPropertyChanged(nameof(Color));
            }
        }

        public object? ChargingBoxTextColor
        {
            get => GetValue(ChargingBoxTextColorProperty);
            set
            {
                if (Equals(ChargingBoxTextColor, value))
                    return;

                SetValue(ChargingBoxTextColorProperty, value);
                OnPropertyChanged(nameof(ChargingBoxTextColor));
            }
        }

        /// <summary>
        /// The click feedback in Command reads and writes this property, stored in
        /// BackgroudColorProperty, the same instance as BackgroundColorProperty.
        /// </summary>
        public object? BackgroundColor
        {
            get => GetValue(BackgroudColorProperty);
            set
            {
                if (Equals(BackgroundColor, value))
                    return;

                SetValue(BackgroudColorProperty, value);
                OnPropertyChanged(nameof(BackgroundColor));
            }
        }

        public object? LabelTextColor
        {
            get => GetValue(LabelTextColorProperty);
            set
            {
                if (Equals(LabelTextColor, value))
                    return;

                SetValue(LabelTextColorProperty, value);
                OnPropertyChanged(nameof(LabelTextColor));
            }
        }

        /// <summary>
        /// Hidden from debugger variable views; the IconFamily property shows the same value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string? _iconFamily;
        /// <summary>
        /// A plain CLR property, not a bindable one: it can act as a binding source through
        /// PropertyChanged, but a binding cannot target it.
        /// </summary>
        public string? IconFamily
        {
            get => _iconFamily;
            set
            {
                if (string.Equals(_iconFamily, value, StringComparison.Ordinal))
                    return;

                _iconFamily = value;
                OnPropertyChanged(nameof(IconFamily));
            }
        }

        /// <summary>
        /// Hidden from debugger variable views; HasFocus shows the same value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _hasFocus;
        /// <summary>
        /// Same plain-property pattern as IconFamily; it holds false until something assigns it.
        /// </summary>
        public bool HasFocus
        {
            get => _hasFocus;
            set
            {
                if (_hasFocus == value)
                    return;

                _hasFocus = value;
                OnPropertyChanged(nameof(HasFocus));
            }
        }
    }
}
