/*
 * Binding model for one add-on offer: it holds the product, its display names, price, unit and
 * selection flags, and derives an accessibility label and a formatted description through
 * MarkdownHelper. Each setter compares with the stored value first and raises change notifications
 * only on a real change, and, where a derived property reads the value, for that property too. Two
 * lazily built commands drive the UI: one flips whether add-on info is shown, the other asks the
 * main page to show an alert with the product description.
 */
using ObveDex.Core.Models.AppItems;
using ObveDex.Maui.Helpers;
using System.Windows.Input;

namespace ObveDex.Maui.ViewModels
{
    public class AddonItemViewModel : BaseViewModel
    {
        private ICommand showAddonInfoCommand;
        /// <summary>
        /// Built on first read and cached in the field, so every binding gets the same Command;
        /// executing it flips IsAddonInfoEnabled from false to true or true to false, which then
        /// raises its own notifications.
        /// </summary>
        public ICommand ShowAddonInfoCommand => showAddonInfoCommand ?? (showAddonInfoCommand = new Command(() =>
        {
            if (!IsAddonInfoEnabled)
            {
                IsAddonInfoEnabled = true;
            }
            else
            {
                IsAddonInfoEnabled = false;
            }
        }));
        private bool _isAddonInfoEnabled;
        public bool IsAddonInfoEnabled
        {
            get => _isAddonInfoEnabled;
            set
            {
                if (_isAddonInfoEnabled == value)
                    return;

                _isAddonInfoEnabled = value;
                // Announces ShowAddonInfoCommand as changed along with the flag itself, so
                // bindings on either re-read.
                OnPropertyChanged(nameof(ShowAddonInfoCommand));
                OnPropertyChanged(nameof(IsAddonInfoEnabled));
            }
        }
        private int _addOnProductId;
        public int AddOnProductId
        {
            get => _addOnProductId;
            set
            {
                if (_addOnProductId == value)
                    return;

                _addOnProductId = value;
                OnPropertyChanged(nameof(AddOnProductId));
            }
        }
        private string _addOnProductName;
        public string AddOnProductName
        {
            get => _addOnProductName;
            set
            {
                if (string.Equals(_addOnProductName, value, StringComparison.Ordinal))
                    return;

                _addOnProductName = value;
                OnPropertyChanged(nameof(AddOnProductName));
            }
        }
        private string _addOnProductFriendlyName;
        public string AddOnProductFriendlyName
        {
            get => _addOnProductFriendlyName;
            set
            {
                if (string.Equals(_addOnProductFriendlyName, value, StringComparison.Ordinal))
                    return;

                _addOnProductFriendlyName = value;
                // The friendly name is the first part of AddonAccessibility and the alert title
                // used by ShowInfoCommand, so both are announced before the name itself.
                OnPropertyChanged(nameof(AddonAccessibility));
                OnPropertyChanged(nameof(ShowInfoCommand));
                OnPropertyChanged(nameof(AddOnProductFriendlyName));
            }
        }
        private bool _isAddonSigned;
        public bool IsAddonSigned
        {
            get => _isAddonSigned;
            set
            {
                if (_isAddonSigned == value)
                    return;

                _isAddonSigned = value;
                OnPropertyChanged(nameof(IsAddonSigned));
            }
        }
        public string AddonAccessibility
        {
            // Rebuilt on every read; null parts interpolate as empty text, so "Extra storage",
            // "4.99" and "month" give "Extra storage 4.99 month", while a missing unit leaves a
            // trailing space.
            get => $"{AddOnProductFriendlyName} {DisplayPrice} {DisplayUnit}";
        }

        private OfferProductItem _addOnProduct;

        /// <summary>
        /// Builds a new FormattedString on every read; when AddOnProduct is null a null description
        /// is passed on.
        /// </summary>
        public FormattedString DescriptionTextAsMarkdown => MarkdownHelper.GetFormattedString(AddOnProduct?.ProductDescription, 14);
        public string AddingFeedback => AddOnProduct?.AddingFeedback;
        public OfferProductItem AddOnProduct
        {
            get => _addOnProduct;
            set
            {
                // object.Equals treats two nulls as equal and otherwise uses the product's own
                // Equals, so assigning an equal product raises no notifications.
                if (Equals(_addOnProduct, value))
                    return;

                _addOnProduct = value;
                OnPropertyChanged(nameof(DescriptionTextAsMarkdown));
                OnPropertyChanged(nameof(AddingFeedback));
                OnPropertyChanged(nameof(ShowInfoCommand));
                OnPropertyChanged(nameof(AddOnProduct));
            }
        }
        private bool _mandatory;
        public bool Mandatory
        {
            get => _mandatory;
            set
            {
                if (_mandatory == value)
                    return;

                _mandatory = value;
                OnPropertyChanged(nameof(Mandatory));
            }
        }
        private bool _preselected;
        public bool Preselected
        {
            get => _preselected;
            set
            {
                if (_preselected == value)
                    return;

                _preselected = value;
                OnPropertyChanged(nameof(Preselected));
            }
        }
        private string _displayPrice;
        public string DisplayPrice
        {
            get => _displayPrice;
            set
            {
                if (string.Equals(_displayPrice, value, StringComparison.Ordinal))
                    return;

                _displayPrice = value;
                // Price is the middle part of AddonAccessibility, so the label is announced too.
                OnPropertyChanged(nameof(AddonAccessibility));
                OnPropertyChanged(nameof(DisplayPrice));
            }
        }
        private string _displayUnit;
        public string DisplayUnit
        {
            get => _displayUnit;
            set
            {
                if (string.Equals(_displayUnit, value, StringComparison.Ordinal))
                    return;

                _displayUnit = value;
                OnPropertyChanged(nameof(AddonAccessibility));
                OnPropertyChanged(nameof(DisplayUnit));
            }
        }
        /// <summary>
        /// These two flags are only stored and announced here; nothing in this class derives or
        /// reads them.
        /// </summary>
        private bool _isFirstAddedAddon;
        public bool IsFirstAddedAddon
        {
            get => _isFirstAddedAddon;
            set
            {
                if (_isFirstAddedAddon == value)
                    return;

                _isFirstAddedAddon = value;
                OnPropertyChanged(nameof(IsFirstAddedAddon));
            }
        }
        private bool _isFirstNonAddedAddon;
        public bool IsFirstNonAddedAddon
        {
            get => _isFirstNonAddedAddon;
            set
            {
                if (_isFirstNonAddedAddon == value)
                    return;

                _isFirstNonAddedAddon = value;
                OnPropertyChanged(nameof(IsFirstNonAddedAddon));
            }
        }
        private ICommand showInfoCommand;
        /// <summary>
        /// Lazily created and cached like ShowAddonInfoCommand; when run it asks the current main
        /// page, if there is one, to show an alert titled with the friendly name, holding the
        /// product description and an Ok button.
        /// </summary>
        public ICommand ShowInfoCommand => showInfoCommand ?? (showInfoCommand = new Command(() =>
        {
            Application.Current.MainPage?.DisplayAlert(AddOnProductFriendlyName, AddOnProduct.ProductDescription, "Ok");
        }));
    }
}
