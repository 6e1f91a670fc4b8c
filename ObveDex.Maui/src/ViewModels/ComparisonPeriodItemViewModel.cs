/*
 * Describes one selectable comparison period with a numeric id, a display name and a date range.
 * Each is exposed as a property that notifies through BaseViewModel only when the assigned value
 * differs from the stored one. Any pair of dates is accepted, and the order of FromDate and ToDate
 * is not enforced here.
 */
using System;
using System.Runtime.CompilerServices;

namespace ObveDex.Maui.ViewModels
{
    public class ComparisonPeriodItemViewModel : BaseViewModel
    {
        private int id;
        public int Id
        {
            get => id;
            set
            {
                if (id == value)
                    return;

                id = value;
                OnPropertyChanged();
            }
        }

        private string? name;
        public string? Name
        {
            get => name;
            set
            {
                if (name == value)
                    return;

                name = value;
                OnPropertyChanged();
            }
        }

        private DateTime fromDate;
        public DateTime FromDate
        {
            get => fromDate;
            set
            {
                // DateTime == compares ticks only and ignores Kind. Assigning the same instant
                // with a different Kind returns here and keeps the earlier Kind.
                if (fromDate == value)
                    return;

                fromDate = value;
                OnPropertyChanged();
            }
        }

        private DateTime toDate;
        public DateTime ToDate
        {
            get => toDate;
            set
            {
                if (toDate == value)
                    return;

                toDate = value;
                OnPropertyChanged();
            }
        }
    }
}
