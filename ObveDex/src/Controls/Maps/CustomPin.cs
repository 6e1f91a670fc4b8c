/*
 * Extends the map pin with change-notifying properties: an info text, three title and text pairs,
 * a name, a selection flag and a clicked-event flag that only this assembly can set. Each setter
 * returns early when the new value equals the stored one. Otherwise it stores the value and raises
 * a property change, so bindings update only on real changes. PinType has no storage of its own:
 * it reads and writes FirstTitle.
 */
using Xamarin.Forms.Maps;
using System;

namespace ObveDex.Controls.Maps
{
    public class CustomPin : Pin
    {
        string infoText;

        /// <summary>
        /// The info text of the pin.
        /// </summary>
        public string InfoText
        {
            get => infoText;
            set
            {
                // Ordinal comparison is case-sensitive, so changing "a" to "A" still notifies. Two
                // nulls count as equal, so setting null again raises nothing.
                if (string.Equals(infoText, value, StringComparison.Ordinal))
                    return;

                infoText = value;
                OnPropertyChanged();
            }
        }


        string firstTitle;
        public string FirstTitle
        {
            get => firstTitle;
            set
            {
                if (string.Equals(firstTitle, value, StringComparison.Ordinal))
                    return;

                firstTitle = value;
                // Raised by name because PinType returns FirstTitle and has no field of its own.
                // Without this, a binding to PinType would miss every FirstTitle change, including
                // changes made through the PinType setter.
                OnPropertyChanged("PinType");
                OnPropertyChanged();
            }
        }

        string firstText;
        public string FirstText
        {
            get => firstText;
            set
            {
                if (string.Equals(firstText, value, StringComparison.Ordinal))
                    return;

                firstText = value;
                OnPropertyChanged();
            }
        }


        string secondTitle;
        public string SecondTitle
        {
            get => secondTitle;
            set
            {
                if (string.Equals(secondTitle, value, StringComparison.Ordinal))
                    return;

                secondTitle = value;
                OnPropertyChanged();
            }
        }

        string secondText;
        public string SecondText
        {
            get => secondText;
            set
            {
                if (string.Equals(secondText, value, StringComparison.Ordinal))
                    return;

                secondText = value;
                OnPropertyChanged();
            }
        }


        string thirdTitle;
        public string ThirdTitle
        {
            get => thirdTitle;
            set
            {
                if (string.Equals(thirdTitle, value, StringComparison.Ordinal))
                    return;

                thirdTitle = value;
                OnPropertyChanged();
            }
        }

        string thirdText;
        public string ThirdText
        {
            get => thirdText;
            set
            {
                if (string.Equals(thirdText, value, StringComparison.Ordinal))
                    return;

                thirdText = value;
                OnPropertyChanged();
            }
        }

        string name;
        public string Name
        {
            get => name;
            set
            {
                if (string.Equals(name, value, StringComparison.Ordinal))
                    return;

                name = value;
                OnPropertyChanged();
            }
        }

        bool hasClickedEvent;

        /// <summary>
        /// Whether the pin has a clicked event.
        /// </summary>
        public bool HasClickedEvent
        {
            get => hasClickedEvent;
            // The setter is internal, so code outside this assembly can read the flag but cannot
            // set it.
            internal set
            {
                if (hasClickedEvent == value)
                    return;

                hasClickedEvent = value;
                OnPropertyChanged();
            }
        }

        public string PinType
        {
            get
            {
                return FirstTitle;
            }
            set
            {
                // The setter compares against the current FirstTitle. If the values differ, the
                // FirstTitle setter stores the new value and raises change for both FirstTitle and
                // PinType, so this setter raises nothing itself.
                if (string.Equals(PinType, value, StringComparison.Ordinal))
                    return;

                FirstTitle = value;
            }
        }

        /// <summary>
        /// The pin starts unselected, so setting false on a new pin raises no change.
        /// </summary>
        bool isSelected = false;

        /// <summary>
        /// Marks the pin as selected.
        /// </summary>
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
    }
}
