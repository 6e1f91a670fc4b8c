/*
 * Backs the measured values page. It holds the date, tab and period type received as Shell query
 * values and hands them back unchanged to the consumption service when the page disappears.
 * GridWidth and LabelMargin choose layout values from the platform and the selected subscription's
 * IsLocalNetArea flag. Neither layout property raises a change notification in this class, so each
 * is read from the current subscription whenever it is evaluated.
 */
using MvvmHelpers;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Maui.ViewModels
{
    /// <summary>
    /// Shell fills these three properties from the navigation query keys named here.
    /// </summary>
    [QueryProperty(nameof(SelectedDate), "selectedDate")]
    [QueryProperty(nameof(SelectedTab), "selectedTab")]
    [QueryProperty(nameof(SelectedPeriodType), "selectedPeriodType")]
    public class MeasuredValueViewModel : BaseViewModel
    {
        private readonly IConsumptionService _consumptionService;
        private DateTime _selectedDate;
        private int _selectedTab;
        private PeriodType _selectedPeriodType;

        public MeasuredValueViewModel(
           IConsumptionService consumptionService)
        {
            _consumptionService = consumptionService;
        }

        #region Property

        /// <summary>
        /// Star width: on iOS it is 14 with a local net area and 20 without; on other platforms it
        /// is 10 and 18.
        /// </summary>
        public GridLength GridWidth
        {
            get
            {
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    if (SelectedSubscription.IsLocalNetArea)
                    {
                        return new GridLength(14, GridUnitType.Star);
                    }
                    return new GridLength(20, GridUnitType.Star);
                }
                else
                {
                    if (SelectedSubscription.IsLocalNetArea)
                    {
                        return new GridLength(10, GridUnitType.Star);
                    }
                    return new GridLength(18, GridUnitType.Star);
                }
            }
        }
        /// <summary>
        /// Only the left margin varies. iOS uses 0 or 22, and other platforms use -16 or 16, with
        /// the smaller value applying when IsLocalNetArea is true. A negative value shifts the
        /// label left.
        /// </summary>
        public Thickness LabelMargin
        {
            get
            {
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    if (SelectedSubscription.IsLocalNetArea)
                    {
                        return new Thickness(0, 0, 0, 0);
                    }
                    return new Thickness(22, 0, 0, 0);
                }
                else
                {
                    if (SelectedSubscription.IsLocalNetArea)
                    {
                        return new Thickness(-16, 0, 0, 0);
                    }
                    return new Thickness(16, 0, 0, 0);
                }
            }
        }


        public DateTime SelectedDate
        {
            get => _selectedDate;
            set
            {
                if (DateTime.Equals(_selectedDate, value))
                    return;

                _selectedDate = value;
                OnPropertyChanged();
            }
        }

        public int SelectedTab
        {
            get => _selectedTab;
            set
            {
                if (_selectedTab == value)
                    return;
                _selectedTab = value;
                OnPropertyChanged();
            }
        }

        public PeriodType SelectedPeriodType
        {
            get => _selectedPeriodType;
            set
            {
                if (_selectedPeriodType == value)
                    return;
                _selectedPeriodType = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Unlike the graph settings page, this only returns the view state and requests no graph
        /// update. Errors are logged rather than shown in a dialog.
        /// </summary>
        public override void Disappearing()
        {
            try
            {
                base.Disappearing();
                _consumptionService.UpdateServicesViewModel(SelectedDate, SelectedTab, SelectedPeriodType);
            }
            catch (Exception mainException)
            {
                Logger.LogException(mainException, GetType().ToString());
            }
        }

        #endregion
    }
}
