/*
 * Holds one row comparing your figure with a household figure, as bindable properties that each
 * store a value and announce when it changes. Every setter compares the incoming value with its
 * backing field and returns early when they are equal. Otherwise it stores the value and calls
 * OnPropertyChanged from BaseViewModel with no argument. No property is computed from another, so
 * the caller that fills this object must keep the raw values, heights, texts and Has flags
 * consistent.
 */
using System;

namespace ObveDex.Maui.ViewModels
{
    public class CompareHouseHoldItemViewModel : BaseViewModel
    {
        /// <summary>
        /// Null means no value and is distinct from 0, so moving from null to 0 counts as a change.
        /// </summary>
        private double? yourValue;
        public double? YourValue
        {
            get => yourValue;
            set
            {
                // Nullable.Equals treats two nulls as equal and otherwise compares the wrapped
                // doubles. Setting 2.5 over 2.5 returns here without a notification, while null
                // over 2.5 stores the value and notifies.
                if (Nullable.Equals(yourValue, value))
                    return;

                yourValue = value;
                OnPropertyChanged();
            }
        }

        private double? houseHoldValue;
        public double? HouseHoldValue
        {
            get => houseHoldValue;
            set
            {
                if (Nullable.Equals(houseHoldValue, value))
                    return;

                houseHoldValue = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This is non-nullable, so it starts at 0 and cannot express absence. The setter stores
        /// the number as given, with no clamping and no link to YourValue.
        /// </summary>
        private double yourValueHeight;
        public double YourValueHeight
        {
            get => yourValueHeight;
            set
            {
                // Plain double equality is used here, and NaN never equals itself, so assigning
                // NaN again passes this check and notifies each time.
                if (yourValueHeight == value)
                    return;

                yourValueHeight = value;
                OnPropertyChanged();
            }
        }
        private double houseHoldValueHeight;
        public double HouseHoldValueHeight
        {
            get => houseHoldValueHeight;
            set
            {
                if (houseHoldValueHeight == value)
                    return;

                houseHoldValueHeight = value;
                OnPropertyChanged();
            }
        }
        private string? houseHoldCompareText;
        public string? HouseHoldCompareText
        {
            get => houseHoldCompareText;
            set
            {
                if (houseHoldCompareText == value)
                    return;

                houseHoldCompareText = value;
                OnPropertyChanged();
            }
        }
        private string? houseHoldCompareTextShort;
        public string? HouseHoldCompareTextShort
        {
            get => houseHoldCompareTextShort;
            set
            {
                if (houseHoldCompareTextShort == value)
                    return;

                houseHoldCompareTextShort = value;
                OnPropertyChanged();
            }
        }

        private string? similarHomesFilter;
        public string? SimilarHomesFilter
        {
            get => similarHomesFilter;
            set
            {
                if (similarHomesFilter == value)
                    return;

                similarHomesFilter = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This flag has three states: null, true and false. The lifted == in the setter treats
        /// null and false as different, so going from null to false still raises a notification.
        /// </summary>
        private bool? hasHouseHoldValue;
        public bool? HasHouseHoldValue
        {
            get => hasHouseHoldValue;
            set
            {
                if (hasHouseHoldValue == value)
                    return;

                hasHouseHoldValue = value;
                OnPropertyChanged();
            }
        }

        private bool? hasYourValue;
        public bool? HasYourValue
        {
            get => hasYourValue;
            set
            {
                if (hasYourValue == value)
                    return;

                hasYourValue = value;
                OnPropertyChanged();
            }
        }
        private bool hasHouseHoldCompareText;
        public bool HasHouseHoldCompareText
        {
            get => hasHouseHoldCompareText;
            set
            {
                if (hasHouseHoldCompareText == value)
                    return;

                hasHouseHoldCompareText = value;
                OnPropertyChanged();
            }
        }

        private bool hasSimilarHomesFilterText;
        public bool HasSimilarHomesFilterText
        {
            get => hasSimilarHomesFilterText;
            set
            {
                if (hasSimilarHomesFilterText == value)
                    return;

                hasSimilarHomesFilterText = value;
                OnPropertyChanged();
            }
        }
    }
}
