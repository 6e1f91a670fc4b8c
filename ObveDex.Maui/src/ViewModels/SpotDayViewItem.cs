/*
 * Represents one selectable day entry with a display name, a SpotDayType, a selection flag and a
 * label derived from the type. Setters skip notification when the value is unchanged. Changing the
 * type also announces the derived label, because that label has no backing field of its own.
 */
using ObveDex.Core.Models.Enums;

namespace ObveDex.Maui.ViewModels
{
    public class SpotDayViewItem : BaseViewModel
    {
        private string spotDayName;
        private SpotDayType spotDayType;
        private bool isSelected = false;

        public string SpotDayName
        {
            get => this.spotDayName;
            set
            {
                if (string.Equals(this.spotDayName, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.spotDayName = value;
                OnPropertyChanged(nameof(this.SpotDayName));
            }
        }

        public SpotDayType SpotDayType
        {
            get => this.spotDayType;
            set
            {
                if (this.spotDayType == value)
                {
                    return;
                }

                this.spotDayType = value;
                // SpotNameSwedish is computed from SpotDayType, so without this notification,
                // bound views would keep showing the old label.
                OnPropertyChanged(nameof(this.SpotNameSwedish));
                OnPropertyChanged(nameof(this.SpotDayType));
            }
        }

        public bool IsSelected
        {
            get => this.isSelected;
            set
            {
                if (this.isSelected == value)
                {
                    return;
                }

                this.isSelected = value;
                OnPropertyChanged(nameof(this.IsSelected));
            }
        }

        /// <summary>
        /// Maps Yesterday, Today and Tomorrow to fixed labels; any other enum value yields an empty
        /// string.
        /// </summary>
        public string SpotNameSwedish
            => this.SpotDayType switch
            {
                SpotDayType.Yesterday => "Igår",
                SpotDayType.Today => "Idag",
                SpotDayType.Tomorrow => "Imorgon",
                _ => "",
            };
    }
}
