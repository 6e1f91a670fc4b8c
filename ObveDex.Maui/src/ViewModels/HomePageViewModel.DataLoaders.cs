/*
 * Builds the home page's dashboard data. It adds comparison widgets for similar homes and the
 * previous month, maps smart-control devices to view models, and loads events, weather, agreements
 * and invoices. Widgets are appended to WidgetsTemp, and only when their id is not found in
 * WidgetSettings. Agreement and invoice loads that ask for a cache refresh and get null are
 * retried once with the refresh flag off. Results are written into the view model's shared
 * observable collections and properties, and named property-change notifications are raised
 * afterwards.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using MvvmHelpers;
using Newtonsoft.Json;
using ObveDex.Core;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Enums;
using ObveDex.Maui.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ObveDex.Maui.ViewModels
{
    public partial class HomePageViewModel : BaseViewModel
    {
        /// <summary>
        /// Shows the similar-homes percentage when CurrentMonth.CompSimilarHomesPerc has a value,
        /// and otherwise shows a disabled placeholder widget. selectedSubscription is only
        /// dereferenced when a widget is actually added.
        /// </summary>
        private void LoadCompareHouseHoldWidget(SubscriptionItem selectedSubscription, Core.Models.AppItems.SmartInsightsItems.CompareForecastSimilarHomeItem consumption)
        {
            if (consumption != null && consumption.CurrentMonth?.CompSimilarHomesPerc != null)
            {
                // Positive values get an explicit "+". For all other values, the unary minus
                // applies to the already rounded result, so the magnitude follows the literal "-".
                // For example, a rounded value of -12 becomes "-" followed by 12, giving "-12".
                if (consumption.CurrentMonth.CompSimilarHomesPerc.Value > 0)
                    HouseHoldCompareText = $"+{consumption.CurrentMonth.CompSimilarHomesPerc.Value.ToRounded(0)}";
                else
                    HouseHoldCompareText = $"-{-consumption.CurrentMonth.CompSimilarHomesPerc.Value.ToRounded(0)}";

                // Ids already listed in WidgetSettings are skipped, so the text property above is
                // still updated but no widget is added for them.
                if (!WidgetSettings.Contains("similarhomeswidget"))
                {
                    // The colour threshold uses the raw, unrounded value: -10 or lower turns the
                    // widget green, and -9.5 or anything higher stays in the primary colour.
                    WidgetsTemp.Add(new WidgetItemViewModel
                    {
                        Id = "similarhomeswidget",
                        GroupId = selectedSubscription.GroupId,
                        Value = HouseHoldCompareText,
                        Unit = "%",
                        Icon = Application.Current.Resources["House-buildingIcon"].ToString(),
                        Color = consumption.CurrentMonth.CompSimilarHomesPerc.Value <= -10 ? Application.Current.WidgetGreenColor() : Application.Current.PrimaryColor(),
                        LabelTextColor = Application.Current.TextColor(),
                        Text = "Liknande hus",
                        ShowValue = true,
                        IsVisible = true,
                        PageName = PageName.ConsumptionPage
                    });
                }
            }
            else
            {
                // Reached when consumption, its CurrentMonth or the percentage is null. The
                // placeholder has no value or unit, ShowValue is false, and both icon and label
                // use the disabled colour.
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
                        Text = "Inväntar data för jämförelse.",
                        LabelTextColor = Application.Current.DisabledColor(),
                        ShowValue = false,
                        IsVisible = true,
                        PageName = PageName.ConsumptionPage
                    });
                }
            }
        }

        /// <summary>
        /// Fills PreviousMonthCompareText and the previous-month widget from the PrevMonths entry
        /// that matches the current month, falling back to a disabled placeholder when no match or
        /// no percentage exists.
        /// </summary>
        private void LoadComparePreviousMonthWidget(SubscriptionItem selectedSubscription, Core.Models.AppItems.SmartInsightsItems.CompareForecastSimilarHomeItem consumption)
        {
            // Picks the first PrevMonths entry whose From equals CurrentMonth.Current.From. If
            // consumption, PrevMonths or the match is null, prevMonth is null and the placeholder
            // branch runs.
            var prevMonth = consumption?.PrevMonths?.FirstOrDefault(x => x.From.Equals(consumption?.CurrentMonth?.Current?.From));
            if(prevMonth?.CompPrevMonthPerc != null)
            {
                // The test is ">= 0", so unlike the similar-homes widget, a zero value takes the
                // "+" branch here.
                if(prevMonth?.CompPrevMonthPerc >= 0)
                    PreviousMonthCompareText = $"+{prevMonth.CompPrevMonthPerc.Value.ToRounded(0)}";
                else
                    PreviousMonthCompareText = $"-{-prevMonth.CompPrevMonthPerc.Value.ToRounded(0)}";

                if (!WidgetSettings.Contains("previousmonthswidget"))
                {
                    // This widget always uses the primary colour; there is no threshold like the
                    // one on the similar-homes widget.
                    WidgetsTemp.Add(new WidgetItemViewModel
                    {
                        Id = "previousmonthswidget",
                        GroupId = selectedSubscription.GroupId,
                        Value = PreviousMonthCompareText,
                        Unit = "%",
                        Icon = Application.Current.Resources["CalendarWidgetIcon"].ToString(),
                        Color = Application.Current.PrimaryColor(),
                        LabelTextColor = Application.Current.TextColor(),
                        Text = "Föregående",
                        ShowValue = true,
                        IsVisible = true,
                        PageName = PageName.ConsumptionPage
                    });
                }
            }
            else
            {
                // Placeholder for a missing match or missing percentage. It mirrors the
                // similar-homes placeholder but uses the calendar icon.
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
                        Text = "Inväntar data för jämförelse.",
                        LabelTextColor = Application.Current.DisabledColor(),
                        ShowValue = false,
                        IsVisible = true,
                        PageName = PageName.ConsumptionPage
                    });
                }
            }
        }

        /// <summary>
        /// Fetches devices for the subscription's services through ExecuteRequestWithTryCatch. A
        /// null or empty result becomes an empty list; otherwise each device is mapped to a
        /// DeviceItemViewModel.
        /// </summary>
        private async Task<IList<DeviceItemViewModel>> LoadSmartControlDevicesAsync(SubscriptionItem selectedSubscription, bool showConnectionAlert)
        {
            var devices = await ExecuteRequestWithTryCatch(() => _smartControlService.GetDevicesAsync(selectedSubscription.Services), showConnectionAlert);

            var devicesList = devices?.Any() != true
                ? new List<DeviceItemViewModel>()
                : new(devices.Select(device =>
                {
                    // StateOfCharge is scaled by 100 into a percentage, and the int cast drops any
                    // fraction, so 0.835 becomes 83. Missing Measurements or Settings produce
                    // empty view models rather than null, which the lines after the initializer
                    // rely on. ChargeUntil is parsed from "hour:minute" only when both parts are
                    // present: 6 and 30 give "6:30", a TimeSpan of 6 hours 30 minutes.
                    // MinimumCharge is labelled with a percent sign, so 80 becomes "80%".
                    int high = 100;
                    // Status is chosen by the nested conditionals in priority order. A broken
                    // device gets 4. Otherwise a missing location gets 3. Otherwise a SkipSpoUntil
                    // still later than now gets 1. Otherwise disabled optimization gets 2, and
                    // everything else gets 0. SkipSpoUntil.Value is only read after HasValue is
                    // true, which also implies Settings is non-null.
                    var deviceItemViewModel = new DeviceItemViewModel
                    {
                        DeviceId = device.DeviceId,
                        Name = device.Name,
                        CustomDeviceName = device.CustomDeviceName,
                        LogoUrl = device.LogoUrl,
                        CarImageUrl = device.CarImageUrl,
                        ProductType = device.ProductType,
                        Integration = device.Integration,
                        Manufacturer = device.Manufacturer,
                        Connected = device.Connected,
                        MissingLocation = device.MissingLocation,
                        IsLastItem = false,
                        OptimizationEnabled = device.OptimizationEnabled,
                        IsBroken = device.IsBroken,
                        Measurements = device.Measurements != null
                            ? new MeasurementItemViewModel
                            {
                                Power = device.Measurements.Power,
                                Plugged = device.Measurements.Plugged,
                                Charging = device.Measurements.Charging,
                                StateOfCharge = device.Measurements.StateOfCharge,
                                StateOfChargePercentage = device.Measurements.StateOfCharge == null
                                    ? null
                                    : (int?)(high * device.Measurements.StateOfCharge),
                                Odometer = device.Measurements.Odometer,
                                Range = device.Measurements.Range
                            }
                            : new MeasurementItemViewModel(),
                        Settings = device.Settings != null
                            ? new SettingsItemViewModel
                            {
                                ChargeUntilHour = device.Settings.ChargeUntilHour,
                                ChargeUntilMinute = device.Settings.ChargeUntilMinute,
                                ChargeUntil = device.Settings.ChargeUntilHour == null || device.Settings.ChargeUntilMinute == null
                                    ? null
                                    : TimeSpan.Parse($"{device.Settings.ChargeUntilHour}:{device.Settings.ChargeUntilMinute}"),
                                SkipSpoUntil = device.Settings.SkipSpoUntil,
                                MinimumCharge = new ChargeItemViewModel
                                {
                                    Name = $"{device.Settings.MinimumCharge}%",
                                    Value = device.Settings.MinimumCharge
                                }
                            }
                            : new SettingsItemViewModel(),
                        Status = !device.IsBroken
                                    ? !device.MissingLocation
                                        ? !(device.Settings?.SkipSpoUntil).HasValue || (device.Settings.SkipSpoUntil.Value.CompareTo(DateTime.Now)) <= 0
                                            ? !device.OptimizationEnabled
                                                ? new StatusItemViewModel { Name = "Inaktiv", Value = 2 }
                                                : new StatusItemViewModel { Name = "Aktiv", Value = 0 }
                                            : new StatusItemViewModel { Name = "Pausad (24h)", Value = 1 }
                                        : new StatusItemViewModel { Name = "Position saknas!", Value = 3 }
                                    : new StatusItemViewModel { Name = "Inställningar saknas", Value = 4 }
                    };
                    // Swaps the freshly built status for the StatusList entry with the same Value,
                    // so Status refers to a member of that list. If no entry matches, the built
                    // instance is kept.
                    deviceItemViewModel.Status = deviceItemViewModel.StatusList.FirstOrDefault(x => x.Value == deviceItemViewModel.Status.Value) ?? deviceItemViewModel.Status;
                    // Does the same for MinimumCharge against ChargeTimes. Settings is never null
                    // here because both branches construct one. The null-conditional covers a
                    // MinimumCharge left unset by the empty SettingsItemViewModel, in which case
                    // the fallback keeps that value.
                    deviceItemViewModel.Settings.MinimumCharge = deviceItemViewModel.Settings.ChargeTimes.FirstOrDefault(x => x.Value == deviceItemViewModel.Settings.MinimumCharge?.Value) ?? deviceItemViewModel.Settings.MinimumCharge;
                    return deviceItemViewModel;
                }));

            return devicesList;
        }

        /// <summary>
        /// Loads event information and shows the operating-information section only when at least
        /// one item is unseen. Failures are printed and logged but not rethrown, so callers never
        /// see an exception from here.
        /// </summary>
        private async Task LoadEventsData(bool requestForCacheRefresh = false, bool showConnectionAlert = true)
        {
            IsBusyLoadEvents = true;
            try
            {
                // The three literal true arguments are passed unchanged to LoadEventInfoAsync,
                // whose parameters are not named at this call.
                await LoadEventInfoAsync(requestForCacheRefresh, true, true, true, showConnectionAlert);
                IsOperatingInformationVisible = OperatingInformationItemViewModels?.Any()==true
                                             && OperatingInformationItemViewModels?.Count(x => x.IsUnseen) > 0;
            }
            catch (Exception ex)
            {
                ex.Print();
                Logger.LogException(ex, GetType().ToString());
            }
            finally
            {
                // Runs in finally so the busy flag is cleared whether the load succeeds or throws.
                IsBusyLoadEvents = false;
            }
        }

        /// <summary>
        /// Sets the weather icon and temperature text from the current weather. A null result
        /// leaves the previous WeatherIconSource and CurrentWeather in place.
        /// </summary>
        private async Task LoadWeatherData(SubscriptionItem subscriptionItem, bool showConnectionAlert = true)
        {
            try
            {
                var weather = await ExecuteRequestWithTryCatch(() => _weatherService.GetCurrentWeatherYrNo(subscriptionItem), showConnectionAlert);
                if (weather != null)
                {
                    var icon = weather.SymbolCode;
                    WeatherIconSource = WeatherIconsHelper.GetIconFromYrNoSymbol(icon);
                    // Temperature is formatted with zero decimals. A missing temperature becomes
                    // "-", so the final text reads "- °".
                    var airTemp = weather.AirTemperature.HasValue
                                    ? Core.DoubleExtensions.ToReadableString(weather.AirTemperature.Value, 0)
                                    : "-";
                    CurrentWeather = airTemp + " °";
                }
            }
            catch (Core.Exceptions.RequestException e) when (e.Message.Contains("PostalCode must be set") || e.Message.Contains("The SSL connection could not be established"))
            {
                //just continue, dont want the user to be notified since it is not vital information
            }
            catch (Exception)
            {
                // Any other exception is rethrown unchanged, with its original stack trace, to the
                // caller.
                throw;
            }
        }

        /// <summary>
        /// Refreshes CurrentAgreements for the subscription's services. A refresh request that
        /// yields null is retried once with refresh off.
        /// </summary>
        private async Task LoadAgreementDataAsync(SubscriptionItem subscriptionItem, bool requestForCacheRefresh = false, bool showConnectionAlert = true)
        {
            var agreements = await LoadAgreementsAsync(subscriptionItem.Services, requestForCacheRefresh, showConnectionAlert);
            if (agreements == null && requestForCacheRefresh)
            {
                agreements = await LoadAgreementsAsync(subscriptionItem.Services, false, showConnectionAlert);
            }

            // A null result, even after the retry, empties the collection instead of keeping stale
            // agreements.
            if (agreements == null)
            {
                CurrentAgreements.Clear();
            }
            else
            {
                // Future agreements are filtered out, so CurrentAgreements holds only agreements
                // where IsFutureAgreement is false.
                CurrentAgreements.ReplaceRange(agreements.Where(a => !a.IsFutureAgreement));
            }

            // Raised by name after the collection is replaced, for bindings that watch the
            // property rather than the collection itself.
            OnPropertyChanged("CurrentAgreements");
        }

        /// <summary>
        /// Returns null when the request yields null, which is the signal LoadAgreementDataAsync
        /// uses to retry. Otherwise each agreement and its articles are mapped to view models.
        /// </summary>
        private async Task<IList<AgreementItemViewModel>> LoadAgreementsAsync(List<ServiceItem> services, bool requestForCacheRefresh, bool showConnectionAlert)
        {
            try
            {
                var agreements = await ExecuteRequestWithTryCatch(() => _agreementService.GetAgreementsAsync(services, requestForCacheRefresh), showConnectionAlert);
                if (agreements == null)
                {
                    return null;
                }

                return agreements == null
                    ? new List<AgreementItemViewModel>()
                    : new(agreements.Select(agreement =>
                    {
                        // CanRenewAgreement and CanRenewProdAgreement split one renewal flag by
                        // subscription type: it applies to EL and PROD respectively.
                        // IsFurtherMoreEl requires all of the following: IsFurtherMore, an EL
                        // subscription, an EL utility, and a CodeKey that is not blank and
                        // contains "b" in either case. For example, CodeKey "AB1" lowercases to
                        // "ab1" and passes. A null or empty ArticleItems becomes an empty list.
                        var agreementItemViewModel = new AgreementItemViewModel
                        {
                            Id = agreement.AgreementId,
                            Period = agreement.DisplayPeriod,
                            Title = agreement.Title,
                            Description = agreement.Descriptions,
                            SubscrType = agreement.SubscriptionType,
                            Utility = agreement.Utility,
                            Icon = agreement.AgreementIconType,
                            CanRenewAgreement = agreement.CanRenewAgreement && agreement.SubscriptionType.Equals(SubscrType.EL),
                            CanRenewProdAgreement = agreement.CanRenewAgreement && agreement.SubscriptionType.Equals(SubscrType.PROD),
                            CanShowSpotPrices = agreement.CanShowSpotPrices,
                            IsFutureAgreement = agreement.IsFutureAgreement,
                            IsFurtherMore = agreement.IsFurtherMore,
                            IsFurtherMoreEl = agreement.IsFurtherMore
                                               && agreement.SubscriptionType.Equals(SubscrType.EL)
                                               && !string.IsNullOrWhiteSpace(agreement.CodeKey)
                                               && agreement.CodeKey.ToLower().IndexOf("b") > -1
                                               && agreement.Utility.Equals(UtilityType.EL),
                            Articles = agreement.ArticleItems == null || !agreement.ArticleItems.Any()
                                ? new()
                                : new(agreement.ArticleItems.Select(article =>
                                {
                                    // Value joins the VAT-formatted amount and the unit with one
                                    // space, so "12.5" and "kr" become "12.5 kr".
                                    var articleItemViewModel = new ArticleItemViewModel
                                    {
                                        Name = article.ArticleName,
                                        Value = article.ArticleVatValueFormatted + " " + article.ArticleUnit,
                                        BoldName = article.BoldArticleName,
                                        BoldValue = article.BoldArticleValue,
                                        IsHeader = article.IsHeader,
                                        Margin = article.Margin,
                                        IsDiscount = article.IsDiscount
                                    };
                                    return articleItemViewModel;
                                })),
                            HasArticleItems = agreement.HasArticleItems
                        };
                        return agreementItemViewModel;
                    }));
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Loads invoices and splits them by status into the four invoice collections. It then
        /// derives the invoice summary fields and, unless the id is in WidgetSettings, adds the
        /// invoices widget.
        /// </summary>
        private async Task LoadInvoiceDataAsync(SubscriptionItem subscriptionItem, bool requestForCacheRefresh = false, bool showConnectionAlert = true)
        {
            try
            {
                // Inactive subscriptions are looked up by SubscriptionAddress and active ones by
                // their Services, through two LoadInvoicesAsync overloads.
                var invoices = subscriptionItem.IsInactiveSubscription
                             ? await LoadInvoicesAsync(subscriptionItem.SubscriptionAddress, requestForCacheRefresh, showConnectionAlert)
                             : await LoadInvoicesAsync(subscriptionItem.Services, requestForCacheRefresh, showConnectionAlert);

                // Same single retry as for agreements: a refresh that returns null is repeated
                // with refresh off.
                if (invoices == null && requestForCacheRefresh)
                {
                    invoices = subscriptionItem.IsInactiveSubscription
                             ? await LoadInvoicesAsync(subscriptionItem.SubscriptionAddress, false, showConnectionAlert)
                             : await LoadInvoicesAsync(subscriptionItem.Services, false, showConnectionAlert);
                }

                // Paid and Transferred share one bucket. If invoices is null, all four queries are
                // null and every collection below is cleared. The queries are lazy and are
                // evaluated when ReplaceRange enumerates them.
                var paidInvoices = invoices?.Where(x => x.Status == InvoiceStatus.Paid || x.Status == InvoiceStatus.Transferred);
                var newInvoices = invoices?.Where(x => x.Status == InvoiceStatus.New);
                var partlyPaidInvoices = invoices?.Where(x => x.Status == InvoiceStatus.PartlyPaid);
                var expiredInvoices = invoices?.Where(x => x.Status == InvoiceStatus.Expired);

                if (newInvoices == null)
                {
                    NewInvoices.Clear();
                }
                else
                {
                    NewInvoices.ReplaceRange(newInvoices);
                }

                if (expiredInvoices == null)
                {
                    ExpiredInvoices.Clear();
                }
                else
                {
                    ExpiredInvoices.ReplaceRange(expiredInvoices);
                }

                if (partlyPaidInvoices == null)
                {
                    PartlyPaidInvoices.Clear();
                }
                else
                {
                    PartlyPaidInvoices.ReplaceRange(partlyPaidInvoices);
                }

                if (paidInvoices == null)
                {
                    PaidInvoices.Clear();
                }
                else
                {
                    PaidInvoices.ReplaceRange(paidInvoices);
                }

                OnPropertyChanged("NewInvoices");
                OnPropertyChanged("ExpiredInvoices");
                OnPropertyChanged("PartlyPaidInvoices");
                OnPropertyChanged("PaidInvoices");

                // Summary priority runs expired, then partly paid, then new. The first invoice of
                // the highest non-empty group supplies the amount and month name, so having both
                // expired and new invoices shows the first expired one in red. With none of these,
                // the widget turns green, hides the value, and shows the no-unpaid-invoices text.
                if (ExpiredInvoices.Count != 0)
                {
                    InvoiceStatusColor = Application.Current.WidgetRedColor();
                    InvoiceCurrency = "kr";
                    InvoiceIcon = Application.Current.Resources["ExclamationCircle"].ToString();
                    HasInvoices = true;
                    InvoiceAmount = ExpiredInvoices.FirstOrDefault().DisplayAmount;
                    InvoiceString = ExpiredInvoices.FirstOrDefault().ExpiryMonthName;
                }
                else if (PartlyPaidInvoices.Count != 0)
                {
                    InvoiceStatusColor = Application.Current.WidgetRedColor();
                    InvoiceCurrency = "kr";
                    InvoiceIcon = Application.Current.Resources["ExclamationCircle"].ToString();
                    HasInvoices = true;
                    InvoiceAmount = PartlyPaidInvoices.FirstOrDefault().DisplayAmount;
                    InvoiceString = "Delbetald " + PartlyPaidInvoices.FirstOrDefault().ExpiryMonthName;
                }
                else if (NewInvoices.Count != 0)
                {
                    InvoiceStatusColor = Application.Current.PrimaryColor();
                    InvoiceCurrency = "kr";
                    InvoiceIcon = Application.Current.Resources["InvoicesIcon"].ToString();
                    HasInvoices = true;
                    InvoiceAmount = NewInvoices.FirstOrDefault().DisplayAmount;
                    InvoiceString = NewInvoices.FirstOrDefault().ExpiryMonthName;
                }
                else
                {
                    InvoiceStatusColor = Application.Current.WidgetGreenColor();
                    InvoiceCurrency = "";
                    InvoiceIcon = Application.Current.Resources["CheckIconCircle"].ToString();
                    HasInvoices = false;
                    InvoiceAmount = "";
                    InvoiceString = "Inga obetalda fakturor";
                }

                // The widget copies the summary fields set just above, so it must be built after
                // them. Its Unit is "kr" even when ShowValue is false.
                if (!WidgetSettings.Contains("invoiceswidget"))
                {
                    WidgetsTemp.Add(new WidgetItemViewModel
                    {
                        Id = "invoiceswidget",
                        GroupId = subscriptionItem.GroupId,
                        Value = InvoiceAmount,
                        Unit = "kr",
                        Color = InvoiceStatusColor,
                        Icon = InvoiceIcon,
                        Text = InvoiceString,
                        LabelTextColor = Application.Current.TextColor(),
                        ShowValue = HasInvoices,
                        IsVisible = true,
                        PageName = PageName.InvoicesPage
                    });
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged; the caller receives the original exception.
                throw;
            }
        }
    }
}
