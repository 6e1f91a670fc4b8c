/*
 * Drives a monthly consumption screen. It holds bindable texts, flags, column widths and
 * collections for the electricity, Fjarrvarme and production totals, current agreements,
 * similar-home and previous-period comparisons, a month-end forecast and energy categories. The
 * lifecycle hooks, the subscription, date and insights events, the thirty-minute tick and the
 * month-step commands all end in LoadDataAsync. That method rebuilds the date bounds and periods,
 * loads agreements, reads the consent status and then chooses which insight requests to make.
 * SelectedDate, MinimumDate and ServiceItems are state shared by every loader, so SetServiceType
 * and SetSelectedDate must run before a load. The navigation and popup commands share one
 * IsCommandExecuting gate.
 */
using System.Collections.Generic;
using CommunityToolkit.Maui.Views;
using System.Collections.ObjectModel;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObveDex.Core;
using ObveDex.Maui.Controls.CustomPopups;
using ObveDex.Core.Exceptions;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.AppItems.SmartInsightsItems;
using ObveDex.Core.Models.Enums;
using ObveDex.Core.ServiceHelpers;
using ObveDex.Core.Services;
using ObveDex.Maui.Helpers;
using ObveDex.Core.Models;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Reflection.Metadata.Ecma335;
using System.Windows.Input;
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Font = Microsoft.Maui.Font;

namespace ObveDex.Maui.ViewModels
{
    /// <summary>
    /// Overrides the base hooks OnInitialize, OnAppearing and OnThirtyMinutesPassed. Each of them,
    /// like the three events subscribed in the constructor, ends in a full reload through
    /// LoadDataAsync with the subscription service's current subscription.
    /// </summary>
    public class ConsumptionViewModel : BaseViewModel
    {
        // **********************************************************************************
        //
        // Fields
        //
        // **********************************************************************************
        #region Fields

        readonly ISmartInsightsService _smartInsightsService;
        /// <summary>
        /// _consumptionService supplies the month and day totals read by LoadConsumptionAsync.
        /// _smartInsightsService serves the consent status, home profile completion, similar-home
        /// comparisons, energy categories and consent saving.
        /// </summary>
        readonly IConsumptionService _consumptionService;
        readonly IHomePageService _homePageService;
        readonly IConsumptionElService _consumptionElService;
        readonly IAgreementService _agreementService;

        /// <summary>
        /// Backing fields for the lazily built commands. Each command property creates its Command
        /// once with ??= and then returns that same instance, so a binding that rereads the
        /// property after a notification still gets the same object.
        /// </summary>
        private ICommand openEventsCommand, openReadMoreAboutHourPriceCommand, openConsumptionCommand,
            openHomeProfileCommand,
            agreeToTermsCommand,
            showEnergyCategoriesInformationCommand,
            showNotEnoughDataCommand,
            previousPeriodValueCommand,
            nextPeriodValueCommand,
            setPeriodCommand,
            openEnergyAdvisorCommand;

        /// <summary>
        /// Snapshot of _homePageService.ShowForecastDate taken in OnInitialize and again on every
        /// appearance. OnAppearing compares the live flag against it to decide whether to reset the
        /// date and reload.
        /// </summary>
        private bool _previousShowForecastDate;

        #endregion


        // **********************************************************************************
        //
        // Properties
        //
        // **********************************************************************************
        #region Properties

        public MvvmHelpers.ObservableRangeCollection<AgreementItemViewModel> CurrentAgreements { get; } = new();

        private bool _isCommandExecuting = false;

        /// <summary>
        /// Gate shared by the navigation, popup and period-selection commands. Each command returns
        /// at once if the gate is set; otherwise it sets the gate and clears it in finally. A
        /// second tap during an await is therefore dropped. The two month-step commands do not use
        /// the gate.
        /// </summary>
        public bool IsCommandExecuting
        {
            get => _isCommandExecuting;
            private set
            {
                if (_isCommandExecuting == value) return;
                _isCommandExecuting = value;
                OnPropertyChanged(nameof(IsCommandExecuting));
            }
        }

        private string _elConsumption;

        /// <summary>
        /// The ordinal comparison skips the notifications when the text has not changed.
        /// ElConsumptiontAccessibility is notified too, because it is built from this value and its
        /// unit.
        /// </summary>
        public string ElConsumption
        {
            get => _elConsumption;
            set
            {
                if (string.Equals(_elConsumption, value, StringComparison.Ordinal))
                {
                    return;
                }
                
                _elConsumption = value;
                OnPropertyChanged(nameof(ElConsumptiontAccessibility));
                OnPropertyChanged(nameof(ElConsumption));
            }
        }


        /// <summary>
        /// LoadConsumptionAsync assigns this, from the unit of the month data.
        /// </summary>
        public string ElConsumptionUnit
        {
            get => _elConsumptionUnit;
            set
            {
                if (string.Equals(_elConsumptionUnit, value, StringComparison.Ordinal))
                {
                    return;
                }
                
                _elConsumptionUnit = value;
                OnPropertyChanged(nameof(ElConsumptiontAccessibility));
                OnPropertyChanged(nameof(ElConsumptionUnit));
            }
        }

        /// <summary>
        /// Built on every read from a fixed label, the value and the unit, for example the label
        /// followed by "312 kWh". It is refreshed only through the notifications that the value and
        /// unit setters raise.
        /// </summary>
        public string ElConsumptiontAccessibility => $"Elförbrukning  " +
                                                     $"{ElConsumption} " +
                                                     $"{ElConsumptionUnit}";

        /// <summary>
        /// Same pattern as the electricity label: its notifications come from the
        /// FjarrvarmeConsumption and FjarrvarmeConsumptionUnit setters.
        /// </summary>
        public string FjarrConsumptiontAccessibility => $"Fjärrvärme " +
                                                        $"{FjarrvarmeConsumption} " +
                                                        $"{FjarrvarmeConsumptionUnit}";

        /// <summary>
        /// Notified by the ElProduction and ElProductionUnit setters, so it changes whenever either
        /// part changes.
        /// </summary>
        public string ElProdAccessibility => $"Överskottsel " +
                                             $"{ElProduction} " +
                                             $"{ElProductionUnit}";

        /// <summary>
        /// Assigned by LoadConsumptionAsync from the first non-comparison ServiceType.Fjarrvarme
        /// entry. If a month has no such entry, the previous figure stays in place.
        /// </summary>
        public string FjarrvarmeConsumption
        {
            get => _fjarrvarmeConsumption;
            set
            {
                if (string.Equals(_fjarrvarmeConsumption, value, StringComparison.Ordinal))
                {
                    return;
                }
                
                _fjarrvarmeConsumption = value;
                OnPropertyChanged(nameof(FjarrConsumptiontAccessibility));
                OnPropertyChanged(nameof(FjarrvarmeConsumption));
            }
        }


        public string FjarrvarmeConsumptionUnit
        {
            get => _fjarrvarmeConsumptionUnit;
            set
            {
                if (string.Equals(_fjarrvarmeConsumptionUnit, value, StringComparison.Ordinal))
                {
                    return;
                }
                
                _fjarrvarmeConsumptionUnit = value;
                OnPropertyChanged(nameof(FjarrConsumptiontAccessibility));
                OnPropertyChanged(nameof(FjarrvarmeConsumptionUnit));
            }
        }

        /// <summary>
        /// Rounded whole-number text from the first non-comparison ServiceType.Produktion
        /// entry. A null consumption value is shown as "0".
        /// </summary>
        public string ElProduction
        {
            get => _elProduction;
            set
            {
                if (string.Equals(_elProduction, value, StringComparison.Ordinal))
                {
                    return;
                }
                
                _elProduction = value;
                OnPropertyChanged(nameof(ElProdAccessibility));
                OnPropertyChanged(nameof(ElProduction));
            }
        }

        public string ElProductionUnit
        {
            get => _elProductionUnit;
            set
            {
                if (string.Equals(_elProductionUnit, value, StringComparison.Ordinal))
                {
                    return;
                }
                
                _elProductionUnit = value;
                OnPropertyChanged(nameof(ElProdAccessibility));
                OnPropertyChanged(nameof(ElProductionUnit));
            }
        }

        /// <summary>
        /// Set only by LoadForecast. It keeps its last value when the forecast is hidden, because
        /// ShowForecast alone controls visibility.
        /// </summary>
        public int Forecast
        {
            get => _forecast;
            set
            {
                if (_forecast == value) return;
                _forecast = value;
                OnPropertyChanged(nameof(Forecast));
            }
        }

        /// <summary>
        /// This and the next three flags are set only after a successful similar-home load, from
        /// the text flags of Compares and ComparesMonth.
        /// </summary>
        public bool ShowComparisonTextsInSummary
        {
            get => _showComparisonTextsInSummary;
            set
            {
                if (_showComparisonTextsInSummary == value) return;
                _showComparisonTextsInSummary = value;
                OnPropertyChanged(nameof(ShowComparisonTextsInSummary));
            }
        }

        public bool ShowSeparatorInSummary
        {
            get => _showSeparatorInSummary;
            private set
            {
                if (_showSeparatorInSummary == value) return;
                _showSeparatorInSummary = value;
                OnPropertyChanged(nameof(ShowSeparatorInSummary));
            }
        }

        public bool HasAnyPrevComparisonText
        {
            get => _hasAnyPrevComparisonText;
            private set
            {
                if (_hasAnyPrevComparisonText == value) return;
                _hasAnyPrevComparisonText = value;
                OnPropertyChanged(nameof(HasAnyPrevComparisonText));
            }
        }

        public bool HasBothPrevComparisonTexts
        {
            get => _hasBothPrevComparisonTexts;
            private set
            {
                if (_hasBothPrevComparisonTexts == value) return;
                _hasBothPrevComparisonTexts = value;
                OnPropertyChanged(nameof(HasBothPrevComparisonTexts));
            }
        }

        /// <summary>
        /// A missing current subscription and an IsLocalNetArea flag that is not true both count as
        /// external. SetServiceType uses this value to decide which services count as day-measured.
        /// </summary>
        private bool IsExternalSubscription => SubscriptionService.CurrentSubscription?.IsLocalNetArea != true;

        /// <summary>
        /// The setter replaces the whole collection. LoadEnergyCategoriesAsync instead refills the
        /// existing instance with ReplaceRange, so bindings keep the same collection and receive
        /// its change in one batch.
        /// </summary>
        public MvvmHelpers.ObservableRangeCollection<EnergyCategoryItemViewModel> Categories
        {
            get => _categories;
            set
            {
                if (Equals(_categories, value)) return;
                _categories = value;
                OnPropertyChanged(nameof(Categories));
            }
        }

        /// <summary>
        /// Starts null and is first assigned by LoadCompareHouseHold. The failure branch of
        /// LoadCompareForecastSimilarHomeAsync fills it with an empty model only when it is still
        /// null.
        /// </summary>
        public CompareHouseHoldItemViewModel Compares
        {
            get => _compares;
            set
            {
                if (Equals(_compares, value)) return;
                _compares = value;
                OnPropertyChanged(nameof(Compares));
            }
        }

        /// <summary>
        /// UpdateCompareWithPreviousPeriodsVisibility reads this without a null check, so it must
        /// be assigned before that method runs. LoadComparePreviousMonth always assigns it first
        /// and then calls that method.
        /// </summary>
        public ComparePreviousMonthItemViewModel ComparesMonth
        {
            get => _comparesMonth;
            set
            {
                if (Equals(_comparesMonth, value)) return;
                _comparesMonth = value;
                OnPropertyChanged(nameof(ComparesMonth));
            }
        }

        /// <summary>
        /// Null until SetServiceType first runs. SetServiceType then rebuilds it from the current
        /// subscription's services, all of them selected. LoadDataAsync derives MinimumDate from
        /// the selected items' start dates, and LoadConsumptionAsync requests only the service
        /// types selected here.
        /// </summary>
        public ObservableCollection<ServiceItemViewModel> ServiceItems
        {
            get => _serviceItems;
            set
            {
                if (Equals(_serviceItems, value)) return;
                _serviceItems = value;
                OnPropertyChanged(nameof(ServiceItems));
            }
        }

        /// <summary>
        /// The setter also notifies both month-step command properties and the derived name and
        /// title, so bindings reread them. It does not load anything itself: every caller follows
        /// it with LoadDataAsync, directly or through the debouncer.
        /// </summary>
        public DateTime SelectedDate
        {
            get => _selectedDate;
            set
            {
                if (_selectedDate.Equals(value)) return;
                _selectedDate = value;
                OnPropertyChanged(nameof(PreviousPeriodValueCommand));
                OnPropertyChanged(nameof(NextPeriodValueCommand));
                OnPropertyChanged(nameof(SelectedDateName));
                OnPropertyChanged(nameof(ConsumptionTitle));
                OnPropertyChanged(nameof(SelectedDate));
            }
        }

        /// <summary>
        /// The month name from GetMonthName followed by a space and the four-digit year of the
        /// selected date.
        /// </summary>
        public string SelectedDateName => $"{_selectedDate.GetMonthName()} {SelectedDate.Year}";

        /// <summary>
        /// The month name is lower-cased so that it reads as part of the sentence after the fixed
        /// prefix.
        /// </summary>
        public string ConsumptionTitle => "Din förbrukning under " + _selectedDate.GetMonthName().ToLower();

        public Color CompareHourPiggyColor
        {
            get => _compareHourPiggyColor;
            set
            {
                if (Equals(_compareHourPiggyColor, value))
                {
                    return;
                }

                _compareHourPiggyColor = value;
                OnPropertyChanged(nameof(CompareHourPiggyColor));
            }
        }

        public int CompareHour
        {
            get => _compareHour;
            set
            {
                if (_compareHour == value)
                {
                    return;
                }

                _compareHour = value;
                OnPropertyChanged(nameof(CompareHour));
            }
        }

        public bool ShowHourCompareLabel
        {
            get => _showHourCompareLabel;
            set
            {
                if (_showHourCompareLabel == value)
                {
                    return;
                }

                _showHourCompareLabel = value;
                OnPropertyChanged(nameof(ShowHourCompareLabel));
            }
        }

        public bool ShowCompareEmptyState
        {
            get => _showCompareEmptyState;
            set
            {
                if (_showCompareEmptyState == value) return;
                _showCompareEmptyState = value;
                OnPropertyChanged(nameof(ShowCompareEmptyState));
            }
        }

        public string CompareEmptyStateHeaderText
        {
            get => _compareEmptyStateHeaderText;
            set
            {
                if (string.Equals(_compareEmptyStateHeaderText, value, StringComparison.Ordinal))
                {
                    return;
                }
                
                _compareEmptyStateHeaderText = value;
                OnPropertyChanged(nameof(CompareEmptyStateHeaderText));
            }
        }

        public string CompareEmptyStateLabelText
        {
            get => _compareEmptyStateLabelText;
            set
            {
                if (string.Equals(_compareEmptyStateLabelText, value, StringComparison.Ordinal))
                {
                    return;
                }
                
                _compareEmptyStateLabelText = value;
                OnPropertyChanged(nameof(CompareEmptyStateLabelText));
            }
        }

        /// <summary>
        /// Set by LoadDataAsync to true when any current, non-future agreement has
        /// CanShowSpotPrices.
        /// </summary>
        public bool HasHourAgreement
        {
            get => _hasHourAgreement;
            set
            {
                if (_hasHourAgreement == value) return;
                _hasHourAgreement = value;
                OnPropertyChanged(nameof(HasHourAgreement));
            }
        }

        /// <summary>
        /// This and the next two flags are reset to false by SetServiceType, then raised again when
        /// the new subscription has a service of the matching type. A subscription change can
        /// therefore hide a section.
        /// </summary>
        public bool HasElConsumption
        {
            get => _hasElConsumption;
            set
            {
                if (_hasElConsumption == value) return;
                _hasElConsumption = value;
                OnPropertyChanged(nameof(HasElConsumption));
            }
        }

        public bool HasFjarrvarme
        {
            get => _hasFjarrvarme;
            set
            {
                if (_hasFjarrvarme == value) return;
                _hasFjarrvarme = value;
                OnPropertyChanged(nameof(HasFjarrvarme));
            }
        }

        public bool HasElProduction
        {
            get => _hasElProduction;
            set
            {
                if (_hasElProduction == value) return;
                _hasElProduction = value;
                OnPropertyChanged(nameof(HasElProduction));
            }
        }

        /// <summary>
        /// The earliest month the user may step back to. The constructor seeds it ten years before
        /// today, and each LoadDataAsync recomputes it. PreviousPeriodValueCommand compares against
        /// its first day of the month, while GetConsumptionPeriods compares period starts against
        /// the full value. The setter notifies the command property so bindings reread it.
        /// </summary>
        public DateTime MinimumDate
        {
            get => _minimumDate;
            private set
            {
                if (_minimumDate.Equals(value))
                {
                    return;
                }

                _minimumDate = value;
                OnPropertyChanged(nameof(PreviousPeriodValueCommand));
                OnPropertyChanged(nameof(MinimumDate));
            }
        }

        /// <summary>
        /// Assigned only in the constructor, to today. Stepping forward therefore stops at the
        /// month that was current when this object was built.
        /// </summary>
        public DateTime MaximumDate
        {
            get => _maximumDate;
            private set
            {
                if (_maximumDate.Equals(value))
                {
                    return;
                }

                _maximumDate = value;
                OnPropertyChanged(nameof(NextPeriodValueCommand));
                OnPropertyChanged(nameof(MaximumDate));
            }
        }

        /// <summary>
        /// Recomputed by SetDateSwitchEnabled on every load. The month-step commands check their
        /// bounds themselves and do not read this flag or its counterpart.
        /// </summary>
        public bool IsNextDateEnabled
        {
            get => _isNextDateEnabled;
            private set
            {
                if (_isNextDateEnabled == value)
                {
                    return;
                }

                _isNextDateEnabled = value;
                OnPropertyChanged(nameof(IsNextDateEnabled));
            }
        }

        public bool IsPreviousDateEnabled
        {
            get => _isPreviousDateEnabled;
            private set
            {
                if (_isPreviousDateEnabled == value)
                {
                    return;
                }

                _isPreviousDateEnabled = value;
                OnPropertyChanged(nameof(IsPreviousDateEnabled));
            }
        }

        /// <summary>
        /// True only when the selected date lies in the current calendar month and the forecast
        /// data holds a value for it; see LoadForecast.
        /// </summary>
        public bool ShowForecast
        {
            get => _showForecast;
            private set
            {
                if (_showForecast == value)
                {
                    return;
                }

                _showForecast = value;
                OnPropertyChanged(nameof(ShowForecast));
            }
        }

        /// <summary>
        /// Star or zero widths let the comparison grid collapse the previous-month and
        /// previous-year columns when they have no value, while the current-month column keeps one
        /// star. For example, when only the previous-year value is missing, the remaining two
        /// columns take half the width each.
        /// </summary>
        public GridLength PreviousMonthColumnWidth
        {
            get => _previousMonthColumnWidth;
            private set
            {
                if (_previousMonthColumnWidth == value)
                {
                    return;
                }

                _previousMonthColumnWidth = value;
                OnPropertyChanged(nameof(PreviousMonthColumnWidth));
            }
        }

        public GridLength CurrentMonthColumnWidth
        {
            get => _currentMonthColumnWidth;
            private set
            {
                if (_currentMonthColumnWidth == value)
                {
                    return;
                }

                _currentMonthColumnWidth = value;
                OnPropertyChanged(nameof(CurrentMonthColumnWidth));
            }
        }

        public GridLength PreviousYearColumnWidth
        {
            get => _previousYearColumnWidth;
            private set
            {
                if (_previousYearColumnWidth == value)
                {
                    return;
                }

                _previousYearColumnWidth = value;
                OnPropertyChanged(nameof(PreviousYearColumnWidth));
            }
        }

        public bool ShowComparisonWithPreviousMonths
        {
            get => _showComparisonWithPreviousMonths;
            private set
            {
                if (_showComparisonWithPreviousMonths == value)
                {
                    return;
                }

                _showComparisonWithPreviousMonths = value;
                OnPropertyChanged(nameof(ShowComparisonWithPreviousMonths));
            }
        }

        /// <summary>
        /// Set to true at the start of every category load. It turns false, together with the
        /// empty-state header and text, only in the SmartInsightsErrorException branches.
        /// </summary>
        public bool HasEnergyCategories
        {
            get => _hasEnergyCategories;
            private set
            {
                if (_hasEnergyCategories == value) return;
                _hasEnergyCategories = value;
                OnPropertyChanged(nameof(HasEnergyCategories));
            }
        }

        public bool ShowEnergyCategoriesEmptyStateReadMore
        {
            get => _showEnergyCategoriesEmptyStateReadMore;
            set
            {
                if (_showEnergyCategoriesEmptyStateReadMore == value)
                {
                    return;
                }

                _showEnergyCategoriesEmptyStateReadMore = value;
                OnPropertyChanged(nameof(ShowEnergyCategoriesEmptyStateReadMore));
            }
        }

        public string EnergyCategoriesEmptyStateHeader
        {
            get => _energyCategoriesEmptyStateHeader;
            private set
            {
                if (string.Equals(_energyCategoriesEmptyStateHeader, value, StringComparison.Ordinal))
                {
                    return;
                }
                
                _energyCategoriesEmptyStateHeader = value;
                OnPropertyChanged(nameof(EnergyCategoriesEmptyStateHeader));
            }
        }

        public string EnergyCategoriesEmptyStateText
        {
            get => _energyCategoriesEmptyStateText;
            private set
            {
                if (string.Equals(_energyCategoriesEmptyStateText, value, StringComparison.Ordinal))
                {
                    return;
                }
                
                _energyCategoriesEmptyStateText = value;
                OnPropertyChanged(nameof(EnergyCategoriesEmptyStateText));
            }
        }

        /// <summary>
        /// Per-section loading indicators. LoadDataAsync raises all of them at the start and clears
        /// all of them in its finally. Each loader also raises and clears its own flag, so one
        /// section's indicator can drop before the whole load is done.
        /// </summary>
        public bool IsBusyLoadCompareForecastSimilarHomes
        {
            get => _isBusyLoadCompareForecastSimilarHomes;
            private set
            {
                if (_isBusyLoadCompareForecastSimilarHomes == value) return;
                _isBusyLoadCompareForecastSimilarHomes = value;
                OnPropertyChanged(nameof(IsBusyLoadCompareForecastSimilarHomes));
            }
        }

        public bool IsBusyLoadEnergyCategories
        {
            get => _isBusyLoadEnergyCategories;
            private set
            {
                if (_isBusyLoadEnergyCategories == value) return;
                _isBusyLoadEnergyCategories = value;
                OnPropertyChanged(nameof(IsBusyLoadEnergyCategories));
            }
        }

        public bool IsBusyLoadConsumption
        {
            get => _isBusyLoadConsumption;
            private set
            {
                if (_isBusyLoadConsumption == value)
                {
                    return;
                }

                _isBusyLoadConsumption = value;
                OnPropertyChanged(nameof(IsBusyLoadConsumption));
            }
        }

        public bool IsBusyLoadCompareHourAndVariablePrice
        {
            get => _isBusyLoadCompareHourAndVariablePrice;
            private set
            {
                if (_isBusyLoadCompareHourAndVariablePrice == value)
                {
                    return;
                }

                _isBusyLoadCompareHourAndVariablePrice = value;
                OnPropertyChanged(nameof(IsBusyLoadCompareHourAndVariablePrice));
            }
        }

        public bool IsBusyLoadHomeProfileCompletion
        {
            get => _isBusyLoadHomeProfileCompletion;
            set
            {
                if (_isBusyLoadHomeProfileCompletion == value)
                {
                    return;
                }

                _isBusyLoadHomeProfileCompletion = value;
                OnPropertyChanged(nameof(IsBusyLoadHomeProfileCompletion));
            }
        }

        /// <summary>
        /// One of four consent flags. GetSmartInsightsStatus clears all four and then sets at most
        /// one. This setter also notifies the two derived ShowSmartInsights properties, which
        /// combine this flag with HasHomeProfile.
        /// </summary>
        public bool ApprovedSmartInsightsWithData
        {
            get => _approvedSmartInsightsWithData;
            private set
            {
                if (_approvedSmartInsightsWithData == value)
                {
                    return;
                }

                _approvedSmartInsightsWithData = value;
                OnPropertyChanged(nameof(ShowSmartInsights));
                OnPropertyChanged(nameof(ShowSmartInsightsWithoutHomeProfile));
                OnPropertyChanged(nameof(ApprovedSmartInsightsWithData));
            }
        }

        public bool ApprovedSmartInsightsWithoutData
        {
            get => _approvedSmartInsightsWithoutData;
            private set
            {
                if (_approvedSmartInsightsWithoutData == value)
                {
                    return;
                }

                _approvedSmartInsightsWithoutData = value;
                OnPropertyChanged(nameof(ApprovedSmartInsightsWithoutData));
            }
        }

        public bool SmartInsightsNotApproved
        {
            get => _smartInsightsNotApproved;
            private set
            {
                if (_smartInsightsNotApproved == value)
                {
                    return;
                }

                _smartInsightsNotApproved = value;
                OnPropertyChanged(nameof(SmartInsightsNotApproved));
            }
        }

        public bool SmartInsightsNotAvailable
        {
            get => _smartInsightsNotAvailable;
            private set
            {
                if (_smartInsightsNotAvailable == value)
                {
                    return;
                }

                _smartInsightsNotAvailable = value;
                OnPropertyChanged(nameof(SmartInsightsNotAvailable));
            }
        }

        /// <summary>
        /// True when the home profile completion is at least 10. It notifies the same derived
        /// visibility properties, because they depend on this flag as well.
        /// </summary>
        public bool HasHomeProfile
        {
            get => _hasHomeProfile;
            private set
            {
                if (_hasHomeProfile == value)
                {
                    return;
                }

                _hasHomeProfile = value;
                OnPropertyChanged(nameof(ShowSmartInsights));
                OnPropertyChanged(nameof(ShowSmartInsightsWithoutHomeProfile));
                OnPropertyChanged(nameof(HasHomeProfile));
            }
        }

        /// <summary>
        /// For example: approved with data and a completion of 40 gives ShowSmartInsights true.
        /// Approved with data and a completion of 5 gives ShowSmartInsightsWithoutHomeProfile true.
        /// Any other consent status makes both false.
        /// </summary>
        public bool ShowSmartInsights => ApprovedSmartInsightsWithData && HasHomeProfile;
        public bool ShowSmartInsightsWithoutHomeProfile => ApprovedSmartInsightsWithData && !HasHomeProfile;

        /// <summary>
        /// Cleared at the start of every LoadDataAsync. It is set only when the home profile
        /// completion call throws SmartInsightsServerNotRespondingException.
        /// </summary>
        public bool SmartInsightsServerCannotBeReached
        {
            get => _smartInsightsServerCannotBeReached;
            private set
            {
                if (_smartInsightsServerCannotBeReached == value)
                {
                    return;
                }

                _smartInsightsServerCannotBeReached = value;
                OnPropertyChanged(nameof(SmartInsightsServerCannotBeReached));
            }
        }

        /// <summary>
        /// Raised by LoadDataAsync and again by GetSmartInsightsStatus, whose finally clears it. It
        /// therefore covers only the time from the start of a load until the status request ends.
        /// </summary>
        public bool IsBusyLoadStatus
        {
            get => _isBusyLoadStatus;
            private set
            {
                if (_isBusyLoadStatus == value) return;
                _isBusyLoadStatus = value;
                OnPropertyChanged(nameof(IsBusyLoadStatus));
            }
        }

        /// <summary>
        /// The chosen comparison period. GetConsumptionPeriods sets it to the first period it
        /// keeps, and SetPeriodCommand replaces it with the tapped entry.
        /// </summary>
        public ComparisonPeriodItemViewModel Period
        {
            get => _period;
            set
            {
                if (Equals(_period, value))
                {
                    return;
                }

                _period = value;
                OnPropertyChanged(nameof(Period));
            }
        }

        /// <summary>
        /// Starts as an empty collection. GetConsumptionPeriods clears it rather than replacing it,
        /// so the same bound instance stays in use.
        /// </summary>
        public ObservableCollection<ComparisonPeriodItemViewModel> PeriodList
        {
            get => _periodList;
            set
            {
                if (Equals(_periodList, value))
                {
                    return;
                }

                _periodList = value;
                OnPropertyChanged(nameof(PeriodList));
            }
        }
        #endregion
        
        
        // **********************************************************************************
        //
        // Functions
        //
        // **********************************************************************************
        #region Constructors

        public ConsumptionViewModel(ISmartInsightsService smartInsightsService, IConsumptionService consumptionService,
            IConsumptionElService consumptionElService, IAgreementService agreementService,
            IHomePageService homePageService)
        {
            // Bounds that hold until the first load recomputes MinimumDate: from ten years before
            // today up to today.
            MinimumDate = DateTime.Today.AddYears(-10);
            MaximumDate = DateTime.Today;
            _smartInsightsService = smartInsightsService;
            _consumptionService = consumptionService;
            _consumptionElService = consumptionElService;
            _agreementService = agreementService;
            _homePageService = homePageService;
            // All three subscriptions lead to LoadDataAsync. The subscription handler first
            // rebuilds the services, and the date handler first adopts the new date.
            SubscriptionService.CurrentSubscriptionChanged += SubscriptionService_CurrentSubscriptionChanged;
            SubscriptionService.SelectedDateChanged += SubscriptionService_SelectedDateChanged;
            _smartInsightsService.SmartInsightsChanged += SmartInsightsService_SmartInsightsChanged;
        }

        #endregion

        #region Class Functions

        /// <summary>
        /// async void because it overrides a void hook. Nothing awaits it, so the try/catch here is
        /// the only place its errors are handled, and they are shown in a dialog.
        /// </summary>
        public override async void OnInitialize()
        {
            try
            {
                base.OnInitialize();
                // The snapshot is taken before SetSelectedDate reads the same flag. The first
                // appearance then reloads only if the flag changes after initialisation.
                _previousShowForecastDate = _homePageService.ShowForecastDate;
                // Must come before SetSelectedDate, because the date choice reads IsDayMeasured
                // from the ServiceItems that this call builds.
                SetServiceType(SubscriptionService.CurrentSubscription);
                SetSelectedDate();
                await LoadDataAsync(SubscriptionService.CurrentSubscription);
            }
            catch (Exception e)
            {
                ShowExceptionDialog(e);
            }
        }

        public override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                
                // Reloads only when the flag differs from the snapshot. Trace: snapshot false and
                // flag set true elsewhere gives a reload on the current month; the snapshot then
                // becomes true and the flag is cleared. On the next appearance false differs from
                // true, so it reloads again, now choosing the date from the service items alone.
                if (_homePageService.ShowForecastDate != _previousShowForecastDate)
                {
                    SetSelectedDate();
                    await LoadDataAsync(SubscriptionService.CurrentSubscription);
                }

                _previousShowForecastDate = _homePageService.ShowForecastDate;
                // The flag is cleared after it has been read, so a request to show the forecast
                // date acts on one appearance only.
                _homePageService.ShowForecastDate = false;
            }
            catch (Exception e)
            {
                ShowExceptionDialog(e);
            }
        }

        protected override async void OnThirtyMinutesPassed()
        {
            try
            {
                base.OnThirtyMinutesPassed();
                
                // Periodic refresh that keeps the current SelectedDate and ServiceItems and does
                // not reset the selected services.
                await LoadDataAsync(SubscriptionService.CurrentSubscription);
            }
            catch (Exception e)
            {
                ShowExceptionDialog(e);
            }
        }

        private async Task SubscriptionService_CurrentSubscriptionChanged(object sender,
            SubscriptionItem e)
        {
            try
            {
                // Order: refresh the subscription-bound properties and the unseen-events counter,
                // rebuild ServiceItems for the new subscription (every service selected again),
                // then reload. SelectedDate is kept across a subscription change.
                TriggerUpdateOfSubscriptionRelatedProperties();
                
                await SetUnseenEventsCounter();

                SetServiceType(SubscriptionService.CurrentSubscription);
                
                await LoadDataAsync(SubscriptionService.CurrentSubscription);
            }
            catch (Exception exception)
            {
                ShowExceptionDialog(exception);
            }
        }

        private async void SmartInsightsService_SmartInsightsChanged(object sender, HomeProfileItem e)
        {
            try
            {
                // Errors here are printed and logged but not shown in a dialog, unlike the
                // lifecycle hooks.
                await LoadDataAsync(SubscriptionService.CurrentSubscription);
            }
            catch (Exception ex)
            {
                ex.Print();
                Logger.LogException(ex, GetType().ToString());
            }
        }

        /// <summary>
        /// Full reload. It raises the busy flags, sets MinimumDate, the step flags and the periods,
        /// loads agreements and the consent status, then branches. Without approved data, only
        /// totals load and the comparison models are reset. With it, completion decides whether
        /// comparisons, bar heights and categories load before the totals. Losing the mobile
        /// connection ends the load quietly, other errors show a dialog, and finally always clears
        /// the busy flags.
        /// </summary>
        public async Task LoadDataAsync(SubscriptionItem selectedSubscription, bool showConnectionAlert = true)
        {
            try
            {
                IsBusyLoadStatus = true;
                
                IsBusyLoadCompareForecastSimilarHomes = true;
                IsBusyLoadEnergyCategories = true;
                IsBusyLoadConsumption = true;
                IsBusyLoadHomeProfileCompletion = true;
                IsBusyLoadCompareHourAndVariablePrice = true;

                // Reset on every load, so a server failure from an earlier load is not shown again
                // unless the completion call fails again.
                SmartInsightsServerCannotBeReached = false;

                // Uses the earliest StartDate among the selected services. When ServiceItems is
                // null or empty, it falls back to ten years before now. For example, selected
                // services that start in two different months give the earlier start.
                MinimumDate = ServiceItems?.Any() == true
                    ? ServiceItems.Where(x => x.IsSelected).OrderBy(x => x.StartDate).FirstOrDefault()!.StartDate
                    : DateTime.Now.AddYears(-10);

                // Runs after MinimumDate is updated, so the step flags use the new lower bound.
                SetDateSwitchEnabled();

                // Also depends on the fresh MinimumDate, because periods that start before it are
                // left out.
                GetConsumptionPeriods();

                await LoadAgreementDataAsync(selectedSubscription, showConnectionAlert: showConnectionAlert);

                // Reads CurrentAgreements after LoadAgreementDataAsync has replaced them, so
                // future agreements are already excluded.
                HasHourAgreement = CurrentAgreements.Any(x => x.CanShowSpotPrices);

                await GetSmartInsightsStatus(selectedSubscription, false);

                // Without approved-with-data status no insight requests are made. Passing null to
                // the three builders gives empty comparison models and hides the forecast, so
                // figures from an earlier subscription or month do not stay on screen.
                if (!ApprovedSmartInsightsWithData)
                {
                    await LoadConsumptionAsync(selectedSubscription, false);

                    LoadCompareHouseHold(null);
                    LoadComparePreviousMonth(null);
                    LoadForecast(null);

                    UpdateCompareWithPreviousPeriodsVisibility();

                    return;
                }

                // Sets HasHomeProfile, which together with the approved status decides
                // ShowSmartInsights just below.
                await LoadHomeProfileCompletionAsync(selectedSubscription, false);
                
                if (ShowSmartInsights)
                {
                    await LoadCompareForecastSimilarHomeAsync(selectedSubscription, false);
                    
                    // Runs after the comparison models exist, because both calculations write bar
                    // heights into Compares and ComparesMonth.
                    CalculateCompareConsumptionBarChart();
                    CalculateCompareMonthBarChart();
                    
                    await LoadEnergyCategoriesAsync(selectedSubscription, false);
                }
                else
                {
                    // Approved with data but without a complete home profile: the comparison
                    // sections are reset as in the unapproved path, but totals are still loaded
                    // below.
                    LoadCompareHouseHold(null);
                    LoadComparePreviousMonth(null);
                    LoadForecast(null);
                    
                    UpdateCompareWithPreviousPeriodsVisibility();
                }

                // Both paths end with the totals loaded. Here they come last, after the insight
                // sections.
                await LoadConsumptionAsync(selectedSubscription, false);
            }
            catch (RequestException rex) when (rex.ErrorCode == ErrorCodeType.CommunicationError)
            {
                // No mobile connection: stop without a dialog. The finally still clears every busy
                // flag.
                return;
            }
            catch (Exception e)
            {
                ShowExceptionDialog(e);
            }
            finally
            {
                IsBusyLoadStatus = false;

                IsBusyLoadCompareForecastSimilarHomes = false;
                IsBusyLoadEnergyCategories = false;
                IsBusyLoadConsumption = false;
                IsBusyLoadCompareHourAndVariablePrice = false;
                IsBusyLoadHomeProfileCompletion = false;
            }
        }

        private async void SubscriptionService_SelectedDateChanged(object sender, DateTime e)
        {
            try
            {
                // The new date is adopted first. The reload still runs when the date equals the
                // current one, because only the setter's notifications are skipped.
                SelectedDate = e;
                await LoadDataAsync(SubscriptionService.CurrentSubscription);
            }
            catch (Exception exception)
            {
                exception.Print();
                Logger.LogException(exception, GetType().ToString());
            }
        }

        private async Task GetSmartInsightsStatus(SubscriptionItem selectedSubscription, bool showConnectionAlert)
        {
            try
            {
                // Raised again here even though LoadDataAsync already did so. This finally then
                // clears it for the rest of the load.
                IsBusyLoadStatus = true;

                var status = await this.ExecuteRequestWithTryCatch(
                    () => _smartInsightsService.GetServiceConnectStatusAsync(selectedSubscription.Services),
                    showConnectionAlert, false);

                // All four flags are cleared before the switch. A result that matches no case
                // therefore leaves every consent flag false, and LoadDataAsync treats that like
                // the unapproved state.
                ApprovedSmartInsightsWithData = false;
                ApprovedSmartInsightsWithoutData = false;
                SmartInsightsNotApproved = false;
                SmartInsightsNotAvailable = false;

                switch (status)
                {
                    case SIConnectStatusType.Approved:
                        ApprovedSmartInsightsWithData = true;
                        break;
                    case SIConnectStatusType.ApprovedNoData:
                        ApprovedSmartInsightsWithoutData = true;
                        break;
                    case SIConnectStatusType.NotApproved:
                        SmartInsightsNotApproved = true;
                        break;
                    case SIConnectStatusType.NoService:
                        SmartInsightsNotAvailable = true;
                        break;
                }
            }
            catch (RequestException rex) when (rex.ErrorCode == ErrorCodeType.CommunicationError)
            {
                return;
            }
            catch (Exception e)
            {
                ShowExceptionDialog(e);
            }
            finally
            {
                IsBusyLoadStatus = false;
            }
        }

        /// <summary>
        /// Builds the comparison periods that end last month. Trace for a current month M:
        /// lastMonth is the last day of M-1. "Förra månaden" starts on the 1st of M-1, "3 månader"
        /// on the 1st of M-3 and "6 månader" on the 1st of M-6, all ending at lastMonth. Each
        /// period is kept only if its start is not before MinimumDate. Ids are the 1-based
        /// positions in the list.
        /// </summary>
        private void GetConsumptionPeriods()
        {
            PeriodList.Clear();

            var selectedDate = DateTime.Now.AddMonths(-1);
            var lastMonth = new DateTime(selectedDate.Year, selectedDate.Month, DateTime.DaysInMonth(selectedDate.Year, selectedDate.Month));
            
            var lastMonthPeriods = new List<(string Name, int MonthsBack)>
            {
                ("Förra månaden", 0),
                ("3 månader", 2),
                ("6 månader", 5)
            };

            // Makes the first period that is kept the selected Period. If MinimumDate excludes
            // last month, the next period kept is selected. If none is kept, Period keeps its old
            // value.
            var firstMonthPeriodAdded = true;

            foreach (var period in lastMonthPeriods)
            {
                // Only the Year and Month of the shifted date are used. AddMonths clamping the
                // day, for example the 31st moved into a 30-day month, therefore has no effect on
                // the start.
                var fromDate = new DateTime(lastMonth.AddMonths(-period.MonthsBack).Year, lastMonth.AddMonths(-period.MonthsBack).Month, 1);
                if (fromDate >= MinimumDate)
                {
                    var newPeriod = new ComparisonPeriodItemViewModel
                    {
                        Id = PeriodList.Count + 1,
                        Name = period.Name,
                        FromDate = fromDate,
                        ToDate = lastMonth
                    };

                    PeriodList.Add(newPeriod);

                    if (firstMonthPeriodAdded)
                    {
                        Period = newPeriod;
                        firstMonthPeriodAdded = false;
                    }
                }
            }

            // With yearsBack at 1 this adds one entry, "1 år". It starts on the 1st of the same
            // month one year before selectedDate and ends at selectedDate itself, which is now
            // minus one month with the time of day kept.
            var yearsBack = 1;
            for (int i = 1; i <= yearsBack; i++)
            {
                var fromDate = selectedDate.AddYears(-i);
                if (fromDate >= MinimumDate)
                {
                    PeriodList.Add(new ComparisonPeriodItemViewModel
                    {
                        Id = PeriodList.Count + 1,
                        Name = $"{i} år",
                        FromDate = new DateTime(fromDate.Year, fromDate.Month, 1),
                        ToDate = selectedDate
                    });
                }
            }
        }

        /// <summary>
        /// If a cache refresh was requested and returned nothing, it tries once more without the
        /// refresh. LoadDataAsync uses the default false, so that retry does not happen from there.
        /// </summary>
        private async Task LoadAgreementDataAsync(SubscriptionItem subscriptionItem, bool requestForCacheRefresh = false, bool showConnectionAlert = true)
        {
            var agreements = await LoadAgreementsAsync(subscriptionItem.Services, requestForCacheRefresh, showConnectionAlert);

            if (agreements == null && requestForCacheRefresh)
            {
                agreements = await LoadAgreementsAsync(subscriptionItem.Services, false, showConnectionAlert);
            }

            if (agreements == null)
            {
                // No data empties the list, so agreements from an earlier subscription are not
                // shown.
                CurrentAgreements.Clear();
            }
            else
            {
                // Future agreements never reach CurrentAgreements. The explicit notification after
                // this lets bindings to the property itself re-evaluate, not only those listening
                // to the collection.
                CurrentAgreements.ReplaceRange(agreements.Where(a => !a.IsFutureAgreement));
            }

            OnPropertyChanged(nameof(CurrentAgreements));
        }

        private async Task<IList<AgreementItemViewModel>> LoadAgreementsAsync(List<ServiceItem> services, bool requestForCacheRefresh, bool showConnectionAlert)
        {
            try
            {
                var agreements = await this.ExecuteRequestWithTryCatch(
                    () => _agreementService.GetAgreementsAsync(services, requestForCacheRefresh),
                    showConnectionAlert, false);

                // A null request result is passed on as null, so the caller can tell "no data"
                // apart from an empty list.
                if (agreements == null)
                {
                    return null;
                }

                // Maps each agreement to an item view model. Renewal is split by subscription
                // type: STROM sets CanRenewAgreement and OVERSKOTTSEL sets CanRenewProdAgreement.
                // IsFurtherMoreEl needs IsFurtherMore, STROM, a NET utility and a non-blank
                // CodeKey containing "b" in either case; for example "AB12" qualifies and "A12"
                // does not. Each article value is its formatted VAT value, a space and the unit.
                return agreements == null
                    ? new List<AgreementItemViewModel>()
                    : new List<AgreementItemViewModel>
                        (agreements.Select(agreement => new AgreementItemViewModel
                        {
                            Id = agreement.AgreementId,
                            Period = agreement.DisplayPeriod,
                            Title = agreement.Title,
                            Description = agreement.Descriptions,
                            SubscrType = agreement.SubscriptionType,
                            Utility = agreement.Utility,
                            CanRenewAgreement = agreement.CanRenewAgreement &&
                                                agreement.SubscriptionType.Equals(SubscrType.EL),
                            CanRenewProdAgreement = agreement.CanRenewAgreement &&
                                                    agreement.SubscriptionType.Equals(SubscrType.PROD),
                            Icon = agreement.AgreementIconType,
                            CanShowSpotPrices = agreement.CanShowSpotPrices,
                            IsFutureAgreement = agreement.IsFutureAgreement,
                            IsFurtherMore = agreement.IsFurtherMore,
                            IsFurtherMoreEl = agreement.IsFurtherMore && agreement.SubscriptionType.Equals(SubscrType.EL) && !string.IsNullOrWhiteSpace(agreement.CodeKey) && agreement.CodeKey.ToLower().IndexOf("b") > -1 && agreement.Utility.Equals(UtilityType.EL),
                            Articles = agreement.ArticleItems == null || !agreement.ArticleItems.Any()
                                ? new ObservableCollection<ArticleItemViewModel>()
                                : new ObservableCollection<ArticleItemViewModel>(
                                    agreement.ArticleItems.Select(article => new ArticleItemViewModel
                                    {
                                        Name = article.ArticleName,
                                        Value = article.ArticleVatValueFormatted + " " + article.ArticleUnit,
                                        BoldName = article.BoldArticleName,
                                        BoldValue = article.BoldArticleValue,
                                        IsHeader = article.IsHeader,
                                        Margin = article.Margin,
                                        IsDiscount = article.IsDiscount
                                    })),
                            HasArticleItems = agreement.HasArticleItems
                        }));
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A not-responding server sets SmartInsightsServerCannotBeReached and shows a dialog. In
        /// that case and on other errors HasHomeProfile keeps its previous value.
        /// </summary>
        private async Task LoadHomeProfileCompletionAsync(SubscriptionItem selectedSubscription, bool showConnectionAlert)
        {
            try
            {
                IsBusyLoadHomeProfileCompletion = true;

                var HomeProfileCompletion = await this.ExecuteRequestWithTryCatch(
                    () => _smartInsightsService.CompletionHomeProfileAsync(selectedSubscription.Services),
                    showConnectionAlert, false);

                // The pattern fails for null, so a missing completion counts as no profile. For
                // example, 9 gives false and 10 gives true.
                if (HomeProfileCompletion is >= 10)
                {
                    HasHomeProfile = true;
                }
                else
                {
                    HasHomeProfile = false;
                }
            }
            catch (RequestException rex) when (rex.ErrorCode == ErrorCodeType.CommunicationError)
            {
                return;
            }
            catch (SmartInsightsServerNotRespondingException ex)
            {
                SmartInsightsServerCannotBeReached = true;
                ShowExceptionDialog(ex);
            }
            catch (Exception e)
            {
                ShowExceptionDialog(e);
            }
            finally
            {
                IsBusyLoadHomeProfileCompletion = false;
            }
        }

        private async Task LoadConsumptionAsync(SubscriptionItem selectedSubscription, bool showConnectionAlert)
        {
            try
            {
                IsBusyLoadConsumption = true;
                
                var tasks = new List<Task<IList<ConsumptionData>>>();

                // Evaluated lazily: the filter runs each time the service call enumerates the
                // types, against ServiceItems at that moment. Only types marked IsSelected are
                // requested.
                var serviceItemsToFetch = selectedSubscription.Services
                    .Where(x => ServiceItems
                        .Where(a => a.IsSelected)
                        .Select(b => b.ServiceType)
                        .Contains(x.ServiceType));
                
                var monthTask = this.ExecuteRequestWithTryCatch(
                    () => _consumptionService.GetServicesConsumptionsAsync(
                        selectedSubscription, PeriodType.Month, SelectedDate,
                        serviceItemsToFetch.Select(x => x.ServiceType)),
                    showConnectionAlert, false);
                tasks.Add(monthTask);

                var dayTask = this.ExecuteRequestWithTryCatch(
                    () => _consumptionService.GetServicesConsumptionsAsync(
                        selectedSubscription, PeriodType.Day, SelectedDate,
                        serviceItemsToFetch.Select(x => x.ServiceType)),
                    showConnectionAlert, false);
                tasks.Add(dayTask);

                // Both requests are in flight together. Once WhenAll returns, reading Result does
                // not block because both tasks are complete.
                await Task.WhenAll(tasks);

                // For each type the first non-comparison month entry is used. A type without an
                // entry leaves its earlier figure on screen, while an entry with a null value
                // shows "0". Values are rounded with ToRounded(0) before being turned into text.
                var el = monthTask.Result?.FirstOrDefault(x => x.ServiceType == ServiceType.El && !x.IsCompare);
                if (el is not null)
                {
                    ElConsumption = el.ConsumptionValue is null ? 0.ToString() : el.ConsumptionValue.Value.ToRounded(0).ToString();
                    ElConsumptionUnit = el.Unit;
                }

                var airHeating = monthTask.Result?.FirstOrDefault(x => x.ServiceType == ServiceType.Fjarrvarme && !x.IsCompare);
                if (airHeating is not null)
                {
                    FjarrvarmeConsumption = airHeating.ConsumptionValue is null ? 0.ToString() : airHeating.ConsumptionValue.Value.ToRounded(0).ToString();
                    FjarrvarmeConsumptionUnit = airHeating.Unit;
                }

                var prod = monthTask.Result?.FirstOrDefault(x => x.ServiceType == ServiceType.Produktion && !x.IsCompare);
                if (prod is not null)
                {
                    ElProduction = prod.ConsumptionValue is null ? 0.ToString() : prod.ConsumptionValue.Value.ToRounded(0).ToString();
                    ElProductionUnit = prod.Unit;
                }
            }
            catch (RequestException rex) when (rex.ErrorCode == ErrorCodeType.CommunicationError)
            {
                return;
            }
            catch (Exception e)
            {
                ShowExceptionDialog(e);
            }
            finally
            {
                IsBusyLoadConsumption = false;
            }
        }

        /// <summary>
        /// Categories cover the whole selected month. A SmartInsightsErrorException maps to an
        /// empty state, no mobile connection returns quietly, and any other error is rethrown to
        /// the caller.
        /// </summary>
        private async Task LoadEnergyCategoriesAsync(SubscriptionItem selectedSubscription, bool showConnectionAlert)
        {
            try
            {
                IsBusyLoadEnergyCategories = true;

                HasEnergyCategories = true;

                // The window runs from the first day of the selected month to the first day of the
                // next one.
                var fromDate = new DateTime(SelectedDate.Year, SelectedDate.Month, 1);
                var toDate = fromDate.AddMonths(1);

                var categories = await this.ExecuteRequestWithTryCatch(
                    () => _smartInsightsService.GetEnergyCategoriesAsync(
                        selectedSubscription.Services,
                        fromDate, toDate),
                    showConnectionAlert, false);
                
                // The largest raw percentage is the full-width reference for every bar. A null
                // result gives 0 here and an empty list below.
                var maxValue = categories?.Select(x => x.Percentage).DefaultIfEmpty().Max() ?? 0;
                
                var categoriesList = categories == null ? new List<EnergyCategoryItemViewModel>() :
                    new List<EnergyCategoryItemViewModel>(categories.Select(category => new EnergyCategoryItemViewModel
                    {
                        Icon = SmartInsightsIconHelper.GetEnergyCategoryIcon(category.Category),
                        Name = SmartInsightsNameHelper.GetEnergyCategoryName(category.Category),
                        Value = category.Value.ToRounded(0),
                        Percentage = category.Percentage.ToRounded(0),
                        Width = CalculateConsumptionLine(category.Percentage, maxValue)
                    }));

                // Sorted by the rounded percentage, highest first. The replacement is posted to
                // the main thread, so the collection may change after this method has returned.
                var orderedCategories = categoriesList.OrderByDescending(x => x.Percentage);
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    Categories.ReplaceRange(orderedCategories);
                });

            }
            catch (SmartInsightsErrorException se)
            {
                // Each known error code gets its own empty-state header and text. Only the
                // too-little-data case offers the read-more link.
                switch (se.ErrorCode)
                {
                    case ErrorCodeType.SmartInsightsHomeProfileIncomplete:
                        HasEnergyCategories = false;
                        EnergyCategoriesEmptyStateHeader = "Komplettera din hemprofil för att se kategorier av din elanvändning";
                        EnergyCategoriesEmptyStateText = "För att se kategorier behöver din hemprofil kompletteras.";
                        ShowEnergyCategoriesEmptyStateReadMore = false;
                        break;
                    
                    case ErrorCodeType.SmartInsightsNotEnoughData:
                        HasEnergyCategories = false;
                        EnergyCategoriesEmptyStateHeader = "För lite data";
                        EnergyCategoriesEmptyStateText = "Kategorierna uppdateras när vi har tillräckligt med data för att göra analys av din elanvändning.";
                        ShowEnergyCategoriesEmptyStateReadMore = true;
                        break;

                    default:
                        HasEnergyCategories = false;
                        EnergyCategoriesEmptyStateHeader = "Något gick fel";
                        EnergyCategoriesEmptyStateText = "Kategorier går inte att hämta just nu. Vänligen försök igen senare.";
                        ShowEnergyCategoriesEmptyStateReadMore = false;
                        break;
                }
            }
            catch (RequestException rex) when (rex.ErrorCode == ErrorCodeType.CommunicationError)
            {
                return;
            }
            catch (Exception)
            {
                // Other errors go to LoadDataAsync's catch. That catch shows a dialog, and the
                // consumption load that would follow is skipped.
                throw;
            }
            finally
            {
                IsBusyLoadEnergyCategories = false;
            }
        }

        private async Task LoadCompareHourVariableAsync(SubscriptionItem selectedSubscription, bool showConnectionAlert)
        {
            try
            {
                // Widens the chosen Period to whole months, from the 1st of FromDate's month to
                // the last day of ToDate's month.
                var fromDate = new DateTime(Period.FromDate.Year, Period.FromDate.Month, 1);
                var toDate = new DateTime(Period.ToDate.Year, Period.ToDate.Month, DateTime.DaysInMonth(Period.ToDate.Year, Period.ToDate.Month));
                
                var consumptionAndPrice = await this.ExecuteRequestWithTryCatch(
                    () => _consumptionElService.GetCompareHourVariableAsync(
                        selectedSubscription.Services, 
                        selectedSubscription?.ElAreaCode,
                        fromDate,
                        toDate),
                    showConnectionAlert, false);

                // As the home screen's hour-price widget: the share saved with hour price, green when positive.
                ShowHourCompareLabel = consumptionAndPrice?.IsSatisfied == true && consumptionAndPrice.Compare.HasValue;
                ShowCompareEmptyState = !ShowHourCompareLabel;
                if (ShowHourCompareLabel)
                {
                    CompareHour = consumptionAndPrice.Compare.Value;
                    CompareHourPiggyColor = CompareHour > 0 ? Application.Current.WidgetGreenColor() : Application.Current.PrimaryColor();
                }
                else
                {
                    CompareEmptyStateHeaderText = "Inväntar data för jämförelse.";
                    CompareEmptyStateLabelText = "Jämförelsen visas när det finns timmätt förbrukning för perioden.";
                }
            }

            catch (RequestException rex) when (rex.ErrorCode == ErrorCodeType.CommunicationError)
            {
                return;
            }
            catch (Exception e)
            {
                ShowExceptionDialog(e, true);
            }
            finally
            {
                IsBusyLoadCompareHourAndVariablePrice = false;
            }
        }

        private async Task LoadCompareForecastSimilarHomeAsync(SubscriptionItem selectedSubscription, bool showConnectionAlert)
        {
            try
            {
                IsBusyLoadCompareForecastSimilarHomes = true;

                // Same one-month window as the category request: from the first of the selected
                // month to the first of the next.
                var fromDate = new DateTime(SelectedDate.Year, SelectedDate.Month, 1);
                var toDate = fromDate.AddMonths(1);

                var consumption = await this.ExecuteRequestWithTryCatch(
                    () => _smartInsightsService.GetCompareForecastSimilarHomeAsync(
                        selectedSubscription.Services,
                        fromDate, toDate),
                    showConnectionAlert, false);
                
                // A single response feeds three builders: the similar-home comparison, the
                // previous-period comparison and the forecast.
                LoadCompareHouseHold(consumption);
                LoadComparePreviousMonth(consumption);
                LoadForecast(consumption);

                // Summary flags combine the text flags of both models. For example, a
                // previous-month text present and a household text absent gives
                // ShowComparisonTextsInSummary true and ShowSeparatorInSummary false.
                ShowComparisonTextsInSummary = ComparesMonth.HasPreviousMonthCompareText || Compares.HasHouseHoldCompareText;
                ShowSeparatorInSummary = ComparesMonth.HasPreviousMonthCompareText && Compares.HasHouseHoldCompareText;
                HasAnyPrevComparisonText = ComparesMonth.HasPreviousMonthCompareText || ComparesMonth.HasPreviousYearCompareText;
                HasBothPrevComparisonTexts = ComparesMonth.HasPreviousMonthCompareText && ComparesMonth.HasPreviousYearCompareText;
            }
            catch (RequestException rex) when (rex.ErrorCode == ErrorCodeType.CommunicationError)
            {
                return;
            }
            catch (Exception e)
            {
                // On failure only models that are still null are replaced with empty ones; models
                // from an earlier load stay. The bar-height calculations that follow in
                // LoadDataAsync then work on those models.
                Compares ??= new CompareHouseHoldItemViewModel();
                ComparesMonth ??= new ComparePreviousMonthItemViewModel();

                ShowExceptionDialog(e);
            }
            finally
            {
                IsBusyLoadCompareForecastSimilarHomes = false;
            }
        }

        /// <summary>
        /// A positive percentage gives the "higher" texts. Zero or a negative value gives the
        /// "lower" texts with the sign flipped; for example, a value rounding to -12 gives "12%
        /// lägre". When the percentage is missing, both texts stay empty and
        /// HasHouseHoldCompareText is false.
        /// </summary>
        private void LoadCompareHouseHold(CompareForecastSimilarHomeItem? consumption)
        {
            var compText = "";
            var compTextShort = "";

            if (consumption?.CurrentMonth?.CompSimilarHomesPerc != null)
            {
                if (consumption.CurrentMonth.CompSimilarHomesPerc > 0)
                {
                    compText = $"Din förbrukning är {consumption.CurrentMonth.CompSimilarHomesPerc.Value.ToRounded(0)}% högre än liknande hushåll. Kika på vad du kan påverka under \"Vad förbrukar mest?\"";
                    compTextShort = $"{consumption.CurrentMonth.CompSimilarHomesPerc.Value.ToRounded(0)}% högre";
                }
                else
                {
                    compText = $"Bra jobbat! Du förbrukade {-consumption.CurrentMonth.CompSimilarHomesPerc.Value.ToRounded(0)}% mindre än liknande hushåll.";
                    compTextShort = $"{-consumption.CurrentMonth.CompSimilarHomesPerc.Value.ToRounded(0)}% lägre";
                }
            }
            
            // Without CurrentMonth an empty model with default flags is used. Heights start as the
            // rounded values and are rescaled later by CalculateCompareConsumptionBarChart.
            var chart = consumption?.CurrentMonth == null ? new CompareHouseHoldItemViewModel() : new CompareHouseHoldItemViewModel
            {
                YourValue = consumption.CurrentMonth.Current?.Value is null
                    ? null
                    : consumption.CurrentMonth.Current.Value.Value.ToRounded(0),
                HasYourValue = consumption.CurrentMonth.Current?.Value.HasValue,
                HouseHoldValue = consumption.CurrentMonth.SimilarHomes?.Value is null
                    ? null
                    : consumption.CurrentMonth.SimilarHomes.Value.Value.ToRounded(0),
                HasHouseHoldValue = consumption.CurrentMonth.SimilarHomes?.Value.HasValue,
                YourValueHeight = consumption.CurrentMonth.Current?.Value is null
                    ? 0
                    : consumption.CurrentMonth.Current.Value.Value.ToRounded(0),
                HouseHoldValueHeight = consumption.CurrentMonth.SimilarHomes?.Value is null
                    ? 0
                    : consumption.CurrentMonth.SimilarHomes.Value.Value.ToRounded(0),
                HouseHoldCompareText = compText,
                HouseHoldCompareTextShort = compTextShort,
                HasHouseHoldCompareText = !string.IsNullOrEmpty(compText),
                SimilarHomesFilter = consumption.CurrentMonth.SimilarHomesFilter,
                HasSimilarHomesFilterText = !string.IsNullOrEmpty(consumption.CurrentMonth.SimilarHomesFilter)
            };
            Compares = chart;
        }

        private void LoadComparePreviousMonth(CompareForecastSimilarHomeItem? consumption)
        {
            // Entries are matched by exact From equality against CurrentMonth.Current.From,
            // shifted back one month or one year. An entry that is not in PrevMonths leaves its
            // value null and its Has flag false.
            var currentMonth = consumption?.PrevMonths.FirstOrDefault(x =>
                x.From.Equals(consumption?.CurrentMonth?.Current?.From));
            var prevMonth = consumption?.PrevMonths.FirstOrDefault(x =>
                x.From.Equals(consumption?.CurrentMonth?.Current?.From.AddMonths(-1)));
            var prevYear = consumption?.PrevMonths.FirstOrDefault(x =>
                x.From.Equals(consumption?.CurrentMonth?.Current?.From.AddYears(-1)));
            
            var prevMonthText = "";
            var prevYearText = "";

            // Same sign rule as the household text. For example, 8.3 gives "8% högre" if it rounds
            // to 8, and -5 gives "5% lägre".
            if (currentMonth?.CompPrevMonthPerc != null)
            {
                if (currentMonth.CompPrevMonthPerc > 0)
                {
                    prevMonthText = $"{currentMonth.CompPrevMonthPerc.Value.ToRounded(0)}% högre";
                }
                else
                {
                    prevMonthText = $"{-currentMonth.CompPrevMonthPerc.Value.ToRounded(0)}% lägre";
                }
            }

            if (currentMonth?.CompPrevYearPerc != null)
            {
                if (currentMonth.CompPrevYearPerc > 0)
                {
                    prevYearText = $"{currentMonth.CompPrevYearPerc.Value.ToRounded(0)}% högre";
                }
                else
                {
                    prevYearText = $"{-currentMonth.CompPrevYearPerc.Value.ToRounded(0)}% lägre";
                }
            }

            // The previous-year label is the month name, a space and the four-digit year. With no
            // previous-year entry, both parts are null and the label becomes a single space.
            var compareWithPreviousPeriods = consumption?.PrevMonths == null 
                ? new ComparePreviousMonthItemViewModel() 
                : new ComparePreviousMonthItemViewModel
            {
                CurrentMonth = currentMonth?.From.GetMonthName(),
                PreviousMonth = prevMonth?.From.GetMonthName(),
                PreviousYear = prevYear?.From.GetMonthName() + " " + prevYear?.From.ToString("yyyy"),
                CurrentMonthValue = currentMonth?.Value is null
                    ? null
                    : currentMonth.Value.Value.ToRounded(0),
                HasCurrentMonthValue = currentMonth?.Value.HasValue == true,
                PreviousMonthValue = prevMonth?.Value is null
                    ? null
                    : prevMonth.Value.Value.ToRounded(0),
                HasPreviousMonthValue = prevMonth?.Value.HasValue == true,
                PreviousYearValue = prevYear?.Value is null
                    ? null
                    : prevYear.Value.Value.ToRounded(0),
                HasPreviousYearValue = prevYear?.Value.HasValue == true,
                CurrentMonthHeightValue = currentMonth?.Value is null
                    ? 0
                    : currentMonth.Value.Value.ToRounded(0),
                PreviousMonthHeightValue = prevMonth?.Value is null
                    ? 0
                    : prevMonth.Value.Value.ToRounded(0),
                PreviousYearHeightValue = prevYear?.Value is null
                    ? 0
                    : prevYear.Value.Value.ToRounded(0),
                PreviousMonthCompareText = prevMonthText,
                HasPreviousMonthCompareText = !string.IsNullOrEmpty(prevMonthText),
                PreviousYearCompareText = prevYearText,
                HasPreviousYearCompareText = !string.IsNullOrEmpty(prevYearText)
            };
            ComparesMonth = compareWithPreviousPeriods;
            // Refreshes the column widths at once, so the grid matches the model just assigned.
            UpdateCompareWithPreviousPeriodsVisibility();
        }

        /// <summary>
        /// The forecast shows only when the selected date is in the current calendar month and the
        /// Forecast list holds a non-null value whose From matches the current month's start.
        /// Browsing last month hides it even when the data exists.
        /// </summary>
        private void LoadForecast(CompareForecastSimilarHomeItem? consumption)
        {
            var currMonth =
                consumption?.Forecast.FirstOrDefault(x =>
                    x.From.Equals(consumption?.CurrentMonth?.Current?.From));

            var date = DateTime.Now;
            if (SelectedDate.Year == date.Year
                && SelectedDate.Month == date.Month
                && (currMonth is {Value: not null}))
            {
                // The int cast drops any fraction, for example 412.9 becomes 412.
                Forecast = (int) currMonth.Value!;
                ShowForecast = true;
            }
            else
            {
                ShowForecast = false;
            }
        }

        /// <summary>
        /// The current-month column always keeps one star. The section is visible only when at
        /// least one earlier period has a value and ShowSmartInsights holds, so the null-load paths
        /// always hide it.
        /// </summary>
        private void UpdateCompareWithPreviousPeriodsVisibility()
        {
            PreviousMonthColumnWidth = ComparesMonth.HasPreviousMonthValue ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
            CurrentMonthColumnWidth = new GridLength(1, GridUnitType.Star);
            PreviousYearColumnWidth = ComparesMonth.HasPreviousYearValue ? new GridLength(1, GridUnitType.Star) : new GridLength(0);

            if ((ComparesMonth.HasPreviousMonthValue || ComparesMonth.HasPreviousYearValue) && ShowSmartInsights)
            {
                ShowComparisonWithPreviousMonths = true;
            }
            else
            {
                ShowComparisonWithPreviousMonths = false;
            }
        }

        private void SetSelectedDate()
        {
            try
            {
                // The current month is chosen when any service is day-measured or the forecast
                // flag is set, otherwise last month. A local-net-area subscription makes every
                // service day-measured, so it always gets the current month. The time of day is
                // kept in both cases.
                if (ServiceItems?.Any(x => x.IsDayMeasured) == true || _homePageService.ShowForecastDate)
                {
                    SelectedDate = DateTime.Now;
                }
                else
                {
                    SelectedDate = DateTime.Now.AddMonths(-1);
                }
            }
            catch (Exception e)
            {
                ShowExceptionDialog(e);
            }
        }

        /// <summary>
        /// Raised after a month step's reload and after consent is saved, so other tabs can reload
        /// for the same period.
        /// </summary>
        public event EventHandler CurrentPeriodChangedEventHandler;

        #endregion

        #region Command Functions

        public ICommand OpenEventsCommand => openEventsCommand ??= new Command(async () =>
        {
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;
            try
            {
                // Navigation is marshalled to the main thread. The gate is cleared in finally even
                // if navigation throws.
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Shell.Current.GoToAsync("Events");
                });
            }
            finally
            {
                IsCommandExecuting = false;
            }
        });

        public ICommand OpenReadMoreAboutHourPriceCommand => openReadMoreAboutHourPriceCommand ??= new Command(
            async () =>
            {
                if (IsCommandExecuting) return;
                IsCommandExecuting = true;
                try
                {
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await Shell.Current.GoToAsync("MoreAboutHourPricePage");
                    });
                }
                finally
                {
                    IsCommandExecuting = false;
                }
            });

        public ICommand OpenConsumptionCommand => openConsumptionCommand ??= new Command<object>(
            async (param) =>
            {
                if (IsCommandExecuting) return;
                // Anything other than a string is ignored before the gate is set. The string is
                // parsed as the tab index, and int.Parse throws on non-numeric text; finally still
                // clears the gate.
                if (param is not string param2)
                {
                    return;
                }
                IsCommandExecuting = true;
                try
                {
                    // The current Shell location is sent as sourcePagePath, together with
                    // SelectedDate and selectedDateSent, so the target page can start on the same
                    // month.
                    var pagePath = PathHelper.TransformAbsolutePathToRelative(Shell.Current.CurrentState.Location.OriginalString);
                    var selectedTab = int.Parse(param2);

                    var navParam = new Dictionary<string, object>
                    {
                        {"selectedTab", selectedTab},
                        {"selectedDate", SelectedDate},
                        {"selectedDateSent", true},
                        {"sourcePagePath", pagePath}
                    };
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await Shell.Current.GoToAsync("ServicesPage", navParam);
                    });
                }
                finally
                {
                    IsCommandExecuting = false;
                }
            });

        public ICommand OpenHomeProfileCommand => openHomeProfileCommand ??= new Command(async () =>
        {
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;
            try
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Shell.Current.GoToAsync("HomeProfilePage");
                });
            }
            finally
            {
                IsCommandExecuting = false;
            }
        });

        public ICommand AgreeToTermsCommand => agreeToTermsCommand ??= new Command(async () =>
        {
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;
            try
            {
                // Consent flow: only a non-null true popup result goes on to the save. A null or
                // false save result shows an alert and stops. On success the screen reloads
                // without connection alerts, and only then are other tabs and the insights service
                // told. Any exception in the save path is logged and shown as the same alert.
                var popup = new StandardPopup(
                    "Godkännande av särskilda villkor",
                    "Genom att ansluta din anläggning samtycker du till att nödvändiga personuppgifter delas och data kring din förbrukning exporteras till tredje part.\n\n" +
                    "Det görs i syftet att ge dig värdefulla insikter om din elförbrukning.\n\n" +
                    "Särskilda avtalsvillkor vid försäljning av el till konsument, punkt 6.4 tillämpas även på dessa personuppgifter.",
                    "Jag godkänner villkoren",
                    "Avbryt",
                    "", false);
                var accepted = await Application.Current.MainPage?.ShowPopupAsync(popup);
                if (accepted is not null && (bool)accepted)
                {
                    try
                    {
                        var isSaved = await this.ExecuteRequestWithTryCatch(
                            () => _smartInsightsService.SetServiceConsentviceAsync(SubscriptionService.CurrentSubscription.Services, true),
                            true, false);

                        if (isSaved is null or false)
                        {
                            ShowAlert("Något gick fel, var vänlig att testa igen senare.",
                                "Kunde inte godkänna villkor",
                                "OK");
                            return;
                        }
                        
                        await LoadDataAsync(SubscriptionService.CurrentSubscription, showConnectionAlert: false);
                        
                        // Send event for other tabs, such as insights tabs, to show data immediately when accepted from the service tab
                        CurrentPeriodChangedEventHandler?.Invoke(this, EventArgs.Empty);

                        // Send message to SmartInsights for loading data if necessary
                        _smartInsightsService.UpdateSmartInsightsData();
                    }
                    catch (Exception e)
                    {
                        Logger.LogException(e, GetType().ToString());
                        ShowAlert("Något gick fel, var vänlig att testa igen senare.", "Kunde inte godkänna villkor", "OK");
                    }
                }
            }
            finally
            {
                IsCommandExecuting = false;
            }
        });

        public ICommand ShowEnergyCategoriesInformationCommand => showEnergyCategoriesInformationCommand ??= new Command(async () =>
        {
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;
            try
            {
                // Information popup only. Its result is not used, and the gate stops a second
                // popup opening while this one is shown.
                var popup = new StandardPopup(
                    "Så räknas kategorierna ut",
                    "Våra algoritmer har fördelat din förbrukning, utifrån uppgifterna i din hemprofil och i förhållande till andra liknande hushåll. Beräkningarna baseras på din och ett stort antal andra elanvändares förbrukningsstatistik. \n\n" +
                    "Den faktiska fördelningen kan skilja sig från denna uppskattning.",
                    "Jag förstår",
                    "",
                    "", true);
                var accepted = await Application.Current.MainPage?.ShowPopupAsync(popup);
            }
            finally
            {
                IsCommandExecuting = false;
            }
        });

        public ICommand ShowNotEnoughDataCommand => showNotEnoughDataCommand ??= new Command(async () =>
        {
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;
            try
            {
                // Information popup about too little data, opened from the energy-category empty
                // state. The gate keeps it from being stacked.
                var popup = new StandardPopup(
                    "Varför ser jag ingen beräkning?",
                    "För kunder som är dygns- och timmätta behövs data för minst 25 dagar innan en analys av förbrukningen. \n\n" +
                    "För månadsmätta kunder inväntar vi förbrukningsunderlag från elnätsägaren innan analys görs. Det sker några dagar efter att månaden är slut. ",
                    "Jag förstår",
                    "", "",true);
                var accepted = await Application.Current.MainPage?.ShowPopupAsync(popup);
            }
            finally
            {
                IsCommandExecuting = false;
            }
        });

        public ICommand PreviousPeriodValueCommand => previousPeriodValueCommand ??= new Command(() =>
        {
            try
            {
                // Compared at month level. For example, with MinimumDate on the 20th of one month
                // and SelectedDate in the next month, stepping back is allowed because both sides
                // become the 1st.
                var newSelectedDate = new DateTime(SelectedDate.AddMonths(-1).Year, SelectedDate.AddMonths(-1).Month, 1);
                var newMinimumDate = new DateTime(MinimumDate.Year, MinimumDate.Month, 1);

                if (newSelectedDate < newMinimumDate) return;

                // No gate here: SelectedDate moves on every tap, and the reload is handed to
                // _debouncer instead of running inline. Rapid taps move the date several months
                // before the reload work is queued.
                SelectedDate = SelectedDate.AddMonths(-1);
                _debouncer.Debounce(async () =>
                {
                    SetServiceType(SubscriptionService.CurrentSubscription);

                    await LoadDataAsync(SubscriptionService.CurrentSubscription);
                    
                    CurrentPeriodChangedEventHandler?.Invoke(this, EventArgs.Empty);
                });
            }
            catch (Exception e)
            {
                ShowExceptionDialog(e);
            }
        });

        public ICommand NextPeriodValueCommand => nextPeriodValueCommand ??= new Command(() =>
        {
            try
            {
                // Compared at month level. For example, with SelectedDate already in MaximumDate's
                // month, the next month's 1st is later than MaximumDate's 1st and the tap is
                // ignored.
                var newSelectedDate = new DateTime(SelectedDate.AddMonths(1).Year, SelectedDate.AddMonths(1).Month, 1);
                var newMaximumDate = new DateTime(MaximumDate.Year, MaximumDate.Month, 1);

                if (newSelectedDate > newMaximumDate) return;

                // Like the backward step, the services are rebuilt and the reload runs through
                // _debouncer, then other tabs are told about the new period.
                SelectedDate = SelectedDate.AddMonths(1);
                _debouncer.Debounce(async () =>
                {
                    SetServiceType(SubscriptionService.CurrentSubscription);

                    await LoadDataAsync(SubscriptionService.CurrentSubscription);
                    
                    CurrentPeriodChangedEventHandler?.Invoke(this, EventArgs.Empty);
                });
            }
            catch (Exception e)
            {
                ShowExceptionDialog(e);
            }
        });

        public ICommand SetPeriodCommand => setPeriodCommand ??= new Command<object>(
            async (param) =>
            {
                if (IsCommandExecuting) return;
                var viewModel = param as ComparisonPeriodItemViewModel;
                if (viewModel == null)
                {
                    return;
                }
                IsCommandExecuting = true;
                try
                {
                    Period = (ComparisonPeriodItemViewModel) param;

                    // Before the 3rd of the month, any period other than last month is cut to end
                    // two months back. For example, on the 2nd of month M, "3 månader" ends on the
                    // last day of M-2; from the 3rd it ends on the last day of M-1. The change is
                    // made on the list item itself, so it stays in PeriodList until the next
                    // rebuild.
                    if (!Period.Name.Equals("Förra månaden") && DateTime.Now.Day < 3)
                    {
                        var prevPrevMonth = DateTime.Now.AddMonths(-2);
                        var toDate = new DateTime(prevPrevMonth.Year, prevPrevMonth.Month, DateTime.DaysInMonth(prevPrevMonth.Year, prevPrevMonth.Month));
                        Period.ToDate = toDate;
                    }
                    else
                    {
                        var prevMonth = DateTime.Now.AddMonths(-1);
                        var toDate = new DateTime(prevMonth.Year, prevMonth.Month, DateTime.DaysInMonth(prevMonth.Year, prevMonth.Month));
                        Period.ToDate = toDate;
                    }

                    await LoadCompareHourVariableAsync(SubscriptionService.CurrentSubscription, showConnectionAlert: true);
                }
                finally
                {
                    IsCommandExecuting = false;
                }
            });

        public ICommand OpenEnergyAdvisorCommand => openEnergyAdvisorCommand ??= new Command(async () =>
        {
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;
            try
            {
                // Passes the current Shell location as sourcePagePath, like
                // OpenConsumptionCommand, so the target page can tell where it was opened from.
                var pagePath = PathHelper.TransformAbsolutePathToRelative(Shell.Current.CurrentState.Location.OriginalString);
                var navParam = new Dictionary<string, object>
                {
                    {"sourcePagePath", pagePath}
                };
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Shell.Current.GoToAsync("EnergyAdvisorPage", navParam);
                });
            }
            finally
            {
                IsCommandExecuting = false;
            }
        });

        #endregion

        #region Private

        #region Properties

        /// <summary>
        /// One instance is shared by both month-step commands.
        /// </summary>
        private readonly Debouncer _debouncer = new Debouncer(1000);


        private string _elConsumptionUnit;
        private string _fjarrvarmeConsumption;
        private string _fjarrvarmeConsumptionUnit;
        private string _elProduction;
        private string _elProductionUnit;
        private int _forecast;
        private bool _showComparisonTextsInSummary;
        private bool _showSeparatorInSummary;
        private bool _hasAnyPrevComparisonText;
        private bool _hasBothPrevComparisonTexts;
        private MvvmHelpers.ObservableRangeCollection<EnergyCategoryItemViewModel> _categories = new();
        private CompareHouseHoldItemViewModel _compares;
        private ComparePreviousMonthItemViewModel _comparesMonth;
        private ObservableCollection<ServiceItemViewModel> _serviceItems;
        private DateTime _selectedDate;
        private Color _compareHourPiggyColor;
        private int _compareHour;
        private bool _showHourCompareLabel;
        private bool _showCompareEmptyState;
        private string _compareEmptyStateHeaderText;
        private string _compareEmptyStateLabelText;
        private bool _hasHourAgreement;
        private bool _hasElConsumption;
        private bool _hasFjarrvarme;
        private bool _hasElProduction;
        private DateTime _minimumDate;
        private DateTime _maximumDate;
        private bool _isNextDateEnabled = false;
        private bool _isPreviousDateEnabled = false;
        private bool _showForecast;
        private GridLength _previousMonthColumnWidth;
        private GridLength _currentMonthColumnWidth;
        private GridLength _previousYearColumnWidth;
        private bool _showComparisonWithPreviousMonths;
        private bool _hasEnergyCategories;
        private bool _showEnergyCategoriesEmptyStateReadMore;
        private string _energyCategoriesEmptyStateHeader;
        private string _energyCategoriesEmptyStateText;
        private bool _isBusyLoadCompareForecastSimilarHomes = false;
        private bool _isBusyLoadEnergyCategories = false;
        private bool _isBusyLoadConsumption = false;
        private bool _isBusyLoadCompareHourAndVariablePrice = false;
        private bool _isBusyLoadHomeProfileCompletion = false;
        private bool _approvedSmartInsightsWithData;
        private bool _approvedSmartInsightsWithoutData;
        private bool _smartInsightsNotApproved;
        private bool _smartInsightsNotAvailable;
        private bool _hasHomeProfile;
        private bool _smartInsightsServerCannotBeReached;
        private bool _isBusyLoadStatus;
        private ComparisonPeriodItemViewModel _period;
        private ObservableCollection<ComparisonPeriodItemViewModel> _periodList = new();

        #endregion

        #region Functions

        /// <summary>
        /// Rebuilds ServiceItems from the subscription's services, ordered by ServiceType and all
        /// selected, then sets the three Has flags from the types present. Any exception is only
        /// printed and logged, after the flags have already been reset to false.
        /// </summary>
        private void SetServiceType(SubscriptionItem selectedSubscription)
        {
            try
            {
                HasElConsumption = false;
                HasFjarrvarme = false;
                HasElProduction = false;

                // IsDayMeasured is true for every service when the subscription is not external,
                // otherwise only for hour-measured services. The true argument is passed to each
                // item; LoadDataAsync and LoadConsumptionAsync later read IsSelected from these
                // items.
                ServiceItems = new ObservableCollection<ServiceItemViewModel>(selectedSubscription.Services
                    ?.OrderBy(service => service.ServiceType)
                    .Select(service => new ServiceItemViewModel(service, true)
                    {
                        IsDayMeasured = !IsExternalSubscription || service.IsHourMeasured
                    }) ?? Enumerable.Empty<ServiceItemViewModel>());

                if (ServiceItems?.Any(x => x.ServiceType == ServiceType.El) == true)
                {
                    HasElConsumption = true;
                }

                if (ServiceItems?.Any(x => x.ServiceType == ServiceType.Fjarrvarme) == true)
                {
                    HasFjarrvarme = true;
                }

                if (ServiceItems?.Any(x => x.ServiceType == ServiceType.Produktion) == true)
                {
                    HasElProduction = true;
                }
            }
            catch (Exception e)
            {
                e.Print();
                Logger.LogException(e, GetType().ToString());
            }
        }

        private void SetDateSwitchEnabled()
        {
            // Both flags come from the IsBeforeThen extension, called with the bound and
            // SelectedDate in the order shown here.
            IsNextDateEnabled = MaximumDate.IsBeforeThen(SelectedDate, PeriodType.Day);
            IsPreviousDateEnabled = SelectedDate.IsBeforeThen(MinimumDate, PeriodType.Day);
        }

        /// <summary>
        /// Scales a bar so the largest percentage spans the screen width in device-independent
        /// units minus 160. Width is MainDisplayInfo's pixel width divided by Density. For example,
        /// on a 360-wide screen, percentages 40 and 10 with a maximum of 40 give widths 200 and 50.
        /// </summary>
        private double CalculateConsumptionLine(double percentage, double maxValue)
        {
            var displayInfo = DeviceDisplay.MainDisplayInfo;

            var calculationWithMaxValue = percentage / maxValue;

            var width = displayInfo.Width / displayInfo.Density;

            return (width - 160) * calculationWithMaxValue;
        }

        /// <summary>
        /// The larger of the two values maps to 18 percent of the screen height in
        /// device-independent units, and the other scales in proportion. A missing value counts as
        /// 0. For example, with a height of 800 and values 300 and 150, the heights are 144 and 72.
        /// </summary>
        private void CalculateCompareConsumptionBarChart()
        {
            double v1 = Compares?.YourValue != null ? Compares.YourValue.Value : 0;
            double v2 = Compares?.HouseHoldValue != null ? Compares.HouseHoldValue.Value : 0;

            double maxValue = Math.Max(v1, v2);

            double p1 = v1 / maxValue;
            double p2 = v2 / maxValue;

            var displayInfo = DeviceDisplay.MainDisplayInfo;

            var height = (displayInfo.Height / displayInfo.Density);
            var placementOnLine = height * 0.82;
            if (Compares != null)
            {
                Compares.YourValueHeight = ((( displayInfo.Height / displayInfo.Density)) - placementOnLine) * p1;
                Compares.HouseHoldValueHeight = ((( displayInfo.Height / displayInfo.Density)) - placementOnLine) * p2;
            }
        }

        /// <summary>
        /// Same scale as the household chart, applied to three bars. For example, with a height of
        /// 800 and values 200, 100 and 50, the heights are 144, 72 and 36. These heights replace
        /// the rounded values that LoadComparePreviousMonth stored first.
        /// </summary>
        private void CalculateCompareMonthBarChart()
        {
            double v1 = ComparesMonth?.CurrentMonthValue != null ? ComparesMonth.CurrentMonthValue.Value : 0;
            double v2 = ComparesMonth?.PreviousMonthValue != null ? ComparesMonth.PreviousMonthValue.Value : 0;
            double v3 = ComparesMonth?.PreviousYearValue != null ? ComparesMonth.PreviousYearValue.Value : 0;

            var maxValue1 = Math.Max(v1, v2);
            var maxValue = Math.Max(maxValue1, v3);

            double p1 = v1 / maxValue;
            double p2 = v2 / maxValue;
            double p3 = v3 / maxValue;

            var displayInfo = DeviceDisplay.MainDisplayInfo;

            var height = (displayInfo.Height / displayInfo.Density);
            var placementOnLine = height * 0.82;

            if (ComparesMonth != null)
            {
                ComparesMonth.CurrentMonthHeightValue = ((( displayInfo.Height / displayInfo.Density)) - placementOnLine) * p1;
                ComparesMonth.PreviousMonthHeightValue = ((( displayInfo.Height / displayInfo.Density)) - placementOnLine) * p2;
                ComparesMonth.PreviousYearHeightValue = ((( displayInfo.Height / displayInfo.Density)) - placementOnLine) * p3;
            }
        }

        #endregion

        #endregion
    }
}
