/*
 * Holds the display state of one add-on offer: its name, description, dates, ids, signing flags
 * and an expand toggle. Every setter returns early when the new value equals the stored one, so
 * bindings are only told about real changes. ShowAddonInfoCommand flips IsAddonInfoEnabled, and
 * that setter announces both the flag and the command property. Setting Description also announces
 * DescriptionTextAsMarkdown, which is rebuilt from Description on every read rather than stored.
 */
using ObveDex.Maui.Helpers;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace ObveDex.Maui.ViewModels
{
    public class AddonOfferItemViewModel : BaseViewModel
    {
        /// <summary>
        /// Created on the first read of ShowAddonInfoCommand and kept here, so every later read and
        /// every binding gets the same Command instance.
        /// </summary>
        private ICommand showAddonInfoCommand;
        public ICommand ShowAddonInfoCommand =>
            showAddonInfoCommand ?? (showAddonInfoCommand = new Command(() =>
            {
                // Toggles the flag: false becomes true and true becomes false. Both paths go
                // through the IsAddonInfoEnabled setter, so its notifications fire.
                if (IsAddonInfoEnabled == false)
                {
                    IsAddonInfoEnabled = true;
                }
                else
                {
                    IsAddonInfoEnabled = false;
                }
            }));

        /// <summary>
        /// Compared by reference in the setter. Assigning the same collection instance raises
        /// nothing, while a new collection holding identical items still notifies. Adds and removes
        /// inside the collection are reported by the collection itself, not by this setter.
        /// </summary>
        private ObservableCollection<AddonArticleItemViewModel> _articles;
        public ObservableCollection<AddonArticleItemViewModel> Articles
        {
            get => _articles;
            set
            {
                if (Equals(_articles, value)) return;
                _articles = value;
                OnPropertyChanged();
            }
        }

        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // Ordinal comparison is case-sensitive, so "Abc" replacing "abc" still notifies.
                // Two nulls count as equal and are skipped.
                if (string.Equals(_name, value, StringComparison.Ordinal))
                    return;
                _name = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Computed on each read by passing Description and 14 to
        /// MarkdownHelper.GetFormattedString, and nothing is cached. The UI only re-reads it when
        /// the Description setter announces it.
        /// </summary>
        public FormattedString DescriptionTextAsMarkdown
        {
            get
            {
                FormattedString desc = MarkdownHelper.GetFormattedString(Description, 14);                
                return desc;
            }
        }

        private string _description;
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal))
                    return;
                _description = value;
                // Announces the derived markdown property before Description itself, so bound
                // labels re-read it and get text built from the new description.
                OnPropertyChanged(nameof(DescriptionTextAsMarkdown));
                OnPropertyChanged();

            }
        }

        private DateTime _startDate;
        public DateTime StartDate
        {
            get
            {
                return _startDate;
            }
            set
            {
                // DateTime.Equals compares ticks only, so a value with the same ticks but a
                // different Kind is treated as unchanged and raises nothing.
                if (DateTime.Equals(_startDate, value))
                    return;
                _startDate = value;
                OnPropertyChanged();
            }
        }

        private string _popupDescription;
        public string PopupDescription
        {
            get
            {
                return _popupDescription;
            }
            set
            {
                if (string.Equals(_popupDescription, value, StringComparison.Ordinal))
                    return;
                _popupDescription = value;
                OnPropertyChanged();
            }
        }

        private string _value;
        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                if (string.Equals(_value, value, StringComparison.Ordinal))
                    return;
                _value = value;
                OnPropertyChanged();
            }
        }

        private string _signingFeedback;
        public string SigningFeedback
        {
            get
            {
                return _signingFeedback;
            }
            set
            {
                if (string.Equals(_signingFeedback, value, StringComparison.Ordinal))
                    return;
                _signingFeedback = value;
                OnPropertyChanged();
            }
        }

        private int _productId;
        public int ProductId
        {
            get
            {
                return _productId;
            }
            set
            {
                // Plain integer comparison. Because the field starts at 0, setting 0 on a fresh
                // item raises no notification.
                if (_productId == value)
                    return;
                _productId = value;
                OnPropertyChanged();
            }
        }

        private int _offerId;
        public int OfferId
        {
            get
            {
                return _offerId;
            }
            set
            {
                if (_offerId == value)
                    return;
                _offerId = value;
                OnPropertyChanged();
            }
        }

        private bool _isAddonSigned;
        public bool IsAddonSigned
        {
            get
            {
                return _isAddonSigned;
            }
            set
            {
                if (_isAddonSigned == value)
                    return;
                _isAddonSigned = value;
                OnPropertyChanged();
            }
        }

        private bool _isAddonInfoEnabled;
        public bool IsAddonInfoEnabled
        {
            get
            {
                return _isAddonInfoEnabled;
            }
            set
            {
                if (_isAddonInfoEnabled == value)
                    return;
                _isAddonInfoEnabled = value;
                // Re-announces the command property. Its getter returns the cached Command, so
                // bindings re-read it without getting a new object.
                OnPropertyChanged(nameof(ShowAddonInfoCommand));
                OnPropertyChanged();

            }
        }

        private bool _isFirstSignedAddon;
        public bool IsFirstSignedAddon
        {
            get
            {
                return _isFirstSignedAddon;
            }
            set
            {
                if (_isFirstSignedAddon == value)
                    return;
                _isFirstSignedAddon = value;
                OnPropertyChanged();
            }
        }

        private bool _isFirstNonSignedAddon;
        public bool IsFirstNonSignedAddon
        {
            get
            {
                return _isFirstNonSignedAddon;
            }
            set
            {
                if (_isFirstNonSignedAddon == value)
                    return;
                _isFirstNonSignedAddon = value;
                OnPropertyChanged();
            }
        }
    }
}
