/*
 * Holds one row of a consumption table as a bindable object, with numeric values and separately
 * stored text values for the same row. Every setter returns early when the value is unchanged and
 * otherwise stores it and calls OnPropertyChanged from BaseViewModel, so bound views refresh only
 * on real changes. Nothing in the class derives the text properties from the numeric ones, so
 * whoever fills a row must set both groups.
 */
using MvvmHelpers;
using MvvmHelpers.Commands;
using ObveDex.Maui;

namespace ObveDex.Maui
{
    /// <summary>
    /// Derives from BaseViewModel only to get OnPropertyChanged; the class has no logic beyond
    /// guarded property setters.
    /// </summary>
    public class ConsumptionTableItem : ObveDex.Maui.ViewModels.BaseViewModel
    {
        /// <summary>
        /// Backing fields for the numeric row values; they start at DateTime default and 0 until
        /// set.
        /// </summary>
        DateTime actualDate;
        float actualElValue;
        float actualProdValue;
        float actualFjarrValue;
        float actualElMeterValue;

        public DateTime ActualDate
        {
            get { return actualDate; }
            set
            {
                // The equality guard suppresses redundant notifications; for the float properties
                // below, NaN never equals itself, so assigning NaN again still notifies.
                if (actualDate == value)
                    return;
                actualDate = value;
                OnPropertyChanged();
            }

        }
        public float ActualElValue
        {
            get { return actualElValue; }
            set
            {
                if (actualElValue == value)
                    return;
                actualElValue = value;
                OnPropertyChanged();
            }

        }
        public float ActualProdValue
        {
            get { return actualProdValue; }
            set
            {
                if (actualProdValue == value)
                    return;
                actualProdValue = value;
                OnPropertyChanged();
            }

        }
        public float ActualFjarrValue
        {
            get { return actualFjarrValue; }
            set
            {
                if (actualFjarrValue == value)
                    return;
                actualFjarrValue = value;
                OnPropertyChanged();
            }

        }
        public float ActualElMeterValue
        {
            get { return actualElMeterValue; }
            set
            {
                if (actualElMeterValue == value)
                    return;
                actualElMeterValue = value;
                OnPropertyChanged();
            }

        }
        /// <summary>
        /// Text fields kept apart from the numeric ones above; they start null, and setting one
        /// never changes its numeric counterpart.
        /// </summary>
        private string date;
        private string el;
        private string prod;
        private string fjarr;
        private string compare;
        private double actualCompare;
        /// <summary>
        /// Starts false, so only a row explicitly marked by its creator reports itself as last.
        /// </summary>
        private bool isLastItem=false;
        public string Date
        {
            get { return date; }
            set
            {
                // String == compares contents, so assigning an equal but distinct string raises no
                // notification, and null equals null.
                if (date == value)
                    return;
                date = value;
                OnPropertyChanged();
            }

        }
        public string El
        {
            get { return el; }
            set
            {
                if (el == value)
                    return;
                el = value;
                OnPropertyChanged();
            }

        }
        public string Prod
        {
            get { return prod; }
            set
            {
                if (prod == value)
                    return;
                prod = value;
                OnPropertyChanged();
            }

        }
        public string Fjarr
        {
            get { return fjarr; }
            set
            {
                if (fjarr == value)
                    return;
                fjarr = value;
                OnPropertyChanged();
            }

        }
        public string Compare
        {
            get { return compare; }
            set
            {
                if (compare == value)
                    return;
                compare = value;
                OnPropertyChanged();
            }

        }
        public double ActualCompare
        {
            get { return actualCompare; }
            set {
                // Exact double comparison: 0.1 + 0.2 differs from 0.3, so such a value still
                // notifies.
                if (actualCompare == value)
                    return;
                actualCompare = value;
                OnPropertyChanged();
            }
        }
        public bool IsLastItem
        {
            get { return isLastItem; }
            set
            {
                if (isLastItem == value)
                    return;
                isLastItem = value;
                OnPropertyChanged();
            }
        }
    }
}
