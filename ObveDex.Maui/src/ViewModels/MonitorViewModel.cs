/*
 * Backs a screen that lists a user's monitors, each with an on/off switch and optional lower and
 * upper limit values. Items are fetched through IMonitorService and mapped to MonitorViewItem with
 * display and accessibility strings. Position flags are then set within two groups split by
 * CanHaveMonitor. Switching a monitor on or off goes through confirmation popups: turning it on
 * first checks that push notifications are enabled, then either opens the limit popup when no
 * limits exist or saves the new state. Saves map the view item back to MonitorItem, call
 * SetMonitorAsync and store the returned SavedId, and a failed limit save rolls the item back.
 */
#region

using CommunityToolkit.Maui.Views;
using MvvmHelpers;
using ObveDex.Core.Exceptions;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos;
using ObveDex.Maui.Controls.CustomPopups;
using ObveDex.Maui.Helpers;
using ObveDex.Maui.Resources;
using System.Windows.Input;
using ObveDex.Core;

#endregion

namespace ObveDex.Maui.ViewModels;

public class MonitorViewModel : BaseViewModel
{
    #region Fields

    /// <summary>
    /// The command objects are created on first get and cached in these fields, so bindings keep
    /// seeing the same instance.
    /// </summary>
    private ICommand refreshMonitorsCommand;
    private bool isRefreshing;
    private ICommand toggleChangedCommand;
    private ICommand changeLimitValues;
    /// <summary>
    /// Set while the limit popup flow runs, so a second ChangeLimitValues call returns at once
    /// instead of opening another popup.
    /// </summary>
    private bool isCommandExecuting = false;
    private bool showSkeleton;
    /// <summary>
    /// Backs IsBothLocalAndNotNetArea and is recomputed after every list load.
    /// </summary>
    private bool _isBothLocalAndNotNetArea = false;
    /// <summary>
    /// Starts true, so the view treats notifications as on until OnAppearing or a toggle asks the
    /// notification helper.
    /// </summary>
    private bool _isPushEnabled = true;
    private readonly IMonitorService _monitorService;
    private readonly INotificationHelper _notificationHelper;

    #endregion

    #region ctor

    public MonitorViewModel(IMonitorService monitorService, INotificationHelper notificationHelper)
    {
        _monitorService = monitorService;
        _notificationHelper = notificationHelper;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Bound list; LoadMonitorsAsync replaces its whole contents in one range operation rather than
    /// item by item.
    /// </summary>
    public ObservableRangeCollection<MonitorViewItem> MonitorViewItems { get; } = new();

    #endregion

    #region Overrides

    public override void OnInitialize()
    {
        base.OnInitialize();
        // The first load runs through the refresh command, so IsRefreshing is raised and cleared
        // the same way as on a manual refresh.
        RefreshMonitorsCommand.Execute(null);
    }

    public override async void OnAppearing()
    {
        // Re-read on every appearance, so coming back from the device settings opened by the
        // toggle flow updates IsPushEnabled.
        IsPushEnabled = await IsGlobalNotificationEnabled();

        base.OnAppearing();
    }

    #endregion

    #region OnThirtyMinutesPassed

    protected override async void OnThirtyMinutesPassed()
    {
        try
        {
            base.OnThirtyMinutesPassed();
            IsBusy = true;

            await LoadMonitorsAsync(true);
        }
        finally
        {
            IsBusy = false;
        }
    }

    #endregion

    #region LoadMonitorsAsync

    /// <summary>
    /// Fetches monitors and rebuilds MonitorViewItems. A null result from
    /// ExecuteRequestWithTryCatch clears the list rather than keeping old items. Exceptions are
    /// logged and not rethrown, so callers such as the refresh command only see completion. The
    /// busy and skeleton flags are cleared in finally.
    /// </summary>
    private async Task LoadMonitorsAsync(bool showConnectionAlert = true)
    {
        try
        {
            ShowSkeleton = true;
            IsBusy = true;
            var monitorItems = await ExecuteRequestWithTryCatch(() => _monitorService.GetMonitorsAsync(), showConnectionAlert, false);

            // The collection is bound to the UI, so its replacement and the position pass are run
            // through the main thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (monitorItems == null)
                {
                    MonitorViewItems.Clear();
                } else
                {
                    // Each MonitorItem becomes a new view item with both position flags false.
                    // SetSubscriptionsPositionValues only sets flags to true, so creating new
                    // items is what clears old positions. Limits come from SetLimitType:
                    // LowerLimit 100 and UpperLimit null give LowerLimitString "100",
                    // HasLowerLimit true, HasUpperLimit false and HasValues true.
                    MonitorViewItems.ReplaceRange(monitorItems.Select(x => new MonitorViewItem()
                    {
                        CanHaveMonitor = x.CanHaveMonitor,
                        Name = x.Name,
                        SubscriptionNr = x.SubscriptionNr,
                        SavedId = x.SavedId,
                        Active = x.Active,
                        LimitValues = SetLimitType(x),
                        IsLastItem = false,
                        IsFirstItem = false,
                        AcessibilityLowLabelText = SetAcessibilityTexts(x, true),
                        AcessibilityHighLabelText = SetAcessibilityTexts(x, false),
                    }).ToList());
                }
                // Raises a change for the property itself, on top of the collection's own change
                // notifications.
                OnPropertyChanged(nameof(MonitorViewItems));
                // Must follow the replacement, because it reads the new items to flag the first,
                // last and only entries.
                SetSubscriptionsPositionValues();
            });
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, GetType().ToString());
        }
        finally
        {
            IsBusy = false;
            ShowSkeleton = false;
        }
    }

    #endregion

    #region IsRefreshing
    public ICommand RefreshMonitorsCommand
    {
        // Load failures are logged, and IsRefreshing is reset in finally so the refresh indicator
        // stops even when loading fails.
        get => refreshMonitorsCommand ??= new Command(async (param) =>
        {
            try
            {
                IsRefreshing = true;
                await LoadMonitorsAsync(true);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, GetType().ToString());
            }
            finally
            {
                IsRefreshing = false;
            }
        });
    }

    public bool IsRefreshing
    {
        get => isRefreshing;
        set
        {
            if (isRefreshing == value) return;
            isRefreshing = value;
            OnPropertyChanged(nameof(IsRefreshing));
        }
    }

    /// <summary>
    /// Receives the outcome of the switch-on confirmation. Accepting with no limits set opens the
    /// limit popup instead of saving, so the monitor is not saved as active with neither limit.
    /// Accepting with limits saves the current state. Declining sets Active back to false, which
    /// undoes the switch.
    /// </summary>
    protected internal void SetIsAgreed(bool isAgreed, MonitorViewItem model)
    {
        if (isAgreed)
        {
            //Om värden saknas öppnas modalen istället för att aktiveras och välja på värden
            if (!model.LimitValues.HasValues)
            {
                ChangeLimitValues.Execute(model);
            } else
            {
                SetActiveStatus(model);
            }
        } else
        {
            model.Active = false;
        }
        return;
    }

    /// <summary>
    /// Counterpart for the switch-off confirmation. Accepting saves the already-false Active state
    /// through SetActiveStatus, and declining puts Active back to true.
    /// </summary>
    protected internal void SetIsDisagreed(bool isAgreed, MonitorViewItem model)
    {
        if (isAgreed)
        {
            SetActiveStatus(model);
        }
        else
        {
            model.Active = true;
        }
        return;
    }
    #endregion

    #region ToggleChangedCommand

    public ICommand ToggleChangedCommand
    {
        // When this runs, model.Active already holds the state the switch moved to, and the three
        // branches decide whether to keep or undo it. Calls made while IsBusy is set are ignored,
        // and a parameter that is not a MonitorViewItem does nothing.
        get => toggleChangedCommand ??= new Command(async (param) =>
        {
            if (IsBusy) return;

            if (param is not MonitorViewItem model)
            {
                return;
            }

            try
            {
                IsBusy = true;
                //Behöver kolla detta innan anrop till setActiveStatus
                IsPushEnabled = await IsGlobalNotificationEnabled();

                // Switching on with notifications allowed shows the notice about the delay of at
                // least one day. Switching on with notifications off offers the device settings.
                // Every other case is a switch-off.
                if (model.Active && IsPushEnabled)
                {
                    //Öppna popup med info om att det är ett dygns fördröjning.
                    var popup = new StandardPopup(
                        headline: "Ett dygns fördröjning",
                        descriptiontext: "Bevakningen sker inte i realtid utan har minst ett dygns fördröjning. Det kan därför inte likställas med ett larm vid elavbrott eller annan typ av akut händelse. \n\nVid störningar kan det ibland saknas värden ett dygn och då visas dubbelt dagen efter.",
                        acceptanceText: "Jag förstår",
                        cancelText: "Avbryt",
                        showOneButton: false);

                    var accepted = await Application.Current!.MainPage?.ShowPopupAsync(popup);
                    // A null popup result comes from the popup closing without a button choice; it
                    // is handled like cancel and undoes the switch.
                    if(accepted == null)
                    {
                        SetIsAgreed(false, model);
                        return;
                    }
                    if ((bool)accepted)
                    {
                        SetIsAgreed(true, model);
                    }
                    else
                    {
                        SetIsAgreed(false, model);
                    }
                }
                else if(model.Active && !IsPushEnabled)
                {
                    var popup = new StandardPopup(
                        headline: "Tillåt notiser i inställningar.",
                        descriptiontext: Strings.Notifications_Pushsetting_Disabled,
                        acceptanceText: "Gå till inställningar",
                        cancelText: "Avbryt",
                        showOneButton: false);

                    var accepted = await Application.Current!.MainPage?.ShowPopupAsync(popup);
                    if(accepted == null)
                    {
                        SetIsAgreed(false, model);
                        return;
                    }
                    // Accepting opens the device settings through an ISettingsService resolved at
                    // this point. With either answer the switch ends up off.
                    if ((bool)accepted)
                    {
                        var settingsService = DependencyResolver.Resolve<ISettingsService>();
                        settingsService.OpenSettings();
                    }
                    //Stäng av toggelknappen
                    model.Active = false;
                }
                else
                {
                    var popup = new StandardPopup(
                            headline: "Stäng av bevakning",
                            descriptiontext: "När du stänger av bevakningen kommer du inte längre få notiser om din elförbrukning över- eller understiger dina gränsvärden.",
                            acceptanceText: "Jag förstår",
                            cancelText: "Avbryt",
                            showOneButton: false);

                    var accepted = await Application.Current!.MainPage?.ShowPopupAsync(popup);

                    // If the popup closes without a choice, SetIsDisagreed(false) puts Active back
                    // to true, so the monitor stays on.
                    if(accepted == null)
                    {
                        SetIsDisagreed(false, model);
                        return;
                    }

                    if ((bool)accepted)
                    {
                        SetIsDisagreed(true, model);
                    }
                    else
                    {
                        SetIsDisagreed(false, model);
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                // Errors anywhere in the popup flow are shown in a dialog, and IsBusy is reset in
                // finally.
                ShowExceptionDialog(ex, true);
            } 
            finally
            {
                IsBusy = false;
            }
            return;
        });
    }

    /// <summary>
    /// Saves the item's current Active state together with its existing limits. When the result
    /// reports IsSaved, the returned SavedId is stored on the item so later saves refer to the same
    /// record. A null or unsaved result leaves the item unchanged. Analytics logging has its own
    /// try block, so a logging failure is only logged and does not turn a successful save into an
    /// error dialog.
    /// </summary>
    private async void SetActiveStatus(MonitorViewItem model)
    {
        try
        {
            IsBusy = true;
            var mappedModel = MapToMonitorItem(model);
            SetOutputResponseDto? result = await ExecuteRequestWithTryCatch(() => _monitorService.SetMonitorAsync(mappedModel), true, false); ;

            if (result != null && result.IsSaved)
            {
                model.SavedId = result.SavedId;
                try
                {
                    FirebaseAnalyticsService.LogEvent("monitor", "method", "SettingStatus");
                } catch(Exception ex)
                {
                    Logger.LogException(ex, GetType()?.Name);
                }
            }
        }
        catch (MonitorCannotBeSavedException mex)
        {
            try
            {
                FirebaseAnalyticsService.LogEvent("monitor", "method", "ErrorOnSaveStatus");
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, GetType()?.Name);
            }
            ShowExceptionDialog(mex, true);
        }
        catch (Exception ex)
        {
            try
            {
                FirebaseAnalyticsService.LogEvent("monitor", "method", "ExceptionOnSaveStatus");
            }
            catch (Exception fex)
            {
                Logger.LogException(fex, GetType()?.Name);
            }
            ShowExceptionDialog(ex, true);
        }
        finally
        {
            IsBusy = false;
        }
    }
    #endregion

    #region ChangeLimitValues
    public ICommand ChangeLimitValues
    {
        // Looks the item up again in MonitorViewItems by SubscriptionNr and edits that instance,
        // so the popup reads from and saves to the listed item. If no item matches, an error
        // dialog is shown and no popup opens.
        get => changeLimitValues ??= new Command(async (param) => 
        {
            if (param is not MonitorViewItem model) return;

            if (IsCommandExecuting)
            {
                return;
            }
            IsCommandExecuting = true;

            try
            {
                var modelViewItem = MonitorViewItems.Where(i => i.SubscriptionNr == model.SubscriptionNr).FirstOrDefault();

                if (modelViewItem != null)
                {
                    var popup = new PopupViewWithLimits();
                    bool isUpdating = false;
                    // A null int? formats as an empty string, so each limit is copied into the
                    // popup only when it is set. If either limit is set, the accept button shows
                    // the update text; otherwise it shows the start text.
                    if (!string.IsNullOrEmpty(modelViewItem.LimitValues.LowerLimit.ToString()))
                    {
                        popup.ViewModel.LowerVal.Value = modelViewItem.LimitValues.LowerLimitString;
                        isUpdating = true;
                    }
                    if (!string.IsNullOrEmpty(modelViewItem.LimitValues.UpperLimit.ToString()))
                    {
                        popup.ViewModel.UpperVal.Value = modelViewItem.LimitValues.UpperLimitString;
                        isUpdating = true;
                    }

                    if (isUpdating)
                    {
                        //Redigera bevakningsvärde
                        popup.ViewModel.AcceptButtonText = Strings.Monitor_Modal_Btn_Update;
                    } else
                    {
                        //Starta bevakning
                        popup.ViewModel.AcceptButtonText = Strings.Monitor_Modal_Btn_Start;
                    }

                    var result = await Application.Current!.MainPage?.ShowPopupAsync(popup);

                    // A LimitValue result saves the entered strings. A null result, from a
                    // dismissed popup, undoes a pending switch-on only when the item still has no
                    // limits, so an item that already had limits keeps its state. Any other result
                    // type changes nothing.
                    if (result is LimitValue)
                    {
                        //Subscribe and save
                        var limitValues = (LimitValue)result;

                        await SavePopupValues(modelViewItem, limitValues.LowerVal, limitValues.UpperVal);
                    } else if (result == null)
                    {
                        //Ångra toggle om nya värden aldrig sparas
                        if (!model.LimitValues.HasValues)
                        {
                            SetIsAgreed(false, model);
                        }
                    }
                } else
                {
                    ShowExceptionDialog(new MonitorCannotBeSavedException("Kan inte hitta bevakning för subscriptionNr " + model.SubscriptionNr + ", så kan därför inte öppna modal för att ändra värdet."), true);
                }
            }
            finally
            {
                IsCommandExecuting = false;
            }
        });
    }

    /// <summary>
    /// Writes the entered values onto the item, sets Active to true and saves. Text that does not
    /// parse as an int clears that limit, so both "abc" and "" become null. Returns true only when
    /// the service reports IsSaved. In that case SavedId is stored and LimitValues is rebuilt with
    /// SetLimitType, so the display strings and HasValues match the new limits.
    /// </summary>
    public async Task<bool> SavePopupValues(MonitorViewItem modelItem, string lowerValue, string upperValue)
    {
        bool returnValue = false;
        // Snapshot taken before the in-place changes below; it is used to roll back when nothing
        // was saved.
        var previousActive = modelItem.Active;
        var previousLowerLimit = modelItem.LimitValues.LowerLimit;
        var previousUpperLimit = modelItem.LimitValues.UpperLimit;
        try
        {
            IsBusy = true;

            //Anger värden
            if (int.TryParse(lowerValue, out var parsedLowerValue))
            {
                modelItem.LimitValues.LowerLimit = parsedLowerValue;
            }
            else
            {
                modelItem.LimitValues.LowerLimit = null;
            }

            if (int.TryParse(upperValue, out var parsedUpperValue))
            {
                modelItem.LimitValues.UpperLimit = parsedUpperValue;
            }
            else
            {
                modelItem.LimitValues.UpperLimit = null;
            }

            // Saving limits always switches the monitor on, whatever its earlier state.
            modelItem.Active = true;

            var monitorItem = MapToMonitorItem(modelItem);
            SetOutputResponseDto? result = await ExecuteRequestWithTryCatch(() => _monitorService.SetMonitorAsync(monitorItem), true, false);

            if (result != null && result.IsSaved)
            {
                modelItem.SavedId = result.SavedId;
                modelItem.LimitValues = SetLimitType(monitorItem);
                returnValue = true;
                try
                {
                    FirebaseAnalyticsService.LogEvent("monitor", "method", "SavingMonitorValues");

                }
                catch (Exception ex)
                {
                    Logger.LogException(ex, GetType()?.Name);
                }
            }
        }
        catch (MonitorCannotBeSavedException mex)
        {
            try
            {
                FirebaseAnalyticsService.LogEvent("monitor", "method", "ErrorOnSave");
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, GetType()?.Name);
            }
            ShowExceptionDialog(mex, true);
        }
        catch (Exception ex)
        {
            try
            {
                FirebaseAnalyticsService.LogEvent("monitor", "method", "ExceptionOnSave");
            }
            catch (Exception fex)
            {
                Logger.LogException(fex, GetType()?.Name);
            }
            ShowExceptionDialog(ex, true);
        }
        finally
        {
            IsBusy = false;
        }
        // Example of the rollback: the item was inactive with limits 100 and null, and the user
        // enters "50" and "200". If the save fails, the limits return to 100 and null and Active
        // is false again. An item that was active ends up inactive if it has no limits after the
        // restore.
        if (!returnValue)
        {
            //Återställ tidigare värden om inget sparades
            modelItem.LimitValues.LowerLimit = previousLowerLimit;
            modelItem.LimitValues.UpperLimit = previousUpperLimit;
            modelItem.Active = previousActive && modelItem.LimitValues.HasValues;
        }
        return returnValue;
    }

    #endregion


    /// <summary>
    /// Set while LoadMonitorsAsync runs and cleared in its finally.
    /// </summary>
    public bool ShowSkeleton
    {
        get => showSkeleton;
        set
        {
            if (showSkeleton == value) return;
            showSkeleton = value;
            OnPropertyChanged(nameof(ShowSkeleton));
        }
    }

    #region ExtraHelpers

    /// <summary>
    /// Factorymethod
    /// </summary>
    /// <param name="monitorViewItem"></param>
    /// <returns></returns>
    private MonitorItem MapToMonitorItem(MonitorViewItem monitorViewItem)
    {
        // Copies only the identity, state and limit fields to the service model; display strings,
        // accessibility texts and position flags are not carried over.
        return new MonitorItem
        {
            SavedId = monitorViewItem.SavedId,
            Active = monitorViewItem.Active,
            LowerLimit = monitorViewItem.LimitValues.LowerLimit,
            UpperLimit = monitorViewItem.LimitValues.UpperLimit,
            SubscriptionNr = monitorViewItem.SubscriptionNr,
            CanHaveMonitor = monitorViewItem.CanHaveMonitor,
            Name = monitorViewItem.Name,
        };
    }

    /// <summary>
    /// Builds display values from nullable limits. A missing limit gets a fixed placeholder text
    /// and its Has flag set to false, and HasValues is true when at least one limit is set. For
    /// example, null and 300 give HasLowerLimit false, UpperLimitString "300" and HasValues true.
    /// </summary>
    private MonitorLimitValues SetLimitType(MonitorItem monitorItem)
    {
        var returnValue = new MonitorLimitValues();

        if (monitorItem.LowerLimit == null)
        {
            returnValue.LowerLimit = null;
            returnValue.LowerLimitString = "Inget angett";
            returnValue.HasLowerLimit = false;
        }
        else
        {
            returnValue.LowerLimit = monitorItem.LowerLimit;
            returnValue.LowerLimitString = $"{monitorItem.LowerLimit}";
            returnValue.HasLowerLimit = true;
        }

        if (monitorItem.UpperLimit == null)
        {
            returnValue.UpperLimit = null;
            returnValue.UpperLimitString = "Inget angett";
            returnValue.HasUpperLimit = false;
        }
        else
        {
            returnValue.UpperLimit = monitorItem.UpperLimit;
            returnValue.UpperLimitString = $"{monitorItem.UpperLimit}";
            returnValue.HasUpperLimit = true;
        }

        //Om båda värdena saknas
        if (returnValue.LowerLimit == null && returnValue.UpperLimit == null) {
            returnValue.HasValues = false;
        } else {
            //Om minst ett värde finns
            returnValue.HasValues = true;
        }
        return returnValue;
    }

    /// <summary>
    /// Builds screen reader text by placing the chosen limit between two resource strings. A null
    /// limit adds an empty string.
    /// </summary>
    private string SetAcessibilityTexts(MonitorItem monitorItem, bool isLower)
    {
        if (isLower)
        {
            return Strings.Monitor_Value_Under + monitorItem.LowerLimit.ToString() + Strings.Monitor_Value_Type;
        }
        else
        {
            return Strings.Monitor_Value_Over + monitorItem.UpperLimit.ToString() + Strings.Monitor_Value_Type;
        }
    }
    #endregion

    /// <summary>
    /// Marks positions within two groups split by CanHaveMonitor. In a group of two or more, the
    /// first item gets IsFirstItem and the last gets IsLastItem; a single item gets
    /// IsOnlyItemInList and IsLastItem. For CanHaveMonitor values true, true, false, the first item
    /// gets IsFirstItem, the second gets IsLastItem, and the third gets IsOnlyItemInList and
    /// IsLastItem. This method only sets flags and never clears them.
    /// </summary>
    private void SetSubscriptionsPositionValues()
    {
        //sätt pos för START
        List<MonitorViewItem> netListWithSubscription = MonitorViewItems.Where(i => i.CanHaveMonitor == true).ToList();
        var netFirstItem = netListWithSubscription.FirstOrDefault();
        var netLastItem = netListWithSubscription.LastOrDefault();
        if(netListWithSubscription.Count > 1)
        {
            netLastItem.IsLastItem = true;
            netFirstItem.IsFirstItem = true;
        }else if(netListWithSubscription.Count == 1 && netLastItem == netFirstItem)
        {
            netFirstItem.IsOnlyItemInList = true;
            netFirstItem.IsLastItem = true;
        }

        //sätt pos för SLUT
        List<MonitorViewItem> localListWithoutSubscription = MonitorViewItems.Where(i => i.CanHaveMonitor == false).ToList();
        var localFirstItem = localListWithoutSubscription.FirstOrDefault();
        var localLastItem = localListWithoutSubscription.LastOrDefault();
        // For an empty group both items are null, so nothing is flagged.
        if (localFirstItem != null && localLastItem != null)
        {
            if (localListWithoutSubscription.Count > 1)
            {
                localLastItem.IsLastItem = true;
                localFirstItem.IsFirstItem = true;
            }
            else if (localListWithoutSubscription.Count == 1 && localLastItem == localFirstItem)
            {
                localFirstItem.IsOnlyItemInList = true;
                localFirstItem.IsLastItem = true;
            }
        }

        // True only when both groups are non-empty, as in the true, true, false example above.
        IsBothLocalAndNotNetArea = MonitorViewItems.Any(x => x.CanHaveMonitor) 
            && MonitorViewItems.Any(y => y.CanHaveMonitor == false);
    }

    /// <summary>
    /// Any exception from the notification helper is logged and treated as notifications being off,
    /// which sends a switch-on to the settings popup.
    /// </summary>
    private async Task<bool> IsGlobalNotificationEnabled()
    {
        try
        {
            var isPushEnabled = await _notificationHelper.IsNotificationsEnabled();
            return isPushEnabled;
        } catch (Exception ex)
        {
            Logger.LogException(ex, GetType().ToString());
        }
        return false;
    }

    /// <summary>
    /// The setter is private; only the ChangeLimitValues command changes this flag.
    /// </summary>
    public bool IsCommandExecuting
    {
        get => isCommandExecuting;
        private set
        {
            if (isCommandExecuting == value) return;
            isCommandExecuting = value;
            OnPropertyChanged(nameof(IsCommandExecuting));
        }
    }

    public bool IsBothLocalAndNotNetArea
    {
        get => _isBothLocalAndNotNetArea;
        set
        {
            if (_isBothLocalAndNotNetArea == value) return;
            _isBothLocalAndNotNetArea = value;
            OnPropertyChanged(nameof(IsBothLocalAndNotNetArea));
        }
    }

    public bool IsPushEnabled
    {
        get => _isPushEnabled;
        set
        {
            if (_isPushEnabled == value) return;
            _isPushEnabled = value;
            OnPropertyChanged(nameof(IsPushEnabled));
        }
    }
}
