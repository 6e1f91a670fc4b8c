/*
 * Works out the smart-insights state for the selected subscription and, when the service reports
 * Approved data, fetches consumption comparisons and a forecast and passes them to the widget
 * loaders. If the insights server is reported as not responding, it adds disabled placeholder
 * widgets to WidgetsTemp instead. The second type is the bindable state of a single home-page
 * widget. Its setters raise change notifications only when the value actually changes, and the
 * values a screen reader hears are combined into one accessibility string. LoadAllDataAsync clears
 * WidgetsTemp before it calls UpdateSmartInsights, so the placeholders added here belong to the
 * current load.
 */
using Microsoft.Maui.Graphics;
using MvvmHelpers;
using ObveDex.Core.Models.Enums;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Exceptions;
using ObveDex.Core.Models.AppItems.SmartInsightsItems;
using ObveDex.Core.Services;
using ObveDex.Maui.Controls;

namespace ObveDex.Maui.ViewModels
{
    public partial class HomePageViewModel : BaseViewModel
    {
        /// <summary>
        /// Handlers receive the index of the widget being moved and the index it should be inserted
        /// at. They return a Task, so a raiser can await them.
        /// </summary>
        public delegate Task WidgetsReorderedEventHandler(object sender, int widgetToMoveIndex, int widgetToInsertIndex);

        /// <summary>
        /// Runs in a fixed order: status, then reset and set the flags, then home-profile
        /// completion, then consumption for the viewed month, then the forecast. Each early return
        /// leaves HasSmartInsightsData false.
        /// </summary>
        async Task UpdateSmartInsights(SubscriptionItem selectedSubscription, bool showConnectionAlert)
        {
            try
            {
                // showConnectionAlert is passed through only for this first request. Every later
                // request in this method passes false.
                SmartInsightsStatus = await ExecuteRequestWithTryCatch(() => _smartInsightsService.GetServiceConnectStatusAsync(selectedSubscription.Services), showConnectionAlert, false);

                // All flags are cleared before the switch so that values from a previous load or
                // subscription do not linger. After the switch at most one status flag is true.
                ApprovedSmartInsightsWithData = false;
                ApprovedSmartInsightsWithoutData = false;
                SmartInsightsNotApproved = false;
                SmartInsightsNotAvailable = false;
                HasSmartInsightsData = false;

                SIConnectStatusType siStatus = SmartInsightsStatus;
                // A status value not listed here leaves all four status flags false, and the check
                // below then returns.
                switch (siStatus)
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

                // Only the Approved status goes on to the home-profile and consumption requests.
                // Every other status hides the home-profile prompt and stops here.
                if (!ApprovedSmartInsightsWithData)
                {
                    ShowHomeProfile = false;
                    return;
                }

                // A completion of 10 or less, for example 7, shows the home-profile prompt and
                // returns before any consumption is fetched. A value above 10, or a null result,
                // hides the prompt and goes on to load data.
                HomeProfileCompletion = await ExecuteRequestWithTryCatch(() => _smartInsightsService.CompletionHomeProfileAsync(selectedSubscription.Services), false, false);
                if (HomeProfileCompletion != null && HomeProfileCompletion <= 10)
                {
                    ShowHomeProfile = true;
                    return;
                }
                ShowHomeProfile = false;
                HasSmartInsightsData = true;

                // When no view year or month has been set, the current year and month are used, so
                // the viewed month then equals the current month.
                int viewYear = ElConsumptionViewYear.HasValue ? ElConsumptionViewYear.Value : DateTime.Now.Year;
                int viewMonth = ElConsumptionViewMonth.HasValue ? ElConsumptionViewMonth.Value : DateTime.Now.Month;

                // The range runs from the first day of the viewed month up to the first day of the
                // next month. AddMonths rolls over the year, so month 12 ends on the first day of
                // month 1 of the following year.
                DateTime viewFromDate = new DateTime(viewYear, viewMonth, 1);
                DateTime viewToDate = viewFromDate.AddMonths(1);

                // The current month is computed separately because the forecast always concerns
                // the present month, even when an earlier month is being viewed.
                int currentYear = DateTime.Now.Year;
                int currentMonth = DateTime.Now.Month;

                DateTime currentFromDate = new DateTime(currentYear, currentMonth, 1);
                DateTime currentToDate = currentFromDate.AddMonths(1);
                // A single request for the viewed month feeds both the previous-month widget and
                // the household comparison widget.
                var compareForecastSimilarHomeItem = await ExecuteRequestWithTryCatch(() => _smartInsightsService.GetCompareForecastSimilarHomeAsync(selectedSubscription.Services, viewFromDate, viewToDate), false, false);
                CompareForecastSimilarHomeItem consumptionStatistics = compareForecastSimilarHomeItem;
                LoadComparePreviousMonthWidget(selectedSubscription, consumptionStatistics);
                LoadCompareHouseHoldWidget(selectedSubscription, consumptionStatistics);

                // When the viewed month is not the current one, the forecast must come from a
                // second request for the current month.
                if (viewFromDate != currentFromDate)
                {
                    CompareForecastSimilarHomeItem consumptionForForecast = await ExecuteRequestWithTryCatch(() => _smartInsightsService.GetCompareForecastSimilarHomeAsync(selectedSubscription.Services, currentFromDate, currentToDate), false, false);
                    // Looks for a forecast entry that has a value and whose From lies between two
                    // days before now and one day after now. A match shows that the current-month
                    // response really has a forecast near today.
                    ConsumptionValueItem consumptionValueItem = consumptionForForecast?.Forecast?.FirstOrDefault(consVal => (consVal.From <= DateTime.Now && consVal.From >= DateTime.Now.AddDays(-2) && consVal.Value is not null) || (consVal.From >= DateTime.Now && consVal.From <= DateTime.Now.AddDays(1) && consVal.Value is not null));
                    if (consumptionValueItem?.Value is not null)
                    {
                        LoadForecastWidget(selectedSubscription, consumptionForForecast);
                    }
                    else
                    {
                        // If there is no usable forecast near now, the viewed month's statistics
                        // are used for the forecast widget instead.
                        LoadForecastWidget(selectedSubscription, consumptionStatistics);
                    }

                }
                else
                {
                    LoadForecastWidget(selectedSubscription, consumptionStatistics);
                }
            }
            catch (SmartInsightsServerNotRespondingException)
            {
                // For each of the three smart-insights widgets whose id is not contained in
                // WidgetSettings, a disabled placeholder is added. It has an empty value,
                // ShowValue set to false, the disabled color for icon and label, and a fixed
                // service-down text.
                if (!WidgetSettings.Contains("forecastwidget"))
                {
                    WidgetsTemp.Add(new WidgetItemViewModel
                    {
                        Id = "forecastwidget",
                        GroupId = selectedSubscription.GroupId,
                        Value = "",
                        Unit = "",
                        Icon = Application.Current.Resources["CrystalBallIcon"].ToString(),
                        Color = Application.Current.DisabledColor(),
                        LabelTextColor = Application.Current.DisabledColor(),
                        Text = "Tjänsten är nere",
                        ShowValue = false,
                        IsVisible = true
                    });
                }
                // Same placeholder for the similar-homes widget, with its own icon resource.
                if (!WidgetSettings.Contains("similarhomeswidget"))
                {
                    WidgetsTemp.Add(new WidgetItemViewModel
                    {
                        Id = "similarhomeswidget",
                        GroupId = selectedSubscription.GroupId,
                        Value = "",
                        Unit = "",
                        Icon = Application.Current.Resources["House-buildingIcon"].ToString(),
                        Color = Application.Current.DisabledColor(),
                        LabelTextColor = Application.Current.DisabledColor(),
                        Text = "Tjänsten är nere",
                        ShowValue = false,
                        IsVisible = true
                    });
                }
                // Same placeholder for the previous-months widget, with the calendar icon
                // resource.
                if (!WidgetSettings.Contains("previousmonthswidget"))
                {
                    WidgetsTemp.Add(new WidgetItemViewModel
                    {
                        Id = "previousmonthswidget",
                        GroupId = selectedSubscription.GroupId,
                        Value = "",
                        Unit = "",
                        Icon = Application.Current.Resources["CalendarWidgetIcon"].ToString(),
                        Color = Application.Current.DisabledColor(),
                        LabelTextColor = Application.Current.DisabledColor(),
                        Text = "Tjänsten är nere",
                        ShowValue = false,
                        IsVisible = true
                    });
                }
            }
            catch (Exception Ex)
            {
                // Any other failure is only logged with the class name. Flags set before the
                // failure keep their values, and no placeholder widgets are added.
                Exception Exception = Ex;
                Logger.LogException(Exception, GetType()?.Name);
            }


        }
    }

    /// <summary>
    /// Every property follows one pattern: compare with the stored value, return if equal,
    /// otherwise store it and raise OnPropertyChanged. This avoids redundant UI updates when
    /// loaders assign the same values again.
    /// </summary>
    public class WidgetItemViewModel : BaseViewModel
    {
        private string _id;
        private string _groupId;
        private bool _IsLoading;
        private string _value;
        private bool _showValue;
        private string _unit;
        private string _Text;
        private string _icon;
        private string _logo;
        private string _chargingStatusValue;
        /// <summary>
        /// Charging status and logo start hidden, so only widgets that opt in show them.
        /// </summary>
        private bool _showChargingStatus = false;
        private bool _showLogo = false;
        private Color _color;
        private Color _chargingBoxTextColor;
        private Color _labelTextColor;
        private bool _isVisible;
        private object _object;
        private PageName _pageName;

        public string Id
        {
            get => _id;
            set
            {
                // Ordinal comparison means ids that differ only in case count as different, and
                // null equals null, so assigning null twice raises no notification.
                if (string.Equals(_id, value, StringComparison.Ordinal))
                    return;

                _id = value;
                OnPropertyChanged();
            }
        }
        public string GroupId
        {
            get => _groupId;
            set
            {
                if (string.Equals(_groupId, value, StringComparison.Ordinal))
                    return;

                _groupId = value;
                OnPropertyChanged();
            }
        }


        public bool IsLoading
        {
            get => _IsLoading;
            set
            {
                if (_IsLoading == value)
                    return;

                _IsLoading = value;
                OnPropertyChanged();
            }
        }

        public string Value
        {
            get => _value;
            set
            {
                if (string.Equals(_value, value, StringComparison.Ordinal))
                    return;

                _value = value;
                // WidgetNameAccessibility has no backing field and is built from Value, Unit, Text
                // and PageName. Each of those setters therefore also announces it, or the
                // accessibility text would go stale.
                OnPropertyChanged(nameof(WidgetNameAccessibility));
                OnPropertyChanged();
            }
        }
        public bool ShowValue
        {
            get => _showValue;
            set
            {
                if (_showValue == value)
                    return;

                _showValue = value;
                OnPropertyChanged();
            }
        }

        public string Unit
        {
            get => _unit;
            set
            {
                if (string.Equals(_unit, value, StringComparison.Ordinal))
                    return;

                _unit = value;
                OnPropertyChanged(nameof(WidgetNameAccessibility));
                OnPropertyChanged();
            }
        }

        public string Text
        {
            get => _Text;
            set
            {
                if (string.Equals(_Text, value, StringComparison.Ordinal))
                    return;

                _Text = value;
                OnPropertyChanged(nameof(WidgetNameAccessibility));
                OnPropertyChanged();
            }
        }
        public string Icon
        {
            get => _icon;
            set
            {
                if (string.Equals(_icon, value, StringComparison.Ordinal))
                    return;

                _icon = value;
                OnPropertyChanged();
            }
        }

        public string Logo
        {
            get => _logo;
            set
            {
                if (string.Equals(_logo, value, StringComparison.Ordinal))
                    return;

                _logo = value;
                OnPropertyChanged();
            }

        }
        public string ChargingStatusValue
        {
            get => _chargingStatusValue;
            set
            {
                if (string.Equals(_chargingStatusValue, value, StringComparison.Ordinal))
                    return;

                _chargingStatusValue = value;
                OnPropertyChanged();
            }
        }
        public bool ShowChargingStatus
        {
            get => _showChargingStatus;
            set
            {
                if (_showChargingStatus == value)
                    return;

                _showChargingStatus = value;
                OnPropertyChanged();
            }
        }
        public bool ShowLogo
        {
            get => _showLogo;
            set
            {
                if (_showLogo == value)
                    return;

                _showLogo = value;
                OnPropertyChanged();
            }

        }

        public Color Color
        {
            get => _color;
            set
            {
                // The static Equals handles a null on either side, so moving from null to null
                // raises nothing, while any new Color instance that is not equal raises a
                // notification.
                if (Equals(_color, value))
                    return;

                _color = value;
                OnPropertyChanged();
            }
        }

        public Color ChargingBoxTextColor
        {
            get => _chargingBoxTextColor;
            set
            {
                if (Equals(_chargingBoxTextColor, value))
                    return;

                _chargingBoxTextColor = value;
                OnPropertyChanged();
            }
        }

        public Color LabelTextColor
        {
            get => _labelTextColor;
            set
            {
                if (Equals(_labelTextColor, value))
                    return;

                _labelTextColor = value;
                OnPropertyChanged();
            }
        }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible == value)
                    return;

                _isVisible = value;
                OnPropertyChanged();
            }
        }

        public object Object
        {
            get => _object;
            set
            {
                // Object is an untyped payload compared with Equals, so a reference type without
                // value equality raises a notification on every new instance.
                if (Equals(_object, value))
                    return;

                _object = value;
                OnPropertyChanged();
            }
        }

        public PageName PageName
        {
            get => _pageName;
            set
            {
                // PageName is an enum, so == compares the values directly.
                if (_pageName == value)
                    return;

                _pageName = value;
                OnPropertyChanged(nameof(WidgetNameAccessibility));
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Computed on every read: for example Value "12", Unit "kr" and Text "Faktura" give "12 kr
        /// Faktura" followed by the page name and a fixed suffix. An empty Value and Unit leave
        /// leading spaces.
        /// </summary>
        public string WidgetNameAccessibility
        {
            get
            {
                return $"{Value} {Unit} {Text} {PageName.GetString()}. Knapp. Öppnas i ny vy";
            }
        }
    }
}
