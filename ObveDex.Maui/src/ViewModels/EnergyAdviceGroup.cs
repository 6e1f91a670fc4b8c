/*
 * Holds the bindable state of one advice group. Each setter stores a new value and raises a change
 * notification only when the value really differs, so bound views skip redundant refreshes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui;

namespace ObveDex.Maui.ViewModels
{
    public class EnergyAdviceGroup : BaseViewModel
    {
        string title;
        public string Title
        {
            get => title;
            set
            {
                // Ordinal comparison treats "Tips" and "tips" as different, so that change
                // notifies, while null replaced by null does not.
                if (string.Equals(title, value, StringComparison.Ordinal))
                    return;

                title = value;
                OnPropertyChanged();
            }
        }

        string grouping;
        public string Grouping
        {
            get => grouping;
            set
            {
                if (string.Equals(grouping, value, StringComparison.Ordinal))
                    return;

                grouping = value;
                OnPropertyChanged();
            }
        }

        bool show;
        public bool Show
        {
            get => show;
            set
            {
                if (show == value)
                    return;

                show = value;
                OnPropertyChanged();
            }
        }

        List<EnergyAdvisorItemViewModel> adviceItems;
        public List<EnergyAdvisorItemViewModel> Advices
        {
            get => adviceItems;
            set
            {
                // List<T> does not override Equals, so this is a reference check: adding or
                // removing items in the same list raises no notification, and only assigning
                // another list instance does.
                if (Equals(adviceItems, value))
                    return;

                adviceItems = value;
                OnPropertyChanged();
            }
        }

        Thickness titleMargin;
        public Thickness TitleMargin
        {
            get => titleMargin;
            set
            {
                // Thickness equality compares all four sides, so setting (0,8,0,0) again after
                // (0,8,0,0) is skipped.
                if (titleMargin == value)
                    return;

                titleMargin = value;
                OnPropertyChanged();
            }
        }
    }
}
