/*
 * Holds a device's charging settings for binding: a charge-by time, a skip of price-based charging
 * stored as an end time, a chosen minimum charge from a fixed list, and odometer and range. The
 * charge-by time is kept both as a TimeSpan and as separate hour and minute numbers. Setting
 * ChargeUntil pushes its hours and minutes into ChargeUntilHour and ChargeUntilMinute, but setting
 * those two never changes ChargeUntil. SkipSpoToday is derived from SkipSpoUntil and the current
 * local time, and setting it rewrites SkipSpoUntil.
 */
using System;
using System.Collections.Generic;

namespace ObveDex.Maui.ViewModels
{
    public class SettingsItemViewModel : BaseViewModel
    {
        private int? chargeUntilHour;
        private int? chargeUntilMinute;
        private TimeSpan? _chargeUntil;
        private DateTime? skipSpoUntil;
        private ChargeItemViewModel minimumCharge;
        private int? odometer;
        private int? range;

        public int? ChargeUntilHour { get => chargeUntilHour; set { if (Equals(chargeUntilHour, value)) return; chargeUntilHour = value; OnPropertyChanged(nameof(ChargeUntilHour)); } }
        public int? ChargeUntilMinute { get => chargeUntilMinute; set { if (Equals(chargeUntilMinute, value)) return; chargeUntilMinute = value; OnPropertyChanged(nameof(ChargeUntilMinute)); } }
        public TimeSpan? ChargeUntil
        {
            get => _chargeUntil;
            set
            {
                if (Equals(_chargeUntil, value)) return;
                _chargeUntil = value;
                OnPropertyChanged(nameof(ChargeUntilAsString));
                OnPropertyChanged(nameof(ChargeUntil));
                UpdateChargeUntilHourMinute(value);
            }
        }
        /// <summary>
        /// The hh format shows only the hours part, so 1 day 7 h 30 min reads "07:30". A null
        /// ChargeUntil gives a null string.
        /// </summary>
        public string ChargeUntilAsString => ChargeUntil?.ToString(@"hh\:mm");
        public bool SkipSpoToday
        {
            get
            {
                // if SkipSpoUntil set in future
                if (SkipSpoUntil != null && SkipSpoUntil.Value.CompareTo(DateTime.Now) > 0)
                {
                    // Compares with the local clock, so this turns false once the end time passes,
                    // but no notification is raised at that moment.
                    return true;
                }
                return false;
            }
            set
            {
                // Because of this early return, enabling a skip that is already active does not
                // move its end time further out.
                if (SkipSpoToday == value) return;
                if (value) // if enabling skip spo, set skipSpoUntil next day same time.
                {
                    var now = DateTime.Now;
                    // Example: enabling at Monday 18:05 gives an end of Tuesday 18:05, so the skip
                    // lasts a full 24 hours and stays on past midnight.
                    var tomorrow = now.AddDays(1);
                    SkipSpoUntil = tomorrow;
                }
                else // if disabling spo, set skipSpoUntil to null...
                {
                    SkipSpoUntil = null;
                }

                // The SkipSpoUntil setter has already raised this name, so listeners get it twice
                // on a real change.
                OnPropertyChanged(nameof(SkipSpoToday));
            }
        }
        /// <summary>
        /// Also raises SkipSpoToday, since that value is computed from this field.
        /// </summary>
        public DateTime? SkipSpoUntil { get => skipSpoUntil; set { if (Equals(skipSpoUntil, value)) return; skipSpoUntil = value; OnPropertyChanged(nameof(SkipSpoToday)); OnPropertyChanged(nameof(SkipSpoUntil)); } }

        public string MinimumChargeToString { get; }
        /// <summary>
        /// Equals compares references here because the shown ChargeItemViewModel does not override
        /// it. A different item with the same Value therefore still counts as a change.
        /// </summary>
        public ChargeItemViewModel MinimumCharge { get => minimumCharge; set { if (Equals(minimumCharge, value)) return; minimumCharge = value; OnPropertyChanged(nameof(MinimumCharge)); } }
        public int? Odometer { get => odometer; set { if (Equals(odometer, value)) return; odometer = value; OnPropertyChanged(nameof(Odometer)); } }
        public int? Range { get => range; set { if (Equals(range, value)) return; range = value; OnPropertyChanged(nameof(Range)); } }
        /// <summary>
        /// Also compares references, so assigning a new list with equal items still notifies.
        /// </summary>
        public List<ChargeItemViewModel> ChargeTimes { get => chargeTimes; set { if (Equals(chargeTimes, value)) return; chargeTimes = value; OnPropertyChanged(nameof(ChargeTimes)); } }

        /// <summary>
        /// Example: 7 h 30 min gives hour 7 and minute 30, while null clears both. Each assignment
        /// goes through its own setter and notifies only if the number differs.
        /// </summary>
        private void UpdateChargeUntilHourMinute(TimeSpan? chargeUntil)
        {
            if (chargeUntil != null)
            {
                ChargeUntilHour = chargeUntil.Value.Hours;
                ChargeUntilMinute = chargeUntil.Value.Minutes;
            }
            else
            {
                ChargeUntilHour = null;
                ChargeUntilMinute = null;
            }
        }

        /// <summary>
        /// Starts with five options, from 10 to 50, where Name is the label shown and Value is the
        /// same percentage as a number.
        /// </summary>
        List<ChargeItemViewModel> chargeTimes = new List<ChargeItemViewModel>
        {
            new ChargeItemViewModel {Name = "10%", Value = 10},
            new ChargeItemViewModel {Name = "20%", Value = 20},
            new ChargeItemViewModel {Name = "30%", Value = 30},
            new ChargeItemViewModel {Name = "40%", Value = 40},
            new ChargeItemViewModel {Name = "50%", Value = 50}
        };
    }

    public class ChargeItemViewModel : BaseViewModel
    {
        private string name;
        private int? value;

        /// <summary>
        /// Uses an ordinal comparison, so names that differ only by case count as a change.
        /// </summary>
        public string Name { get => name; set { if (string.Equals(name, value, StringComparison.Ordinal)) return; name = value; OnPropertyChanged(nameof(Name)); } }
        /// <summary>
        /// Inside the getter, value refers to the field, because a getter has no value parameter.
        /// The setter needs this.value to reach the field.
        /// </summary>
        public int? Value { get => value; set { if (Equals(this.value, value)) return; this.value = value; OnPropertyChanged(nameof(Value)); } }
    }
}
