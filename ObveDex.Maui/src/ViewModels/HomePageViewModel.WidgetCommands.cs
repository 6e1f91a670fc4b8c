/*
 * Handles the home page's widget interactions and the bindable state behind them. OpenPageCommand
 * takes the tapped widget and acts on its PageName. For most pages it navigates through Shell with
 * route parameters. For the on/off widget it changes a smart-control device at once, then calls
 * SetDeviceSettings followed by SetDeviceSPO, and rolls the widget and device back if either call
 * fails. Drag-and-drop takes two steps: DragWidgetCommand records the dragged widget, then
 * DragOverWidgetCommand and DropWidgetCommand pass the target to MoveWidget, which raises
 * WidgetsReordered, reorders Widgets and saves the new id order. Most commands share
 * IsCommandExecuting as a re-entrancy guard, so a tap or drag event that arrives while one runs is
 * dropped.
 */
using CommunityToolkit.Maui.Core.Extensions;
using ObveDex.Core;
using ObveDex.Core.Interfaces;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.AppItems.SmartControlItems;
using ObveDex.Core.Models.Enums;
using ObveDex.Maui.Helpers;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace ObveDex.Maui.ViewModels;

public partial class HomePageViewModel : BaseViewModel
{
    #region Media Widgets

    /// <summary>
    /// Entry point for widget taps; a parameter that is not a WidgetItemViewModel is ignored. The
    /// flag is raised before the try and cleared in finally, so a navigation or request that throws
    /// does not leave every guarded command returning early.
    /// </summary>
    public ICommand OpenPageCommand => openPageCommand ??= new Command(async (param) =>
    {
        if (param is not WidgetItemViewModel widget)
            return;

        if (IsCommandExecuting) return;

        IsCommandExecuting = true;

        try
        {
            // The current Shell location is turned into a relative path and handed to the services
            // page as sourcePagePath, next to the tab to open.
            var pagePath = PathHelper.TransformAbsolutePathToRelative(Shell.Current.CurrentState.Location.OriginalString);

            // Maps the widget to a services tab index: ServicesPageEl gives 0,
            // ServicesPageFjarrvarme gives 1, and every other page name, ServicesPageProduction
            // included, gives 2. It is computed on every tap but read only by the three services
            // cases below.
            var selectedServicesPageTab = widget.PageName == PageName.ServicesPageEl ? 0 : widget.PageName == PageName.ServicesPageFjarrvarme ? 1 : 2;
            var navParamServicesPage = new Dictionary<string, object>
            {
                { "selectedTab", selectedServicesPageTab },
                { "sourcePagePath", pagePath }
            };
            
            // Each case runs its navigation through MainThread.InvokeOnMainThreadAsync so Shell is
            // driven from the UI thread; a PageName with no case does nothing.
            switch (widget.PageName)
            {
                case PageName.SpotPricePage:
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        // Passes the current spot price list and area code as Shell navigation
                        // parameters; both use the null-forgiving operator, so the target page
                        // gets whatever they hold at this moment.
                        await Shell.Current.GoToAsync("Spotprices", new Dictionary<string, object>
                        {
                            { "SpotHourItems", SpotHourItems! },
                            { "ElAreaCode", ElAreaCode! }
                        });
                    });
                    break;

                case PageName.InvoicesPage:
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        // External users get their own invoices route; a route starting with "//"
                        // is an absolute Shell route, so it replaces the navigation stack instead
                        // of pushing onto it.
                        if (await IsExternalUser())
                        {
                            await Shell.Current.GoToAsync("//InvoicesPageExternal");
                        }
                        else
                        {
                            await Shell.Current.GoToAsync("//InvoicesPage");
                        }
                    });
                    break;

                case PageName.SmartControlPage:
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        // The widget's Object is forwarded as the device, together with the
                        // current HasHourAgreement value.
                        var navParam = new Dictionary<string, object>
                        {
                            { "deviceItem", widget.Object! },
                            { "hasHourAgreement", HasHourAgreement }
                        };
                        await Shell.Current.GoToAsync("SmartControlPage", navParam);
                    });
                    break;

                case PageName.OnOffWidget:
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        // The on/off widget carries a DeviceItemViewModel in Object; the cast
                        // throws if it holds any other type.
                        DeviceItemViewModel device = (DeviceItemViewModel)widget.Object!;

                        // Captures everything the toggle below changes, before changing it, so the
                        // widget and device can be put back if a request fails.
                        var previousOptimizationEnabled = device.OptimizationEnabled;
                        var previousSkipSpoUntil = device.Settings.SkipSpoUntil;
                        var previousValue = widget.Value;
                        var previousColor = widget.Color;
                        var previousLabelTextColor = widget.LabelTextColor;
                        var previousStatus = device.Status;

                        // Chooses the direction: a device with optimization off, or with
                        // SkipSpoToday set, is switched on; only a device that is enabled and not
                        // skipping today is switched off. Either branch leaves SkipSpoToday false.
                        if (device.OptimizationEnabled is false || device.Settings.SkipSpoToday)
                        {
                            device.OptimizationEnabled = true;
                            device.Settings.SkipSpoToday = false;
                            widget.Value = "På";
                            widget.Color = Microsoft.Maui.Controls.Application.Current!.WidgetGreenColor();
                            widget.LabelTextColor = Microsoft.Maui.Controls.Application.Current!.TextColor();
                            device.Status = new()
                            {
                                Name = "Aktiv",
                                Value = 0
                            };
                        }
                        else
                        {
                            // The off branch mirrors the on branch with the primary color and an
                            // inactive status; in both cases the widget shows the new state before
                            // any request is sent.
                            device.OptimizationEnabled = false;
                            device.Settings.SkipSpoToday = false;
                            widget.Value = "Av";
                            widget.Color = Microsoft.Maui.Controls.Application.Current!.PrimaryColor();
                            widget.LabelTextColor = Microsoft.Maui.Controls.Application.Current!.TextColor();
                            device.Status = new()
                            {
                                Name = "Inaktiv",
                                Value = 2
                            };
                        }

                        // Because || short-circuits, SetDeviceSPO runs only after
                        // SetDeviceSettings returns true, and a false from either counts as
                        // failure. The settings request shows a connection alert; the SPO request
                        // does not.
                        if (!await SetDeviceSettings(device, true) || !await SetDeviceSPO(device, false))
                        {
                            // Puts the device and widget back to the values captured before the
                            // toggle.
                            device.OptimizationEnabled = previousOptimizationEnabled;
                            device.Settings.SkipSpoUntil = previousSkipSpoUntil;
                            widget.Value = previousValue;
                            widget.Color = previousColor;
                            widget.LabelTextColor = previousLabelTextColor;
                            device.Status = previousStatus;
                        }
                    });
                    break;

                case PageName.ConsumptionPage:
                    // ShowForecastDate is set on the shared home page service before navigating.
                    // It becomes true only when the widget's Id is exactly "forecastwidget"
                    // (ordinal, case-sensitive) and false for any other consumption widget.
                    _homePageService.ShowForecastDate = widget.Id.Equals("forecastwidget");
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        if (await IsExternalUser())
                        {
                            await Shell.Current.GoToAsync("//ConsumptionPageExternal");
                        }
                        else
                        {
                            await Shell.Current.GoToAsync("//ConsumptionPage");
                        }
                    });
                    break;

                case PageName.ServicesPageEl:
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        // On iOS the services page is reached in two steps: first the absolute
                        // consumption route, then a relative push of ServicesPage. Other platforms
                        // use one combined absolute route. Both forms push the same
                        // navParamServicesPage.
                        if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
                        {
                            if (await IsExternalUser())
                            {
                                await Shell.Current.GoToAsync("//ConsumptionPageExternal");
                                await Shell.Current.GoToAsync("ServicesPage", navParamServicesPage);
                            }
                            else
                            {
                                await Shell.Current.GoToAsync("//ConsumptionPage");
                                await Shell.Current.GoToAsync("ServicesPage", navParamServicesPage);
                            }
                        }
                        else
                        {
                            if (await IsExternalUser())
                            {
                                await Shell.Current.GoToAsync("//ConsumptionPageExternal/ServicesPage", navParamServicesPage);
                            }
                            else
                            {
                                await Shell.Current.GoToAsync("//ConsumptionPage/ServicesPage", navParamServicesPage);
                            }
                        }
                    });
                    break;

                // Same navigation as ServicesPageEl; only the tab index inside
                // navParamServicesPage differs, here 1.
                case PageName.ServicesPageFjarrvarme:
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
                        {
                            if (await IsExternalUser())
                            {
                                await Shell.Current.GoToAsync("//ConsumptionPageExternal");
                                await Shell.Current.GoToAsync("ServicesPage", navParamServicesPage);
                            }
                            else
                            {
                                await Shell.Current.GoToAsync("//ConsumptionPage");
                                await Shell.Current.GoToAsync("ServicesPage", navParamServicesPage);
                            }
                        }
                        else
                        {
                            if (await IsExternalUser())
                            {
                                await Shell.Current.GoToAsync("//ConsumptionPageExternal/ServicesPage", navParamServicesPage);
                            }
                            else
                            {
                                await Shell.Current.GoToAsync("//ConsumptionPage/ServicesPage", navParamServicesPage);
                            }
                        }
                    });
                    break;

                // Same navigation again, with tab index 2.
                case PageName.ServicesPageProduction:
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
                        {
                            if (await IsExternalUser())
                            {
                                await Shell.Current.GoToAsync("//ConsumptionPageExternal");
                                await Shell.Current.GoToAsync("ServicesPage", navParamServicesPage);
                            }
                            else
                            {
                                await Shell.Current.GoToAsync("//ConsumptionPage");
                                await Shell.Current.GoToAsync("ServicesPage", navParamServicesPage);
                            }
                        }
                        else
                        {
                            if (await IsExternalUser())
                            {
                                await Shell.Current.GoToAsync("//ConsumptionPageExternal/ServicesPage", navParamServicesPage);
                            }
                            else
                            {
                                await Shell.Current.GoToAsync("//ConsumptionPage/ServicesPage", navParamServicesPage);
                            }
                        }
                    });
                    break;
            }
        }
        finally
        {
            IsCommandExecuting = false;
        }
    });

    #endregion

    #region Smart Control Widgets

    /// <summary>
    /// Sends the device's settings to the smart-control service and reports success as a bool.
    /// MapToDeviceItem converts the view model first, then ExecuteRequestWithTryCatch runs the
    /// request, and its result is returned; an analytics event is logged only when it is true. An
    /// exception from either step is shown in a dialog and becomes false, so callers need to check
    /// only the return value.
    /// </summary>
    public async Task<bool> SetDeviceSettings(DeviceItemViewModel model, bool showConnectionAlert)
    {
        try
        {
            var mappedModel = MapToDeviceItem(model);
            bool result = await ExecuteRequestWithTryCatch(() => _smartControlService.SetDeviceSettingsAsync(mappedModel), showConnectionAlert);
            if (result)
            {
                FirebaseAnalyticsService.LogEvent("homepage", "method", "settings_changed");
            }
            return result;
        }
        catch (Exception ex)
        {
            ShowExceptionDialog(ex, true);
        }

        return false;
    }

    /// <summary>
    /// Same pattern as SetDeviceSettings for the SPO request: it logs spo_changed on success and
    /// returns false when the request fails or throws.
    /// </summary>
    public async Task<bool> SetDeviceSPO(DeviceItemViewModel model, bool showConnectionAlert)
    {
        try
        {
            var mappedModel = MapToDeviceItem(model);

            bool result = await ExecuteRequestWithTryCatch(() => _smartControlService.SetDeviceSPOAsync(mappedModel), showConnectionAlert);

            if (result)
            {
                FirebaseAnalyticsService.LogEvent("homepage", "method", "spo_changed");
            }
            return result;
        }
        catch (Exception ex)
        {
            ShowExceptionDialog(ex, true);
        }

        return false;
    }

    /// <summary>
    /// Builds the service-layer DeviceItem by copying each field of the view model. Nested
    /// Measurements, Settings and Insights become null when the source is null and new objects
    /// otherwise. When Settings is present, its MinimumCharge must have a value, because .Value on
    /// an empty nullable throws InvalidOperationException; SetDeviceSettings and SetDeviceSPO catch
    /// that and return false. Insights cost and savings are cast to decimal.
    /// </summary>
    public DeviceItem MapToDeviceItem(DeviceItemViewModel deviceItemView)
    {
        return new DeviceItem
        {
            DeviceId = deviceItemView.DeviceId,
            Name = deviceItemView.Name,
            CustomDeviceName = deviceItemView.CustomDeviceName,
            LogoUrl = deviceItemView.LogoUrl,
            ProductType = deviceItemView.ProductType,
            Integration = deviceItemView.Integration,
            Manufacturer = deviceItemView.Manufacturer,
            Connected = deviceItemView.Connected,
            Measurements = deviceItemView.Measurements is null ? null : new DeviceMeasurementItem
            {
                HotWaterTemperature = deviceItemView.Measurements.HotWaterTemperature is null ? null : deviceItemView.Measurements.HotWaterTemperature,
                IndoorTemperature = deviceItemView.Measurements.IndoorTemperature is null ? null : deviceItemView.Measurements.IndoorTemperature,
                Power = deviceItemView.Measurements.Power,
                Plugged = deviceItemView.Measurements.Plugged,
                Charging = deviceItemView.Measurements.Charging,
                StateOfCharge = deviceItemView.Measurements.StateOfCharge,
                Odometer = deviceItemView.Measurements.Odometer,
                Range = deviceItemView.Measurements.Range
            },
            Pending = deviceItemView.Pending,
            OptimizationSupported = deviceItemView.OptimizationSupported,
            UnsupportedReason = deviceItemView.UnsupportedReason,
            OptimizationEnabled = deviceItemView.OptimizationEnabled,
            Settings = deviceItemView.Settings is null ? null : new DeviceSettingsItem
            {
                ChargeUntilHour = deviceItemView.Settings.ChargeUntilHour,
                ChargeUntilMinute = deviceItemView.Settings.ChargeUntilMinute,
                SkipSpoUntil = deviceItemView.Settings.SkipSpoUntil,
                MinimumCharge = deviceItemView.Settings.MinimumCharge!.Value
            },
            Insights = deviceItemView.Insights is null ? null : new DeviceInsightsItem
            {
                CountAwayCharge = deviceItemView.Insights.CountAwayCharge,
                CountHomeCharge = deviceItemView.Insights.CountHomeCharge,
                MonthlyCost = (decimal)deviceItemView.Insights.MonthlyCost,
                MonthlySavings = (decimal)deviceItemView.Insights.MonthlySavings
            }
        };
    }

    public ICommand DragLeaveWidgetCommand => dragLeaveWidgetCommand ??= new Command((param) =>
    {
        if (param is WidgetItemViewModel viewModel)
        {
            if (IsCommandExecuting) return;

            IsCommandExecuting = true;

            try
            {
            }
            finally
            {
                IsCommandExecuting = false;
            }
        }
    });

    /// <summary>
    /// Fires while a dragged widget hovers over another and moves the recorded widget to the
    /// hovered widget's index. While a move and its save are pending, the flag makes further hover
    /// events return early.
    /// </summary>
    public ICommand DragOverWidgetCommand => dragOverWidgetCommand ??= new Command(async (param) =>
    {
        if (param is not WidgetItemViewModel widget)
            return;

        if (IsCommandExecuting) return;

        IsCommandExecuting = true;

        try
        {
            await MoveWidget(widget);
        }
        finally
        {
            IsCommandExecuting = false;
        }
    });

    /// <summary>
    /// Starts a drag by giving long-press haptic feedback and storing the widget in
    /// _widgetBeingDragged, which MoveWidget reads as the widget to move.
    /// </summary>
    public ICommand DragWidgetCommand => dragWidgetCommand ??= new Command((param) =>
    {
        if (param is WidgetItemViewModel viewModel)
        {
            if (IsCommandExecuting) return;

            IsCommandExecuting = true;

            try
            {
                HapticFeedback.Default.Perform(HapticFeedbackType.LongPress);
                _widgetBeingDragged = viewModel;
            }
            finally
            {
                IsCommandExecuting = false;
            }
        }
    });

    /// <summary>
    /// Handles the drop with the same MoveWidget call used while hovering, taking the widget
    /// dropped on as the target.
    /// </summary>
    public ICommand DropWidgetCommand => dropWidgetCommand ??= new Command(async (param) =>
    {
        if (param is not WidgetItemViewModel widget)
            return;

        if (IsCommandExecuting) return;

        IsCommandExecuting = true;

        try
        {
            await MoveWidget(widget);
        }
        finally
        {
            IsCommandExecuting = false;
        }
    });

    /// <summary>
    /// Raised by MoveWidget with the old and new index before Widgets changes; the call's result is
    /// awaited, so the reorder waits for the handler's returned task.
    /// </summary>
    public event WidgetsReorderedEventHandler WidgetsReordered;

    /// <summary>
    /// Moves the dragged widget to the target widget's position and saves the order. Both indexes
    /// are read before anything changes; the widget is then removed and reinserted at the target's
    /// old index. With Widgets A,B,C,D, dragging A onto C gives index 2: removal leaves B,C,D and
    /// insertion gives B,C,A,D, so A lands after C. Dragging D onto B gives index 1 and A,D,B,C, so
    /// D lands before B.
    /// </summary>
    private async Task MoveWidget(WidgetItemViewModel widget)
    {
        var widgetToMove = _widgetBeingDragged;
        var widgetToInsertBefore = widget;

        // Nothing moves when no drag is recorded, when there is no target, or when a widget is
        // dropped on itself.
        if (widgetToMove is null || widgetToInsertBefore is null || widgetToMove == widgetToInsertBefore)
        {
            return;
        }

        var widgetToMoveIndex = Widgets.IndexOf(widgetToMove);
        var insertAtIndex = Widgets.IndexOf(widgetToInsertBefore);

        // IndexOf returns -1 for a target that is not in Widgets, and this check rejects it.
        if (insertAtIndex >= 0 && insertAtIndex < Widgets.Count)
        {
            await WidgetsReordered?.Invoke(this, widgetToMoveIndex, insertAtIndex);

            // Notifications stay suppressed across the remove, the insert and the save, and are
            // switched back on after the save returns.
            Widgets.SuppressNotification = true;

            Widgets.Remove(widgetToMove);
            Widgets.Insert(insertAtIndex, widgetToMove);

            // The ids in their new order are saved against the current subscription's GroupId.
            var sortedWidgetIds = Widgets.Select((x) => x.Id).ToList();

            // The request's result is not checked, so Widgets keeps the new order whatever the
            // save returns.
            await ExecuteRequestWithTryCatch(() => _homePageService.SetWidgetOrderSettings(sortedWidgetIds, SubscriptionService.CurrentSubscription.GroupId));

            Widgets.SuppressNotification = false;

            FirebaseAnalyticsService.LogEvent("homepage", "method", "widget_move");
        }
    }

    #endregion

    #region Swipe gesture

    /// <summary>
    /// Holds the widget picked up by DragWidgetCommand, which MoveWidget uses as the widget to
    /// move. The equality check means picking up the same widget again raises no PropertyChanged.
    /// </summary>
    private WidgetItemViewModel _widgetBeingDragged
    {
        get;
        set
        {
            if (Equals(field, value))
                return;

            field = value;
            OnPropertyChanged();
        }
    }

    #endregion
    
    #region Commands

    /// <summary>
    /// Opens the smart-control info page with a relative push, behind the shared flag.
    /// </summary>
    public ICommand OpenSmartControlInfoCommand => openSmartControlInfoCommand ??= new Command(async () =>
    {
        if (IsCommandExecuting) return;

        IsCommandExecuting = true;

        try
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Shell.Current.GoToAsync("SmartControlInfoPage");
            });
        }
        finally
        {
            IsCommandExecuting = false;
        }
    });

    /// <summary>
    /// External users go to the absolute AgreementsPage route. Internal users go to
    /// AgreementsPageInternal under SettingsPage: on iOS by an absolute jump followed by a relative
    /// push, elsewhere by one combined route.
    /// </summary>
    public ICommand RenewAgreementCommand => renewAgreementCommand ??= new Command(async () =>
    {
        if (IsCommandExecuting) return;

        IsCommandExecuting = true;

        try
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                var isExternalUser = await IsExternalUser();

                if (isExternalUser)
                {
                    await Shell.Current.GoToAsync("//AgreementsPage");
                }
                else
                {
                    if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
                    {
                        await Shell.Current.GoToAsync("//SettingsPage");
                        await Shell.Current.GoToAsync("AgreementsPageInternal");
                    }
                    else
                    {
                        await Shell.Current.GoToAsync("//SettingsPage/AgreementsPageInternal");
                    }
                }
            });
        }
        finally
        {
            IsCommandExecuting = false;
        }

    });

    /// <summary>
    /// Also refuses to open while IsBusy is set. Passes the current flags, device list, insights
    /// status and profile completion to the edit page; a null HomeProfileCompletion is sent as 0,
    /// so that parameter always has a value. Unlike the other navigation commands here, it calls
    /// Shell directly, without MainThread.
    /// </summary>
    public ICommand OpenEditHomePageCommand => openEditHomePageCommand ??= new Command(async () =>
    {
        if (IsCommandExecuting) return;
        if (IsBusy) return;

        IsCommandExecuting = true;

        try
        {
            var navParam = new Dictionary<string, object>
            {
                { "hasElConsumption",  HasElConsumption },
                { "hasFjarrvarme",  HasFjarrvarme },
                { "hasElProduction",  HasElProduction },
                { "hasHourAgreement", HasHourAgreement },
                { "hasSmartControlDevices", HasSmartControlDevices },
                { "currentSmartControlDevices", CurrentSmartControlDevices },
                { "hasSmartInsightsData", HasSmartInsightsData },
                { "smartInsightsStatus", SmartInsightsStatus },
                { "homeProfileCompletion", HomeProfileCompletion ?? 0 }
            };

            await Shell.Current.GoToAsync("EditHomePage", navParam);

        }
        finally
        {
            IsCommandExecuting = false;
        }
    });

    /// <summary>
    /// Not guarded by IsCommandExecuting. Marks the message as seen first, then starts the unseen
    /// counter refresh without awaiting it.
    /// </summary>
    public ICommand CloseOperatingMessageCommand => closeOperatingMessageCommand ??= new Command((param) =>
    {
        if (param is OperatingInformationItemViewModel viewModel)
        {
            _operatingInfoService.MarkOperatingInfoAsSeen(viewModel.Id);
            UpdateOperationInfoSeen();
        }
    });

    #endregion

    /// <summary>
    /// An async void method cannot be awaited, so failures from SetUnseenEventsCounter are caught
    /// here, printed and logged instead of escaping the method.
    /// </summary>
    private async void UpdateOperationInfoSeen()
    {
        try
        {
            await SetUnseenEventsCounter();
        }
        catch (Exception ex)
        {
            ex.Print();
            Logger.LogException(ex, GetType().ToString());
        }
    }

    #region Properties

    /// <summary>
    /// Like the other properties below, it uses the compiler-provided field backing store, and its
    /// setter compares before assigning, so assigning the current value raises no PropertyChanged.
    /// </summary>
    public bool IsBusyLoadingInitWidgets
    {
        get;
        set
        {
            if (Equals(field, value))
                return;

            field = value;
            OnPropertyChanged();
        }
    } = false;

    /// <summary>
    /// Starts as 8 left, 0 top, 8 right and 4 bottom, in Thickness order; WidgetMargin starts with
    /// the same values.
    /// </summary>
    public Thickness SkeletonMargin
    {
        get;
        set
        {
            if (Equals(field, value))
                return;

            field = value;
            OnPropertyChanged();
        }
    } = new(8, 0, 8, 4);

    public Thickness WidgetMargin
    {
        get;
        set
        {
            if (Equals(field, value))
                return;

            field = value;
            OnPropertyChanged();
        }
    } = new(8, 0, 8, 4);

    /// <summary>
    /// The shared guard read by most commands here. Its setter is private, so only this class
    /// changes it. Each change also raises PropertyChanged for DragLeaveWidgetCommand and
    /// DragWidgetCommand, so bindings read those command properties again.
    /// </summary>
    public bool IsCommandExecuting
    {
        get;
        private set
        {
            if (Equals(field, value))
                return;

            field = value;
            OnPropertyChanged(nameof(DragLeaveWidgetCommand));
            OnPropertyChanged(nameof(DragWidgetCommand));
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Equals on a List compares references. Assigning a new list with the same items still
    /// notifies; changing items inside the current list does not.
    /// </summary>
    public List<SpotHourItem> SpotHourItems
    {
        get;
        set
        {
            if (Equals(field, value))
                return;

            field = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// string.Equals compares ordinally and case-sensitively; null and an empty string count as
    /// different values.
    /// </summary>
    public string GreetingPhrase
    {
        get;
        set
        {
            if (string.Equals(field, value))
                return;

            field = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Also raises a change for ElConsumptionHelpText, so bindings to it read it again whenever
    /// this value changes.
    /// </summary>
    public int ElConsumption
    {
        get;
        set
        {
            if (Equals(field, value))
                return;

            field = value;
            OnPropertyChanged(nameof(ElConsumptionHelpText));
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Same pattern as ElConsumption, refreshing FvConsumptionHelpText.
    /// </summary>
    public int Fjarrvarme
    {
        get;
        set
        {
            if (Equals(field, value))
                return;

            field = value;
            OnPropertyChanged(nameof(FvConsumptionHelpText));
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Same pattern, refreshing ProdConsumptionHelpText.
    /// </summary>
    public int ElProduction
    {
        get;
        set
        {
            if (Equals(field, value))
                return;

            field = value;
            OnPropertyChanged(nameof(ProdConsumptionHelpText));
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Same pattern, refreshing InvoiceHelpText after an ordinal string comparison.
    /// </summary>
    public string InvoiceAmount
    {
        get;
        set
        {
            if (string.Equals(field, value))
                return;

            field = value;
            OnPropertyChanged(nameof(InvoiceHelpText));
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Uses an explicit isCompareActive field. Switching it on sets CompareDate to one year before
    /// today at midnight; switching it off leaves CompareDate as it was. Setting true while it is
    /// already true returns early, so the date is not reset.
    /// </summary>
    public bool IsCompareActive
    {
        get => isCompareActive;
        set
        {
            if (isCompareActive == value)
                return;

            isCompareActive = value;
            OnPropertyChanged();

            if (isCompareActive)
            {
                CompareDate = DateTime.Today.AddYears(-1);
            }
        }
    }

    /// <summary>
    /// Compared by reference, as with SpotHourItems: replacing the collection notifies here, while
    /// adding or removing items relies on the collection's own change events.
    /// </summary>
    public ObservableCollection<ServiceItemViewModel> ServiceItems
    {
        get;
        set
        {
            if (Equals(field, value))
                return;

            field = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The enum is compared with ==, so assigning the same period again raises nothing; CurrentDay
    /// below follows the same rule.
    /// </summary>
    public PeriodType PeriodType
    {
        get;
        set
        {
            if (field == value)
                return;

            field = value;
            OnPropertyChanged();
        }
    }

    public int CurrentDay
    {
        get;
        set
        {
            if (field == value)
                return;

            field = value;
            OnPropertyChanged();
        }
    }

    #endregion

}
