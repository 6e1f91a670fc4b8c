/*
 * Holds the display state of one customer agreement: title, formatted costs, dates, type flags,
 * renewal and spot-price switches, and collections of price articles, add-ons and compare prices.
 * Every setter returns early when the value is unchanged. Several setters also announce derived
 * properties that read them: Title, VariableCostFormatted and VariableArticleUnit feed
 * AgreementFoldedAccessibility, while Title and Icon feed AgreementHeaderIcon.
 * ShowMoreAgreementInfoCommand flips IsMoreAgreementInfoEnabled to expand or collapse the details.
 * AgreementHeaderIcon maps the Icon enum to an application resource key and falls back to looking
 * at Title.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using ObveDex.Core.Models.Enums;
using ObveDex.Maui.Helpers;

namespace ObveDex.Maui.ViewModels
{
    public class AgreementItemViewModel : BaseViewModel
    {
        /// <summary>
        /// Built on the first read and cached in this field, so later reads return the same
        /// Command.
        /// </summary>
        private ICommand showMoreAgreementInfoCommand;
        public ICommand ShowMoreAgreementInfoCommand =>
            showMoreAgreementInfoCommand ?? (showMoreAgreementInfoCommand = new Command(() =>
            {
                // Flips the expansion flag through its setter, so both the flag and the command
                // property are announced. Two taps return the flag to false.
                if (IsMoreAgreementInfoEnabled == false)
                {
                    IsMoreAgreementInfoEnabled = true;
                }
                else
                {
                    IsMoreAgreementInfoEnabled = false;
                }
            }));

        /// <summary>
        /// Starts false, so the extra agreement details stay folded until the command runs.
        /// </summary>
        private bool _isMoreAgreementInfoEnabled;
        public bool IsMoreAgreementInfoEnabled
        {
            get
            {
                return _isMoreAgreementInfoEnabled;
            }
            set
            {
                if (_isMoreAgreementInfoEnabled == value)
                    return;
                _isMoreAgreementInfoEnabled = value;
                // Re-announces the command property. The getter hands back the cached instance, so
                // nothing is recreated.
                OnPropertyChanged(nameof(ShowMoreAgreementInfoCommand));
                OnPropertyChanged();

            }
        }


        private string _id;
        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                // Ordinal, case-sensitive comparison: "ID1" replacing "id1" notifies, and two
                // nulls are treated as equal and skipped.
                if (string.Equals(_id, value, StringComparison.Ordinal))
                    return;
                _id = value;
                OnPropertyChanged();
            }
        }

        private string _title;

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                    return;
                _title = value;
                // Title is read both by the accessibility text and by the fallback branch of
                // AgreementHeaderIcon, so both are announced before Title itself.
                OnPropertyChanged(nameof(AgreementFoldedAccessibility));
                OnPropertyChanged(nameof(AgreementHeaderIcon));
                OnPropertyChanged();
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
                OnPropertyChanged();
            }
        }

        private string _variableCostFormatted;
        public string VariableCostFormatted
        {
            get
            {
                return _variableCostFormatted;
            }
            set
            {
                if (string.Equals(_variableCostFormatted, value, StringComparison.Ordinal))
                    return;
                _variableCostFormatted = value;
                // Keeps the combined accessibility string in step with the displayed variable
                // cost.
                OnPropertyChanged(nameof(AgreementFoldedAccessibility));
                OnPropertyChanged();
            }
        }

        private string _period;
        public string Period
        {
            get
            {
                return _period;
            }
            set
            {
                if (string.Equals(_period, value, StringComparison.Ordinal))
                    return;
                _period = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Stored as preformatted text, unlike the DateTime StartDate on the add-on item. Change
        /// detection is therefore an ordinal string comparison, not a date comparison.
        /// </summary>
        private string _startDate;
        public string StartDate
        {
            get
            {
                return _startDate;
            }
            set
            {
                if (string.Equals(_startDate, value, StringComparison.Ordinal))
                    return;
                _startDate = value;
                OnPropertyChanged();
            }
        }

        private bool _isFurtherMore;
        public bool IsFurtherMore
        {
            get
            {
                return _isFurtherMore;
            }
            set
            {
                if (_isFurtherMore == value)
                    return;
                _isFurtherMore = value;
                OnPropertyChanged();
            }
        }

        private bool _isFurtherMoreEl;
        public bool IsFurtherMoreEl
        {
            get
            {
                return _isFurtherMoreEl;
            }
            set
            {
                if (_isFurtherMoreEl == value)
                    return;
                _isFurtherMoreEl = value;
                OnPropertyChanged();
            }
        }

        private string _latestVariablePriceDate;
        public string LatestVariablePriceDate
        {
            get
            {
                return _latestVariablePriceDate;
            }
            set
            {
                if (string.Equals(_latestVariablePriceDate, value, StringComparison.Ordinal))
                    return;
                _latestVariablePriceDate = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// These IsFirst flags are plain values set from outside. Nothing in this class computes
        /// them, and each setter notifies only when the value actually flips.
        /// </summary>
        private bool _isFirstElAgreement;
        public bool IsFirstElAgreement
        {
            get
            {
                return _isFirstElAgreement;
            }
            set
            {
                if (_isFirstElAgreement == value)
                    return;
                _isFirstElAgreement = value;
                OnPropertyChanged();
            }
        }

        private bool _isFirstElNatAgreement;
        public bool IsFirstElNatAgreement
        {
            get
            {
                return _isFirstElNatAgreement;
            }
            set
            {
                if (_isFirstElNatAgreement == value)
                    return;
                _isFirstElNatAgreement = value;
                OnPropertyChanged();
            }
        }

        private bool _isFirstProdAgreement;
        public bool IsFirstProdAgreement
        {
            get
            {
                return _isFirstProdAgreement;
            }
            set
            {
                if (_isFirstProdAgreement == value)
                    return;
                _isFirstProdAgreement = value;
                OnPropertyChanged();
            }
        }

        private bool _isFirstFjarrvarmeAgreement;
        public bool IsFirstFjarrvarmeAgreement
        {
            get
            {
                return _isFirstFjarrvarmeAgreement;
            }
            set
            {
                if (_isFirstFjarrvarmeAgreement == value)
                    return;
                _isFirstFjarrvarmeAgreement = value;
                OnPropertyChanged();
            }
        }

        private bool _isWithoutMikroProdAgreement;
        public bool IsWithoutMikroProdAgreement
        {
            get
            {
                return _isWithoutMikroProdAgreement;
            }
            set
            {
                if (_isWithoutMikroProdAgreement == value)
                    return;
                _isWithoutMikroProdAgreement = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Backing field for IsFutureAgreement. The two names differ, so search for this field name
        /// when tracing writes inside the class.
        /// </summary>
        private bool _isFutureerAgreement;
        public bool IsFutureAgreement
        {
            get
            {
                return _isFutureerAgreement;
            }
            set
            {
                if (_isFutureerAgreement == value)
                    return;
                _isFutureerAgreement = value;
                OnPropertyChanged();
            }
        }

        private string _deliveryTypeName;
        public string DeliveryTypeName
        {
            get
            {
                return _deliveryTypeName;
            }
            set
            {
                if (string.Equals(_deliveryTypeName, value, StringComparison.Ordinal))
                    return;
                _deliveryTypeName = value;
                OnPropertyChanged();
            }
        }

        private bool _canRenewAgreement;
        public bool CanRenewAgreement
        {
            get
            {
                return _canRenewAgreement;
            }
            set
            {
                if (_canRenewAgreement == value)
                    return;
                _canRenewAgreement = value;
                OnPropertyChanged();
            }
        }

        private bool _canRenewProdAgreement;
        public bool CanRenewProdAgreement
        {
            get
            {
                return _canRenewProdAgreement;
            }
            set
            {
                if (_canRenewProdAgreement == value)
                    return;
                _canRenewProdAgreement = value;
                OnPropertyChanged();
            }
        }

        private bool _canShowSpotPrices;
        public bool CanShowSpotPrices
        {
            get
            {
                return _canShowSpotPrices;
            }
            set
            {
                if (_canShowSpotPrices == value)
                    return;
                _canShowSpotPrices = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Set separately from the Addons collection. Assigning a null or empty Addons does not
        /// clear it, so whoever fills Addons must keep the two in step.
        /// </summary>
        private bool _hasAddons;
        public bool HasAddons
        {
            get
            {
                return _hasAddons;
            }
            set
            {
                if (_hasAddons == value)
                    return;
                _hasAddons = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A new Icon changes which branch AgreementHeaderIcon takes, so that property is announced
        /// as well.
        /// </summary>
        private AgreementIconType _icon;
        public AgreementIconType Icon
        {
            get { return _icon; }
            set
            {
                if (_icon == value)
                    return;
                _icon = value;
                OnPropertyChanged(nameof(AgreementHeaderIcon));
                OnPropertyChanged();
            }
        }

        private string _estimatedMonthlyPrice;
        public string EstimatedMonthlyPrice
        {
            get { return _estimatedMonthlyPrice; }
            set
            {
                if (string.Equals(_estimatedMonthlyPrice, value, StringComparison.Ordinal))
                    return;
                _estimatedMonthlyPrice = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Compared with ==. Unlike Icon, Utility plays no part in AgreementHeaderIcon, which reads
        /// only Icon and Title.
        /// </summary>
        private UtilityType _utility;
        public UtilityType Utility
        {
            get { return _utility; }
            set
            {
                if (_utility == value)
                    return;
                _utility = value;
                OnPropertyChanged();
            }
        }
        private SubscrType _subscrType;

        public SubscrType SubscrType
        {
            get { return _subscrType; }
            set
            {
                if (_subscrType == value)
                    return;
                _subscrType = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Raw cost text. Unlike VariableCostFormatted, changing it does not touch
        /// AgreementFoldedAccessibility.
        /// </summary>
        private string _variableCost;

        public string VariableCost
        {
            get
            {
                return _variableCost;
            }
            set
            {
                if (string.Equals(_variableCost, value, StringComparison.Ordinal))
                    return;
                _variableCost = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Joins Title, VariableCostFormatted and VariableArticleUnit with single spaces. For
        /// example, "Elhandel", "85,3" and "ore/kWh" give "Elhandel 85,3 ore/kWh", and a null part
        /// becomes empty, which leaves a doubled space. The value is never stored, so the three
        /// setters announce it.
        /// </summary>
        public string AgreementFoldedAccessibility => $"{Title} {VariableCostFormatted} {VariableArticleUnit}";

        private string _variableArticleUnit;
        public string VariableArticleUnit
        {
            get
            {
                return _variableArticleUnit;
            }
            set
            {
                if (string.Equals(_variableArticleUnit, value, StringComparison.Ordinal))
                    return;
                _variableArticleUnit = value;
                OnPropertyChanged(nameof(AgreementFoldedAccessibility));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Monthly values do not feed the accessibility string; only the variable cost pieces do.
        /// </summary>
        private string _monthlyCost;

        public string MonthlyCost
        {
            get
            {
                return _monthlyCost;
            }
            set
            {
                if (string.Equals(_monthlyCost, value, StringComparison.Ordinal))
                    return;
                _monthlyCost = value;
                OnPropertyChanged();
            }
        }

        private string _monthlyArticleUnit;
        public string MonthlyArticleUnit
        {
            get
            {
                return _monthlyArticleUnit;
            }
            set
            {
                if (string.Equals(_monthlyArticleUnit, value, StringComparison.Ordinal))
                    return;
                _monthlyArticleUnit = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Returns the string form of an application resource chosen by Icon, looked up in
        /// Application.Current.Resources on every read. Each key is read with the indexer, so it
        /// must be present in those resources.
        /// </summary>
        public string AgreementHeaderIcon
        {
            get
            {
                switch (Icon)
                {
                    case AgreementIconType.Elhandel:  return Application.Current.Resources["ElhandelIcon"].ToString();                     
                    case AgreementIconType.ElhandelProduktion: return Application.Current.Resources["SolarPanelIcon"].ToString();
                    case AgreementIconType.Elnat: return Application.Current.Resources["ElnatIcon"].ToString();                        
                    // Fjarrvarme falls through to FjarrvarmeService, so both types get the same
                    // district-heating icon.
                    case AgreementIconType.Fjarrvarme:                        
                    case AgreementIconType.FjarrvarmeService: return Application.Current.Resources["FjarrvarmeIcon"].ToString();
                    // Any other Icon value falls back to Title, which is lower-cased and searched
                    // for "produktion". A Title of "Solel Produktion" still gets the solar panel
                    // icon, and any other title gives an empty string.
                    default:
                        {
                            if (Title != null && Title.ToLower().Contains("produktion"))
                                return Application.Current.Resources["SolarPanelIcon"].ToString();
                    else
                        return "";
                        }
                }
            }
        }



        /// <summary>
        /// Reference comparison: assigning the same instance is ignored, and a new collection
        /// always notifies. Edits inside a collection are reported by the collection itself.
        /// </summary>
        private ObservableCollection<ArticleItemViewModel> articles;
        public ObservableCollection<ArticleItemViewModel> Articles
        {
            get => articles;
            set
            {
                if (Equals(articles, value)) return;
                articles = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Follows the same reference-equality rule as Articles. Replacing this collection does not
        /// update HasAddons.
        /// </summary>
        private ObservableCollection<AddonOfferItemViewModel> addons;
        public ObservableCollection<AddonOfferItemViewModel> Addons
        {
            get => addons;
            set
            {
                if (Equals(addons, value)) return;
                addons = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The article rows behind the variable cost, set independently of the VariableCost and
        /// VariableCostFormatted strings. Nothing here keeps them consistent with each other.
        /// </summary>
        private ObservableCollection<ArticleItemViewModel> variableCostArticles;
        public ObservableCollection<ArticleItemViewModel> VariableCostArticles
        {
            get => variableCostArticles;
            set
            {
                if (Equals(variableCostArticles, value)) return;
                variableCostArticles = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The counterpart for monthly rows, set independently of MonthlyCost and
        /// MonthlyArticleUnit.
        /// </summary>
        private ObservableCollection<ArticleItemViewModel> monthlyCostArticles;
        public ObservableCollection<ArticleItemViewModel> MonthlyCostArticles
        {
            get => monthlyCostArticles;
            set
            {
                if (Equals(monthlyCostArticles, value)) return;
                monthlyCostArticles = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Follows the same reference-equality rule as the other collections. A new instance always
        /// notifies, even with identical contents.
        /// </summary>
        private ObservableCollection<ArticleItemViewModel> comparePrices;
        public ObservableCollection<ArticleItemViewModel> ComparePrices
        {
            get => comparePrices;
            set
            {
                if (Equals(comparePrices, value)) return;
                comparePrices = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Set independently of Articles and the cost collections. Nothing here derives it from
        /// their counts, so callers must keep it in step.
        /// </summary>
        private bool _hasArticleItems;
        public bool HasArticleItems
        {
            get
            {
                return _hasArticleItems;
            }
            set
            {
                if (_hasArticleItems == value)
                    return;
                _hasArticleItems = value;
                OnPropertyChanged();
            }
        }
    }
}
