/*
 * Wraps a platform-specific date picker in a grid and exposes bindable properties for the title,
 * for which of day, month and year are shown, for the earliest and latest dates, for the selected
 * date and for a command to run on change. Values set through bindings reach the static
 * property-changed callbacks. These find the control, pass limits and the date to the Android
 * child, and raise UpdateSelectableValuesEvent. The platform child is created lazily by Init,
 * which only the selected-date callback calls, and is later found again by type through the two
 * lookup properties.
 */
using System;
using System.Linq;
using System.Windows.Input;

namespace ObveDex.Maui.Controls
{
    public class ExtendedDatePicker : Grid
    {
        #region Properties

        /// <summary>
        /// Title has no change callback, so it only stores the value for whoever reads it.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(ExtendedDatePicker), null, BindingMode.TwoWay);

        /// <summary>
        /// HasDay, HasMonth and HasYear share SelectableValuesChanged, so toggling any one of them
        /// raises UpdateSelectableValuesEvent once.
        /// </summary>
        public static readonly BindableProperty HasDayProperty = BindableProperty.Create(nameof(HasDay), typeof(bool), typeof(ExtendedDatePicker), true, BindingMode.TwoWay,
            propertyChanged: SelectableValuesChanged);

        public static readonly BindableProperty HasMonthProperty = BindableProperty.Create(nameof(HasMonth), typeof(bool), typeof(ExtendedDatePicker), true, BindingMode.TwoWay,
            propertyChanged: SelectableValuesChanged);

        public static readonly BindableProperty HasYearProperty = BindableProperty.Create(nameof(HasYear), typeof(bool), typeof(ExtendedDatePicker), true, BindingMode.TwoWay,
            propertyChanged: SelectableValuesChanged);

        /// <summary>
        /// A null limit is never pushed to a child, because the callback returns when parsing the
        /// new value fails.
        /// </summary>
        public static readonly BindableProperty MaxDateProperty = BindableProperty.Create(nameof(MaxDate), typeof(DateTime?), typeof(ExtendedDatePicker), null, BindingMode.TwoWay,
            propertyChanged: MaxDateChanged);

        public static readonly BindableProperty MinDateProperty = BindableProperty.Create(nameof(MinDate), typeof(DateTime?), typeof(ExtendedDatePicker), null, BindingMode.TwoWay,
            propertyChanged: MinDateChanged);

        /// <summary>
        /// The default DateTime.Now is evaluated once, when the static field is created, so every
        /// instance starts with that same moment; the callback runs only when a different value is
        /// set.
        /// </summary>
        public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(nameof(SelectedDate), typeof(DateTime), typeof(ExtendedDatePicker), DateTime.Now, BindingMode.TwoWay,
            propertyChanged: DatePropertyChanged);

        public static readonly BindableProperty SelectedDateChangedCommandProperty = BindableProperty.Create(nameof(SelectedDateChangedCommand), typeof(ICommand), typeof(ExtendedDatePicker), null, BindingMode.TwoWay);

        #endregion

        /// <summary>
        /// Returns when any child exists, so repeated calls add at most one picker; on a platform
        /// other than iOS or Android nothing is added and both lookup properties return null.
        /// </summary>
        private void Init()
        {
            if (Children.Any())
                return;

            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                Children.Add(new CustomDatePicker_iOS(this));
                return;
            }

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                Children.Add(new CustomDatePicker_Droid(this));
                return;
            }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set
            {
                // An equal value returns before SetValue, so no change notification is raised;
                // bindings write through SetValue directly, skip this setter and reach only the
                // registered callback.
                if (string.Equals(Title, value, StringComparison.Ordinal))
                    return;

                SetValue(TitleProperty, value);
                OnPropertyChanged(nameof(Title));
            }
        }


        public bool HasDay
        {
            get { return (bool)GetValue(HasDayProperty); }
            set
            {
                if (HasDay == value)
                    return;

                SetValue(HasDayProperty, value);
                OnPropertyChanged(nameof(HasDay));
            }
        }

        public bool HasMonth
        {
            get { return (bool)GetValue(HasMonthProperty); }
            set
            {
                if (HasMonth == value)
                    return;

                SetValue(HasMonthProperty, value);
                OnPropertyChanged(nameof(HasMonth));
            }
        }

        private static void SelectableValuesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Ignores callbacks whose target is not this control type.
            if (!(bindable is ExtendedDatePicker newDatePicker))
                return;

            newDatePicker.UpdateSelectableValuesEvent?.Invoke(newDatePicker, null);

        }

        /// <summary>
        /// Raised with null EventArgs, both when a Has flag changes and after each change of the
        /// selected date.
        /// </summary>
        public event EventHandler UpdateSelectableValuesEvent;

        public bool HasYear
        {
            get { return (bool)GetValue(HasYearProperty); }
            set
            {
                if (HasYear == value)
                    return;

                SetValue(HasYearProperty, value);
                OnPropertyChanged(nameof(HasYear));
            }
        }

        private static void MaxDateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is ExtendedDatePicker newDatePicker))
                return;

            // A null value becomes a null string that TryParse rejects, so clearing MaxDate leaves
            // the Android child's maximum as it was; only the Android child receives the limit
            // here.
            if (!DateTime.TryParse(newValue?.ToString(), out var max))
                return;

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                newDatePicker.CustomDatePickerDroid?.MaximumDate = max;
            }
        }

        public DateTime? MaxDate
        {
            get
            {
                return (DateTime?)GetValue(MaxDateProperty);
            }
            set
            {
                if (Nullable.Equals(MaxDate, value))
                    return;

                SetValue(MaxDateProperty, value);
                OnPropertyChanged(nameof(MaxDate));
            }
        }

        private static void MinDateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is ExtendedDatePicker newDatePicker))
                return;

            // Same path as MaxDateChanged: an unparsable or null value returns early, and only
            // Android gets the new minimum.
            if (!DateTime.TryParse(newValue?.ToString(), out var min))
                return;

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                newDatePicker.CustomDatePickerDroid?.MinimumDate = min;
            }
        }


        public DateTime? MinDate
        {
            get
            {
                return (DateTime?)GetValue(MinDateProperty);
            }
            set
            {
                if (Nullable.Equals(MinDate, value))
                    return;

                SetValue(MinDateProperty, value);
                OnPropertyChanged(nameof(MinDate));
            }
        }

        private static void DatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is ExtendedDatePicker newDatePicker))
                return;

            if (!DateTime.TryParse(newValue?.ToString(), out var selectedDate))
                return;

            // Init must run before CustomDatePickerDroid is read below; otherwise the lookup would
            // find no child the first time a date arrives.
            newDatePicker.Init();
            // SelectedDate already holds this value, so inside DateChanged the setter returns
            // early and only the command executes with the date.
            newDatePicker.DateChanged(selectedDate);

            newDatePicker.UpdateSelectableValuesEvent?.Invoke(newDatePicker, null);

            if(DeviceInfo.Platform == DevicePlatform.Android)
            {
                newDatePicker.CustomDatePickerDroid.Date = selectedDate;
            }
        }

        public DateTime SelectedDate
        {
            get
            {
                return (DateTime)GetValue(SelectedDateProperty);
            }
            set
            {
                if (DateTime.Equals(SelectedDate, value))
                    return;

                SetValue(SelectedDateProperty, value);
                OnPropertyChanged(nameof(SelectedDate));
            }
        }

        public ICommand SelectedDateChangedCommand
        {
            get
            {
                return (ICommand)GetValue(SelectedDateChangedCommandProperty);
            }
            set
            {
                if (Equals(SelectedDateChangedCommand, value))
                    return;

                SetValue(SelectedDateChangedCommandProperty, value);
                OnPropertyChanged(nameof(SelectedDateChangedCommand));
            }
        }

        /// <summary>
        /// The date is stored before the command runs, so any change callback has already updated
        /// the child and listeners when the command sees the date.
        /// </summary>
        public void DateChanged(DateTime? date)
        {
            SelectedDate = date.Value;
            SelectedDateChangedCommand?.Execute(date);
        }


        #region Controls

        /// <summary>
        /// Returns the first child of that type, or null when Init has not added one yet or the app
        /// runs on another platform.
        /// </summary>
        public CustomDatePicker_Droid CustomDatePickerDroid => Children?.FirstOrDefault(x => x is CustomDatePicker_Droid) as CustomDatePicker_Droid;

        public CustomDatePicker_iOS CustomDatePickeriOS => Children?.FirstOrDefault(x => x is CustomDatePicker_iOS) as CustomDatePicker_iOS;

        #endregion
    }
}
