/*
 * Holds the display state of one hour entry: the price and its formatted text, the hour, month and
 * date, a numeric status, lowest and highest flags, an icon with colors, and first and last
 * position flags. Every setter returns early on an equal value and otherwise stores the value and
 * calls OnPropertyChanged. PriceFormatted also announces the derived accessibility text. Nothing
 * here derives PriceFormatted, Icon or the flags from Price; each of them is set separately.
 */
namespace ObveDex.Maui.ViewModels
{
    public class SpotHourViewItem : BaseViewModel
    {
        private double? _price;
        private string priceFormatted;
        private string hour;
        private string _month;
        private DateTime? _date;
        private int? _status;
        /// <summary>
        /// The lowest and highest flags start as false rather than null, while the first and last
        /// flags start as null, so before anything is set a view reads a definite false for the
        /// former and null for the latter.
        /// </summary>
        private bool? _isLowest = false;
        private bool? _isHighest = false;
        private Color _iconColor;
        private Color _statusIconColor;
        private string _icon;
        private bool? _isFirstItem;
        private bool? _isLastItem;

        public double? Price
        {
            get => this._price;
            set
            {
                // This is a lifted comparison on double?: null equals null, null never equals a
                // number, and NaN never equals NaN, so reassigning NaN notifies each time.
                if (this._price == value)
                {
                    return;
                }

                this._price = value;
                OnPropertyChanged(nameof(this.Price));
            }
        }

        public string PriceFormatted
        {
            get => this.priceFormatted;
            set
            {
                if (this.priceFormatted != value)
                {
                    this.priceFormatted = value;
                    // PriceFormattedAccessibility has no field and depends on this text, so it
                    // must be announced here for its bindings to refresh.
                    OnPropertyChanged(nameof(this.PriceFormattedAccessibility));
                    OnPropertyChanged(nameof(this.PriceFormatted));
                }
            }
        }

        public string PriceFormattedAccessibility
            => this.PriceFormatted + " Öre per kilowatt-timme";

        public string Hour
        {
            get => this.hour;
            set
            {
                // String != compares by value, ordinally, which matches the string.Equals checks
                // used by the other setters.
                if (this.hour != value)
                {
                    this.hour = value;
                    OnPropertyChanged(nameof(this.Hour));
                }
            }
        }

        public string Month
        {
            get => this._month;
            set
            {
                if (string.Equals(this._month, value, StringComparison.Ordinal))
                {
                    return;
                }

                this._month = value;
                OnPropertyChanged(nameof(this.Month));
            }
        }

        public DateTime? Date
        {
            get => this._date;
            set
            {
                // DateTime equality compares ticks only, so changing just the Kind of an otherwise
                // identical date raises no notification.
                if (this._date == value)
                {
                    return;
                }

                this._date = value;
                OnPropertyChanged(nameof(this.Date));
            }
        }

        public int? Status
        {
            get => this._status;
            set
            {
                if (this._status == value)
                {
                    return;
                }

                this._status = value;
                OnPropertyChanged(nameof(this.Status));
            }
        }

        public bool? IsLowest
        {
            get => this._isLowest;
            set
            {
                if (this._isLowest == value)
                {
                    return;
                }

                this._isLowest = value;
                OnPropertyChanged(nameof(this.IsLowest));
            }
        }

        public bool? IsHighest
        {
            get => this._isHighest;
            set
            {
                if (this._isHighest == value)
                {
                    return;
                }

                this._isHighest = value;
                OnPropertyChanged(nameof(this.IsHighest));
            }
        }

        public Color IconColor
        {
            get => this._iconColor;
            set
            {
                // Static object.Equals treats two null colors as equal and defers to Color's own
                // Equals for a non-null pair.
                if (Equals(this._iconColor, value))
                {
                    return;
                }

                this._iconColor = value;
                OnPropertyChanged(nameof(this.IconColor));
            }
        }

        public Color StatusIconColor
        {
            get => this._statusIconColor;
            set
            {
                if (Equals(this._statusIconColor, value))
                {
                    return;
                }

                this._statusIconColor = value;
                OnPropertyChanged(nameof(this.StatusIconColor));
            }
        }

        public string Icon
        {
            get => this._icon;
            set
            {
                if (string.Equals(this._icon, value, StringComparison.Ordinal))
                {
                    return;
                }

                this._icon = value;
                OnPropertyChanged(nameof(this.Icon));
            }
        }

        public bool? IsFirstItem
        {
            get => this._isFirstItem;
            set
            {
                // A nullable bool has three states, so switching between null and false counts as
                // a change and notifies.
                if (this._isFirstItem == value)
                {
                    return;
                }

                this._isFirstItem = value;
                OnPropertyChanged(nameof(this.IsFirstItem));
            }
        }

        public bool? IsLastItem
        {
            get => this._isLastItem;
            set
            {
                if (this._isLastItem == value)
                {
                    return;
                }

                this._isLastItem = value;
                OnPropertyChanged(nameof(this.IsLastItem));
            }
        }
    }
}
