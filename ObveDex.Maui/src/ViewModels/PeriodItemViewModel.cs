/*
 * Describes one period choice: a display name, a PeriodType, visibility and selection flags, and
 * an icon name derived from the period type. Each setter returns early on an unchanged value and
 * otherwise raises PropertyChanged.
 */
using ObveDex.Core.Models.Enums;

namespace ObveDex.Maui.ViewModels
{
    public class PeriodItemViewModel : BaseViewModel
    {
        private string periodName;
        private PeriodType periodType;
        private bool isVisible;
        private bool isSelected;

        public string PeriodName
        {
            get => periodName;
            set
            {
                // Ordinal comparison, so names that differ only in letter case count as different
                // and raise a notification.
                if (string.Equals(periodName, value, StringComparison.Ordinal))
                    return;

                periodName = value;
                OnPropertyChanged();
            }
        }

        public PeriodType PeriodType
        {
            get => periodType;
            set
            {
                if (periodType == value)
                    return;

                periodType = value;
                // IconName has no backing field and is computed from PeriodType, so its
                // notification is raised here too. Without it, a binding to IconName would keep
                // showing the old value.
                OnPropertyChanged(nameof(IconName));
                OnPropertyChanged();
            }
        }

        public bool IsVisible
        {
            get => isVisible;
            set
            {
                if (isVisible == value)
                    return;

                isVisible = value;
                OnPropertyChanged();
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected == value)
                    return;

                isSelected = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Maps Hour, Day, Month and Year to lowercase names; any other value gives an empty
        /// string.
        /// </summary>
        public string IconName
        {
            get
            {
                switch (PeriodType)
                {
                    case PeriodType.Hour:
                        return "hour";
                    case PeriodType.Day:
                        return "day";
                    case PeriodType.Month:
                        return "month";
                    case PeriodType.Year:
                        return "year";
                    default:
                        return "";
                }
            }
        }
    }
}
