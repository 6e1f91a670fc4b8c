/*
 * Builds the home page's widget list for one subscription and reacts to tapped notifications.
 * CreateLoadingWidgets fills InitWidgets and Widgets with loading placeholders, in the server's
 * saved order or a default one. Loaders such as LoadSmartControlDataAsync and LoadForecastWidget
 * add finished widgets to the shared WidgetsTemp list. GetSubscriptionWidgets swaps each
 * placeholder for the finished widget with the same id and group, and OrderWidgets sorts Widgets
 * by the saved order. SetServiceType has to run before CreateLoadingWidgets, because the
 * placeholders depend on the service flags it sets.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls;
using MvvmHelpers.Commands;
using ObveDex.Core;
using ObveDex.Core.Exceptions;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.AppItems.SmartControlItems;
using ObveDex.Core.Models.AppItems.SmartInsightsItems;
using ObveDex.Core.Models.Enums;
using ObveDex.Core.Services;
using ObveDex.Maui.Helpers;

namespace ObveDex.Maui.ViewModels
{
    public partial class HomePageViewModel : BaseViewModel
    {
        /// <summary>
        /// Takes the WidgetsTemp widgets for this subscription's GroupId and merges them into the
        /// placeholder layout from InitWidgets. For example, InitWidgets [spotprice, consumption]
        /// with loaded [consumption, forecast] gives [spotprice placeholder, loaded consumption,
        /// forecast].
        /// </summary>
        private void GetSubscriptionWidgets(SubscriptionItem selectedSubscription)
        {
            var subscriptionId = selectedSubscription.GroupId;
            var widgets = WidgetsTemp.Where(widget => widget.GroupId == subscriptionId);

            // DistinctBy keeps the first widget seen for each id, so if the same id was added
            // twice, only its first version is shown.
            var firstKnWidgets = widgets.DistinctBy(x => x.Id).ToList();

            var updatedWidgets = new List<WidgetItemViewModel>();

            // With no placeholders recorded, the loaded widgets are shown in the order they were
            // added.
            if (InitWidgets.Any())
            {
                // Check if the user updated something.  
                foreach (var widget in InitWidgets)
                {
                    // Matches on both id and group. With no match the placeholder stays, so a
                    // widget whose data never arrived keeps its loading state.
                    var userWidget = firstKnWidgets.FirstOrDefault(x => x.Id == widget.Id && x.GroupId == widget.GroupId);

                    if (userWidget != null)
                    {
                        updatedWidgets.Add(userWidget);
                    }
                    else
                    {
                        updatedWidgets.Add(widget);
                    }
                }

                // Add new widgets
                var updatedwidgetList = updatedWidgets.Union(firstKnWidgets).ToList();
                // Union keeps the first list's order and then appends loaded widgets not yet
                // taken. A matched widget is the same object in both lists, so it appears once.
                Widgets.ReplaceRange(updatedwidgetList);
            }
            else
            {
                // Add new widgets
                Widgets.ReplaceRange(firstKnWidgets);
            }
        }

        /// <summary>
        /// Sorts Widgets by the saved order for the group: ids in the saved list come first in that
        /// list's order, and the rest follow in their current order. For example, Widgets [a, b, c]
        /// with saved [c, x, a] gives [c, a, b], and the unknown id x is ignored.
        /// </summary>
        private async Task OrderWidgets(SubscriptionItem selectedSubscription)
        {
            try
            {
                var orderList = await ExecuteRequestWithTryCatch(() => _homePageService.GetWidgetOrderSettings(selectedSubscription.GroupId), false, false);
                // A null order list leaves Widgets unchanged.
                if (orderList != null)
                {
                    // Identify widget ids present in both widgets and orderList
                    var commonIds = Widgets.Select(widget => widget.Id).Intersect(orderList).ToList();

                    // Retrieve and sort widgets based on common ids and their respective positions in orderList
                    var sortedWidgets = Widgets.Where(widget => commonIds.Contains(widget.Id))
                                               .OrderBy(widget => orderList.IndexOf(widget.Id))
                                               .ToList();

                    // Add widgets that don't exist in the orderList, preserving their original order
                    sortedWidgets.AddRange(Widgets.Where(widget => !commonIds.Contains(widget.Id)));

                    Widgets.ReplaceRange(sortedWidgets);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds one loading placeholder per id in the order list, skipping ids listed in
        /// WidgetSettings. It stores the same list in InitWidgets and Widgets so that
        /// GetSubscriptionWidgets can later replace each one in place.
        /// </summary>
        private async Task CreateLoadingWidgets(SubscriptionItem selectedSubscription)
        {
            try
            {
                var orderList = await ExecuteRequestWithTryCatch(() => _homePageService.GetWidgetOrderSettings(selectedSubscription.GroupId), false, false);
                // Without a saved order, the default is the spot price widget, then one widget per
                // service type the subscription has, then invoices. For example, El and production
                // but no Fjarrvarme gives spotpricewidget, consumptionwidget, productionwidget,
                // invoiceswidget.
                if (orderList == null)
                {
                    orderList = new List<string>();
                    orderList.Add("spotpricewidget");

                    if (HasElConsumption)
                        orderList.Add("consumptionwidget");

                    if (HasFjarrvarme)
                        orderList.Add("fjarrvarmewidget");

                    if (HasElProduction)
                        orderList.Add("productionwidget");

                    orderList.Add("invoiceswidget");
                }


                var widgets = new List<WidgetItemViewModel>();
                foreach (var id in orderList)
                {
                    // Ids in WidgetSettings get no placeholder.
                    if (!WidgetSettings.Contains(id))
                    {

                        // The service flag is checked again because a saved order is not built
                        // from these flags. Without the flag the id is dropped, and continue keeps
                        // it from reaching the generic add below.
                        if (id.Equals("consumptionwidget"))
                        {
                            if (HasElConsumption)
                            {
                                widgets.Add(new WidgetItemViewModel()
                                {
                                    Id = id,
                                    GroupId = selectedSubscription.GroupId,
                                    IsLoading = true
                                });
                            }

                            continue;
                        }

                        if (id.Equals("fjarrvarmewidget"))
                        {
                            if (HasFjarrvarme)
                            {
                                widgets.Add(new WidgetItemViewModel()
                                {
                                    Id = id,
                                    GroupId = selectedSubscription.GroupId,
                                    IsLoading = true
                                });
                            }

                            continue;
                        }

                        if (id.Equals("productionwidget"))
                        {
                            if (HasElProduction)
                            {
                                widgets.Add(new WidgetItemViewModel()
                                {
                                    Id = id,
                                    GroupId = selectedSubscription.GroupId,
                                    IsLoading = true
                                });
                            }

                            continue;
                        }

                        // Any id not matched above gets a generic placeholder.
                        widgets.Add(new WidgetItemViewModel()
                        {
                            Id = id,
                            GroupId = selectedSubscription.GroupId,
                            IsLoading = true
                        });
                    }
                }

                // InitWidgets and Widgets receive the same placeholder objects, and each
                // ReplaceRange swaps the whole contents.
                InitWidgets.ReplaceRange(widgets);
                Widgets.ReplaceRange(widgets);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Rebuilds ServiceItems from the subscription's services, ordered by ServiceType, and
        /// derives the three service flags from them. A null service list yields an empty
        /// collection with all flags false.
        /// </summary>
        private void SetServiceType(SubscriptionItem selectedSubscription)
        {
            try
            {
                // The flags are cleared first so a subscription switch cannot keep a flag from the
                // previous subscription.
                HasElConsumption = false;
                HasFjarrvarme = false;
                HasElProduction = false;
                // IsDayMeasured is true for every service of a non-external subscription, and
                // otherwise only where the service is hour-measured.
                ServiceItems = new ObservableCollection<ServiceItemViewModel>(selectedSubscription.Services?
                                                                      .OrderBy(service => service.ServiceType)
                                                                      .Select(service => new ServiceItemViewModel(service, true)
                                                                      {
                                                                          IsDayMeasured = !IsExternalSubscription || service.IsHourMeasured
                                                                      }) ?? Enumerable.Empty<ServiceItemViewModel>());

                // A flag turns true when any service has its type.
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
            catch (Exception ex)
            {
                // Errors are printed and logged, leaving the flags as they stood when the error
                // occurred.
                ex.Print();
                Logger.LogException(ex, GetType().ToString());
            }
        }

        /// <summary>
        /// Registers this view model for both notification message types with the weak-reference
        /// messenger. Registering the same recipient twice for one message type throws, and the
        /// catch logs that.
        /// </summary>
        public void SubscribeToNotifications()
        {
            try
            {
                WeakReferenceMessenger.Default.Register<MonitorNotificationMessage>(this, HandleNotificationEvent);
                WeakReferenceMessenger.Default.Register<OperatingInfoNotificationMessage>(this, HandleNotificationEvent);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, GetType().ToString());
            }
        }

        /// <summary>
        /// Removes both registrations, so a later SubscribeToNotifications can register again
        /// without throwing.
        /// </summary>
        public void UnsubscribeToNotifications()
        {
            try
            {
                WeakReferenceMessenger.Default.Unregister<MonitorNotificationMessage>(this);
                WeakReferenceMessenger.Default.Unregister<OperatingInfoNotificationMessage>(this);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, GetType().ToString());
            }
        }

        /// <summary>
        /// async void because the messenger handler must return void. The awaited method catches
        /// and logs its own exceptions.
        /// </summary>
        private async void HandleNotificationEvent(object recipient, MonitorNotificationMessage message)
        {
            await UpdateMonitorEventsOnNotificationTap(message.Value);
        }

        private async void HandleNotificationEvent(object recipient, OperatingInfoNotificationMessage message)
        {
            await UpdateOperatingInfoEventsOnNotificationTap(message.Value);
        }

        /// <summary>
        /// Acts only when a tap is recorded in Preferences with the matching message type. It then
        /// switches to the subscription that has a service with the given subscription number.
        /// </summary>
        private async Task UpdateMonitorEventsOnNotificationTap(string id)
        {
            try
            {
                // Each key is checked for both presence and value, and a missing key stops the
                // handler.
                if (Preferences.Default.ContainsKey("notificationTapped")
                && Preferences.Default.Get("notificationTapped", false)
                && Preferences.Default.ContainsKey("messageType")
                && Preferences.Default.Get("messageType", "").Equals("Bevakning"))
                {
                    // Both keys are removed before the await, so a tap is handled once, and they
                    // are removed even when no subscription matches.
                    Preferences.Default.Remove("messageType");
                    Preferences.Default.Remove("notificationTapped");

                    var subscriptions = await SubscriptionService.GetSubscriptionsAsync();

                    // Picks the first subscription with any service whose SubscriptionNr equals
                    // id. With no match, the current subscription stays.
                    var subscription = subscriptions?.FirstOrDefault(x =>
                                            x.Services.Any(a =>
                                                a.SubscriptionNr.Equals(id)));

                    if (subscription != null)
                    {
                        SubscriptionService.SetCurrentSubscription(subscription);
                        TriggerUpdateOfSubscriptionRelatedProperties();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Print();
                Logger.LogException(ex, GetType()?.ToString());
            }
        }

        /// <summary>
        /// Same tap check for operating-information messages. The target is the current
        /// subscription, or the first one when the current is EmptySubscription.
        /// </summary>
        private async Task UpdateOperatingInfoEventsOnNotificationTap(string id)
        {
            try
            {

                if (Preferences.Default.ContainsKey("notificationTapped")
                && Preferences.Default.Get("notificationTapped", false)
                && Preferences.Default.ContainsKey("messageType")
                && Preferences.Default.Get("messageType", "").Equals("Driftmeddelanden"))
                {
                    Preferences.Default.Remove("messageType");
                    Preferences.Default.Remove("notificationTapped");

                    var subscriptions = await SubscriptionService.GetSubscriptionsAsync();

                    // An existing current subscription is set again, which still triggers the
                    // property refresh below.
                    var subscription = SubscriptionService.CurrentSubscription != SubscriptionService.EmptySubscription
                                          ? SubscriptionService.CurrentSubscription
                                          : subscriptions?.FirstOrDefault();

                    // Switching is skipped only when the chosen subscription is EmptySubscription.
                    if (subscription != SubscriptionService.EmptySubscription)
                    {
                        SubscriptionService.SetCurrentSubscription(subscription);
                        TriggerUpdateOfSubscriptionRelatedProperties();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Print();
                Logger.LogException(ex, GetType()?.ToString());
            }
        }

        /// <summary>
        /// Picks the greeting by local time of day: before 10:00 is morning, 10:00 to 17:59 is day,
        /// and 18:00 or later is evening. 10:00 itself counts as day because the checks use &lt;.
        /// </summary>
        private void CalculateGreatingPhrase()
        {
            var morningTime = new TimeSpan(10, 0, 0);
            var nightTime = new TimeSpan(18, 0, 0);

            var timeNow = DateTime.Now.TimeOfDay;

            if (timeNow < morningTime)
            {
                GreetingPhrase = Resources.Strings.Home_Good_Morning;

            }
            else if (timeNow < nightTime)
            {
                GreetingPhrase = Resources.Strings.Home_Good_Day;
            }
            else
            {
                GreetingPhrase = Resources.Strings.Home_Good_Evening;
            }
        }

        /// <summary>
        /// Shows or hides the smart control section from the connect status. When shown, it loads
        /// devices and adds up to two widgets per device to WidgetsTemp: a status widget and, with
        /// an hour agreement, a savings widget.
        /// </summary>
        private async Task LoadSmartControlDataAsync(SubscriptionItem selectedSubscription, bool showConnectionAlert)
        {
            try
            {
                var status = await ExecuteRequestWithTryCatch(() => _smartControlService.GetServiceConnectStatusAsync(selectedSubscription.Services), showConnectionAlert, false);

                IsSmartControlVisible = status != SIConnectStatusType.NoService;

                if (IsSmartControlVisible)
                {
                    // Devices are loaded with the connection alert off, whatever
                    // showConnectionAlert says.
                    var devices = await LoadSmartControlDevicesAsync(selectedSubscription, false);

                    CurrentSmartControlDevices.ReplaceRange(devices);
                    // ReplaceRange changes the contents, and the explicit notification also
                    // refreshes bindings to the property itself.
                    OnPropertyChanged(nameof(CurrentSmartControlDevices));
                    HasSmartControlDevices = CurrentSmartControlDevices.Any();

                    if (CurrentSmartControlDevices?.Any() == true)
                    {
                        foreach (var device in CurrentSmartControlDevices)
                        {
                            DeviceCostAndSavingsItem result;

                            // Cars get a widget showing battery charge percentage with a battery
                            // icon; other devices get a charging-status widget with the device
                            // logo.
                            if (device.ProductType == ProductType.Car)
                            {
                                if (!WidgetSettings.Contains(device.DeviceId + "widget"))
                                {
                                    WidgetsTemp.Add(new WidgetItemViewModel()
                                    {
                                        Id = device.DeviceId + "widget",
                                        GroupId = selectedSubscription.GroupId,
                                        Value = device.Measurements.StateOfChargePercentage.ToString(),
                                        Unit = "%",
                                        Icon = WidgetHelper.GetSmartControlBatteryIcon(device),
                                        Color = WidgetHelper.GetSmartControlColor(device),
                                        LabelTextColor = Microsoft.Maui.Controls.Application.Current.TextColor(),
                                        Text = device.Name,
                                        ShowValue = true,
                                        IsVisible = true,
                                        Object = device,
                                        PageName = PageName.SmartControlPage
                                    });
                                }
                            }
                            else
                            {
                                if (!WidgetSettings.Contains(device.DeviceId + "widget"))
                                {
                                    WidgetsTemp.Add(new WidgetItemViewModel()
                                    {
                                        Id = device.DeviceId + "widget",
                                        GroupId = selectedSubscription.GroupId,
                                        ChargingStatusValue = device.Measurements.ChargingInformationWidget,
                                        ChargingBoxTextColor = WidgetHelper.GetChargingBoxTextColor(device),
                                        Logo = device.LogoUrl,
                                        ShowChargingStatus = true,
                                        ShowLogo = true,
                                        Color = Microsoft.Maui.Controls.Application.Current.PrimaryColor(),
                                        LabelTextColor = Microsoft.Maui.Controls.Application.Current.TextColor(),
                                        ShowValue = true,
                                        IsVisible = true,
                                        Object = device,
                                        PageName = PageName.SmartControlPage
                                    });
                                }
                            }

                            // Cost and savings cover the current month, from its first day up to
                            // now.
                            var fromDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                            var toDate = DateTime.Now;

                            result = await ExecuteRequestWithTryCatch(() => _smartControlService.GetDeviceCostAndSavingsAsync(MapToDeviceItem(device), fromDate, toDate), showConnectionAlert, false);

                            // Percent saved compares the cost with smart control against the cost
                            // without it (cost plus savings). For example, cost 80.4 and savings
                            // 19.8 round to 80 and 100, giving (1 - 80/100) * 100 = 20. Math.Round
                            // rounds halves to even, and a total of zero or less gives 0.
                            var deviceCostWithSmartControl = Math.Round(result.Cost);
                            var deviceCostWithoutSmartControl = Math.Round(result.Cost + result.Savings);

                            var total = deviceCostWithoutSmartControl;
                            var percentageSaved = total > 0 ? Math.Round((1 - deviceCostWithSmartControl / total) * 100) : 0;

                            // The savings widget needs an id not in WidgetSettings and an hour
                            // agreement. It is green only when the percentage is above zero.
                            if (!WidgetSettings.Contains(device.DeviceId + "savingswidget"))
                            {
                                if (HasHourAgreement)
                                {
                                    WidgetsTemp.Add(new WidgetItemViewModel()
                                    {
                                        Id = device.DeviceId + "savingswidget",
                                        GroupId = selectedSubscription.GroupId,
                                        Value = percentageSaved.ToString(),
                                        Unit = "%",
                                        Icon = Microsoft.Maui.Controls.Application.Current.Resources["PiggyBankIcon"].ToString(),
                                        Color = percentageSaved > 0 ? Microsoft.Maui.Controls.Application.Current.WidgetGreenColor() : Microsoft.Maui.Controls.Application.Current.PrimaryColor(),
                                        LabelTextColor = Microsoft.Maui.Controls.Application.Current.TextColor(),
                                        Text = device.Name,
                                        ShowValue = true,
                                        IsVisible = true,
                                        Object = device,
                                        PageName = PageName.SmartControlPage
                                    });
                                }
                            }
                        }
                    }

                }
            }
            catch (SmartControlServerNotRespondingException)
            {

                // When the smart control server does not respond, a disabled widget pointing to
                // the error page is added. Widgets added before the exception stay in WidgetsTemp.
                WidgetsTemp.Add(new WidgetItemViewModel()
                {
                    GroupId = selectedSubscription.GroupId,
                    Value = "",
                    Unit = "",
                    Icon = Microsoft.Maui.Controls.Application.Current.Resources["SlashBatteryIcon"].ToString(),
                    Color = Microsoft.Maui.Controls.Application.Current.DisabledColor(),
                    LabelTextColor = Microsoft.Maui.Controls.Application.Current.DisabledColor(),
                    Text = "Har ingen koppling.",
                    ShowValue = false,
                    IsVisible = true,
                    PageName = PageName.Error
                });
            }
            catch (Exception ex)
            {
                // Any other exception is only logged, so no error widget appears.
                Logger.LogException(ex, GetType()?.Name);
            }
        }

        /// <summary>
        /// Adds the forecast widget, whose value is the forecast entry with a From matching the
        /// current month's From. Without such an entry or value, a disabled placeholder with the
        /// same id is added.
        /// </summary>
        private void LoadForecastWidget(SubscriptionItem selectedSubscription, CompareForecastSimilarHomeItem consumption)
        {
            // A missing consumption, forecast list or current month yields null here rather than
            // an exception.
            var forecastValue = consumption?.Forecast?.FirstOrDefault(x => x.From.Equals(consumption?.CurrentMonth?.Current?.From))?.Value;

            if (forecastValue != null && forecastValue.HasValue)
            {
                // The cast truncates toward zero, so 123.9 kWh shows as 123.
                var forecastRounded = (int)forecastValue.Value;

                if (!WidgetSettings.Contains("forecastwidget"))
                {
                    WidgetsTemp.Add(new WidgetItemViewModel()
                    {
                        Id = "forecastwidget",
                        GroupId = selectedSubscription.GroupId,
                        Value = forecastRounded.ToString(),
                        Unit = "kWh",
                        Icon = Microsoft.Maui.Controls.Application.Current.Resources["CrystalBallIcon"].ToString(),
                        Color = Microsoft.Maui.Controls.Application.Current.PrimaryColor(),
                        LabelTextColor = Microsoft.Maui.Controls.Application.Current.TextColor(),
                        Text = "Prognos",
                        ShowValue = true,
                        IsVisible = true,
                        PageName = PageName.ConsumptionPage
                    });
                }
            }
            else
            {
                // The placeholder has no value and uses disabled colors, under the same
                // forecastwidget id.
                if (!WidgetSettings.Contains("forecastwidget"))
                {
                    WidgetsTemp.Add(new WidgetItemViewModel()
                    {
                        Id = "forecastwidget",
                        GroupId = selectedSubscription.GroupId,
                        Value = "",
                        Unit = "",
                        Icon = Microsoft.Maui.Controls.Application.Current.Resources["CrystalBallIcon"].ToString(),
                        Color = Microsoft.Maui.Controls.Application.Current.DisabledColor(),
                        Text = "Inväntar prognos",
                        LabelTextColor = Microsoft.Maui.Controls.Application.Current.DisabledColor(),
                        ShowValue = false,
                        IsVisible = true,
                        PageName = PageName.ConsumptionPage
                    });
                }
            }
        }
    }
}
