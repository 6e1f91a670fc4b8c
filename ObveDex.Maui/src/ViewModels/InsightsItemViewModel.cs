/*
 * Carries one device's monthly charging figures as four integer properties: counts of charges away
 * and at home, a monthly cost and a monthly savings amount. Each raises a change notification only
 * when its value actually changes, and values are stored as given with no range checks or link
 * between cost and savings.
 */
using System.Diagnostics;

namespace ObveDex.Maui.ViewModels
{
    public class InsightsItemViewModel : BaseViewModel
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _countAwayCharge;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _countHomeCharge;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _monthlyCost;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _monthlySavings;

        public int CountAwayCharge
        {
            get => _countAwayCharge;
            set
            {
                // Fields start at 0, so setting 0 on a new instance raises nothing, and a view
                // bound before the first real value shows 0 without an event.
                if (_countAwayCharge == value)
                {
                    return;
                }

                _countAwayCharge = value;
                OnPropertyChanged(nameof(CountAwayCharge));
            }
        }

        public int CountHomeCharge
        {
            get => _countHomeCharge;
            set
            {
                if (_countHomeCharge == value)
                {
                    return;
                }

                _countHomeCharge = value;
                OnPropertyChanged(nameof(CountHomeCharge));
            }
        }

        public int MonthlyCost
        {
            get => _monthlyCost;
            set
            {
                if (_monthlyCost == value)
                {
                    return;
                }

                _monthlyCost = value;
                OnPropertyChanged(nameof(MonthlyCost));
            }
        }

        public int MonthlySavings
        {
            get => _monthlySavings;
            set
            {
                if (_monthlySavings == value)
                {
                    return;
                }

                _monthlySavings = value;
                OnPropertyChanged(nameof(MonthlySavings));
            }
        }
    }
}
