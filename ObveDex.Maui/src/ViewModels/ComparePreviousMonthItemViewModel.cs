/*
 * Carries one comparison of the current month against the previous month and the same month of the
 * previous year: labels, nullable amounts, numeric heights, comparison texts and visibility flags.
 * Each property pairs a backing field with a setter that skips equal values and otherwise stores
 * the new value and calls OnPropertyChanged from BaseViewModel. The properties are independent of
 * one another. Nothing here derives a height from an amount, a text from two amounts, or a Has
 * flag from whether a value is set, so the code that fills the object must keep those groups
 * aligned.
 */
using System;

namespace ObveDex.Maui.ViewModels
{
    public class ComparePreviousMonthItemViewModel : BaseViewModel
    {
        /// <summary>
        /// Labels are compared with string ==, which compares values ordinally. An empty string and
        /// null count as different, so switching between them notifies.
        /// </summary>
        private string? currentMonth;
        public string? CurrentMonth
        {
            get => currentMonth;
            set
            {
                if (currentMonth == value)
                    return;

                currentMonth = value;
                OnPropertyChanged();
            }
        }

        private string? previousMonth;
        public string? PreviousMonth
        {
            get => previousMonth;
            set
            {
                if (previousMonth == value)
                    return;

                previousMonth = value;
                OnPropertyChanged();
            }
        }

        private string? previousYear;
        public string? PreviousYear
        {
            get => previousYear;
            set
            {
                if (previousYear == value)
                    return;

                previousYear = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Null marks a missing amount and stays distinct from 0. HasCurrentMonthValue is a
        /// separate property and is not updated when this one changes.
        /// </summary>
        private double? currentMonthValue;
        public double? CurrentMonthValue
        {
            get => currentMonthValue;
            set
            {
                // Nullable.Equals returns true for two nulls or for two equal doubles. Assigning
                // 120.0 when 120.0 is stored returns early, while 0 over null, or null over 0,
                // stores the value and notifies.
                if (Nullable.Equals(currentMonthValue, value))
                    return;

                currentMonthValue = value;
                OnPropertyChanged();
            }
        }

        private double? previousMonthValue;
        public double? PreviousMonthValue
        {
            get => previousMonthValue;
            set
            {
                if (Nullable.Equals(previousMonthValue, value))
                    return;

                previousMonthValue = value;
                OnPropertyChanged();
            }
        }

        private double? previousYearValue;
        public double? PreviousYearValue
        {
            get => previousYearValue;
            set
            {
                if (Nullable.Equals(previousYearValue, value))
                    return;

                previousYearValue = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This starts at 0 and holds whatever number is assigned. There is no range check, and no
        /// relation to CurrentMonthValue is enforced here.
        /// </summary>
        private double currentMonthHeightValue;
        public double CurrentMonthHeightValue
        {
            get => currentMonthHeightValue;
            set
            {
                // This check uses double ==, unlike the Nullable.Equals check on the amounts. NaN
                // compares unequal to itself, so re-assigning NaN notifies each time.
                if (currentMonthHeightValue == value)
                    return;

                currentMonthHeightValue = value;
                OnPropertyChanged();
            }
        }
        private double previousMonthHeightValue;
        public double PreviousMonthHeightValue
        {
            get => previousMonthHeightValue;
            set
            {
                if (previousMonthHeightValue == value)
                    return;

                previousMonthHeightValue = value;
                OnPropertyChanged();
            }
        }
        private double previousYearHeightValue;
        public double PreviousYearHeightValue
        {
            get => previousYearHeightValue;
            set
            {
                if (previousYearHeightValue == value)
                    return;

                previousYearHeightValue = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Null and empty are different values here. HasPreviousMonthCompareText is not
        /// recalculated when this text changes.
        /// </summary>
        private string? previousMonthCompareText;
        public string? PreviousMonthCompareText
        {
            get => previousMonthCompareText;
            set
            {
                if (previousMonthCompareText == value)
                    return;

                previousMonthCompareText = value;
                OnPropertyChanged();
            }
        }
        private string? previousYearCompareText;
        public string? PreviousYearCompareText
        {
            get => previousYearCompareText;
            set
            {
                if (previousYearCompareText == value)
                    return;

                previousYearCompareText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// These flags are plain bools that default to false, unlike the nullable flags in the
        /// household item, so they have no unknown state.
        /// </summary>
        private bool hasCurrentMonthValue;
        public bool HasCurrentMonthValue
        {
            get => hasCurrentMonthValue;
            set
            {
                if (hasCurrentMonthValue == value)
                    return;

                hasCurrentMonthValue = value;
                OnPropertyChanged();
            }
        }
        private bool hasPreviousMonthValue;
        public bool HasPreviousMonthValue
        {
            get => hasPreviousMonthValue;
            set
            {
                if (hasPreviousMonthValue == value)
                    return;

                hasPreviousMonthValue = value;
                OnPropertyChanged();
            }
        }

        private bool hasPreviousYearValue;
        public bool HasPreviousYearValue
        {
            get => hasPreviousYearValue;
            set
            {
                if (hasPreviousYearValue == value)
                    return;

                hasPreviousYearValue = value;
                OnPropertyChanged();
            }
        }

        private bool hasPreviousMonthCompareText;
        public bool HasPreviousMonthCompareText
        {
            get => hasPreviousMonthCompareText;
            set
            {
                if (hasPreviousMonthCompareText == value)
                    return;

                hasPreviousMonthCompareText = value;
                OnPropertyChanged();
            }
        }
        private bool hasPreviousYearCompareText;
        public bool HasPreviousYearCompareText
        {
            get => hasPreviousYearCompareText;
            set
            {
                if (hasPreviousYearCompareText == value)
                    return;

                hasPreviousYearCompareText = value;
                OnPropertyChanged();
            }
        }
    }
}
