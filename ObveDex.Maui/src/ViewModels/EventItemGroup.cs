/*
 * Holds one titled group of event item view models for display, along with a grouping string and a
 * show flag. Each setter stores the value and calls OnPropertyChanged only when the value differs,
 * so assigning an equal value raises nothing.
 */
using System.Collections.Generic;

namespace ObveDex.Maui.ViewModels
{
    public class EventItemGroup : BaseViewModel
    {
        private string title;
        public string Title
        {
            get => title;
            set
            {
                if (string.Equals(title, value))
                    return;

                title = value;
                OnPropertyChanged();
            }
        }

        private string grouping;
        public string Grouping
        {
            get => grouping;
            set
            {
                if (string.Equals(grouping, value))
                    return;

                grouping = value;
                OnPropertyChanged();
            }
        }

        private bool show;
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

        private List<EventItemViewModel> events;
        public List<EventItemViewModel> Events
        {
            get => events;
            set
            {
                // List does not override Equals, so this compares references. Assigning the same
                // list instance after changing its contents raises no notification, while a new
                // list with identical items always does.
                if (Equals(events, value))
                    return;

                events = value;
                OnPropertyChanged();
            }
        }
    }
}
