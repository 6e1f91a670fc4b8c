/*
 * Backs a subscriptions page: it sizes decorative layout values from the screen, loads
 * subscriptions from the subscription service into a bindable list, and marks the first, last or
 * only entry so each row can draw its corners and padding. Each time the page appears it loads the
 * list first and then registers for monitor and operating-info notification messages, and it
 * unregisters when the page disappears. A notification tap is passed in through stored preference
 * keys; the load step and the message handlers each check these keys and clear them. When a key
 * matches, the code selects a subscription, syncs data and navigates home.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using MvvmHelpers;
using ObveDex.Core;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Services;
using ObveDex.Maui.Helpers;

namespace ObveDex.Maui.ViewModels
{
    public class SubscriptionsViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing fields for bindable layout values; each matching property raises a change only
        /// when the value actually differs.
        /// </summary>
        private double _ellipseWidth;
        private double _ellipseHeight;
        private double _gridHeight;
        private double _logoTranslationY;
        private Thickness _logoMargin;
        private Thickness _ellipseLayoutBounds;

        public SubscriptionsViewModel()
        {
            // Display metrics are in physical pixels, so dividing by density gives
            // device-independent units; for example, 1080 px at density 2.75 gives about 392.7, so
            // the ellipse becomes about 492.7 wide and tall.
            var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            var height = mainDisplayInfo.Height / mainDisplayInfo.Density;
            var width = mainDisplayInfo.Width / mainDisplayInfo.Density;
            EllipseWidth = width + 100;
            // Both ellipse sides come from the width, so the ellipse is a circle 100 units wider
            // than the screen.
            EllipseHeight = width + 100;

            // Screens taller than 800 units push the logo down and get a taller grid; for example,
            // 2400 px at density 2.75 is about 872.7 units, which takes this branch, while shorter
            // screens pull the logo up by 50 and use a 350-unit grid.
            if (mainDisplayInfo.Height / mainDisplayInfo.Density > 800)
            {
                LogoMargin = new Thickness(0, 50, 0, 0);
                GridHeight = 450;
            }
            else
            {
                LogoMargin = new Thickness(0, -50, 0, 0);
                GridHeight = 350;
            }
        }

        /// <summary>
        /// Holds the view items that the page binds to; loading replaces its contents in place
        /// rather than assigning a new collection.
        /// </summary>
        private ObservableRangeCollection<SubscriptionViewItem> _subscriptions = [];

        /// <summary>
        /// This is async void because it overrides a lifecycle hook, so the catch here is the only
        /// place that sees exceptions from loading. Registration happens only after the load
        /// finishes.
        /// </summary>
        public override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                await LoadSubscriptions();
                SubscribeToNotifications();
            }
            catch (Exception e)
            {
                ShowExceptionDialog(e, true);
            }
        }

        /// <summary>
        /// Undoes the message registration made in OnAppearing, so a later appearance can register
        /// again without a duplicate registration.
        /// </summary>
        public override void Disappearing()
        {
            try
            {
                base.Disappearing();
                UnsubscribeToNotifications();
            }
            catch (Exception e)
            {
                Logger.LogException(e, GetType().ToString());
            }
        }

        /// <summary>
        /// Returns at once while another load is running, so overlapping appearances do not fill
        /// the list twice.
        /// </summary>
        private async Task LoadSubscriptions()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                var subs = await SubscriptionService.GetSubscriptionsAsync();
                // A null result empties the list instead of leaving stale rows from an earlier
                // load.
                if (subs == null)
                {
                    Subscriptions.Clear();
                }
                else
                    Subscriptions.ReplaceRange(subs.Select(x => new SubscriptionViewItem
                    {
                        Name = x.Name,
                        IsLocalNetArea = x.IsLocalNetArea,
                        IsLastItem = false,
                        IsFirstItem = false,
                        GroupId = x.GroupId,
                        IsFullmakt = x.IsFullmakt,
                        Services = x.Services,
                        ElAreaCode = x.ElAreaCode,
                        ShowDay = x.ShowDay,
                        ShowHour = x.ShowHour,
                        IsInactiveSubscription = x.IsInactiveSubscription,
                        SubscriptionAddress = x.SubscriptionAddress,
                        SubscriptionZipCode = x.SubscriptionZipCode,
                        SubscriptionCity = x.SubscriptionCity,
                        PostalLatitude = x.PostalLatitude,
                        PostalLongitude = x.PostalLongitude,
                    }));

                // Runs after the replacement so that the flags are set on the new items.
                SetSubscriptionsPositionValues();
                // Points the service at the new view item that shares the current subscription's
                // name, so later selection works on objects in this list; if no name matches, the
                // current subscription is left unchanged.
                if (Subscriptions.Any(x => x.Name == SubscriptionService.CurrentSubscription?.Name))
                {
                    SubscriptionService.SetCurrentSubscription(Subscriptions.FirstOrDefault(x =>
                        x.Name == SubscriptionService.CurrentSubscription?.Name));
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, GetType().ToString());
            }
            finally
            {
                // Runs even when loading throws, so the busy flag is always released and a pending
                // notification tap is still checked against whatever the list holds.
                IsBusy = false;
                CheckForNotificationAppLaunch();
            }
        }


        /// <summary>
        /// Handles a notification that launched or resumed the app, as recorded in preferences. The
        /// work runs on a background task that is not awaited, so this method returns before the
        /// check completes.
        /// </summary>
        private void CheckForNotificationAppLaunch()
        {
            try
            {
                Task.Run(() =>
                {
                    try
                    {
                        // The tapped flag is removed as soon as it is read, so the tap is handled
                        // only once, and GotoMonitor or GotoOperatingInfo then find nothing to act
                        // on.
                        if (Preferences.Default.ContainsKey("notificationTapped") &&
                            Preferences.Default.Get("notificationTapped", false))
                        {
                            Preferences.Default.Remove("notificationTapped");

                            // For a monitor message, the stored id is matched against the
                            // SubscriptionNr of each subscription's services to find the
                            // subscription it belongs to.
                            if (Preferences.Default.ContainsKey("messageType") &&
                                Preferences.Default.Get("messageType", "")
                                    .Equals("Bevakning"))
                            {
                                Preferences.Default.Remove("messageType");
                                if (Preferences.Default.ContainsKey("messageId"))
                                {
                                    // The id is copied into a local before the main-thread work is
                                    // queued, because the preference is removed right after
                                    // queueing.
                                    string id = Preferences.Default.Get("messageId", "");

                                    // Selecting the subscription, syncing and Shell navigation
                                    // touch UI-bound state, so they are posted to the main thread
                                    // from the background task.
                                    MainThread.BeginInvokeOnMainThread(async () =>
                                    {
                                        try
                                        {
                                            var subscription = Subscriptions
                                                ?.FirstOrDefault(x => x.Services.Any(a =>
                                                    a.SubscriptionNr.Equals(id)));
                                            if (subscription != null)
                                            {
                                                SubscriptionService.SetCurrentSubscription(subscription);
                                                TriggerUpdateOfSubscriptionRelatedProperties();
                                                var monitorService = DependencyResolver.Resolve<IMonitorService>();
                                                await monitorService.SyncMonitorTriggedItemsAsync();
                                                // Navigation first goes to HomeInternal and then to
                                                // HomePage, in that order.
                                                await Shell.Current.GoToAsync("//HomeInternal");
                                                await Shell.Current.GoToAsync("//HomePage");
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            e.Print();
                                        }
                                    });
                                }

                                Preferences.Default.Remove("messageId");
                            }
                            else if (Preferences.Default.ContainsKey("messageType") &&
                                     Preferences.Default.Get("messageType", "").Equals("Driftmeddelanden"))
                            {
                                Preferences.Default.Remove("messageType");
                                if (Preferences.Default.ContainsKey("messageId"))
                                {
                                    string id = Preferences.Default.Get("id", "");

                                    // For an operating message, no matching is done: the first
                                    // subscription in the list is selected.
                                    MainThread.BeginInvokeOnMainThread(async () =>
                                    {
                                        try
                                        {
                                            var subscription = Subscriptions
                                                ?.FirstOrDefault();
                                            if (subscription != null)
                                            {
                                                SubscriptionService.SetCurrentSubscription(subscription);
                                                TriggerUpdateOfSubscriptionRelatedProperties();
                                                var monitorService = DependencyResolver.Resolve<IMonitorService>();
                                                await monitorService.SyncMonitorTriggedItemsAsync();
                                                await Shell.Current.GoToAsync("//HomeInternal");
                                                await Shell.Current.GoToAsync("//HomePage");
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            e.Print();
                                        }
                                    });
                                }

                                Preferences.Default.Remove("messageId");
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        e.Print();
                    }
                });
            }
            catch (Exception e)
            {
                e.Print();
            }
        }

        public void SubscribeToNotifications()
        {
            try
            {
                // The messenger holds the recipient weakly. Registering the same recipient twice
                // for one message type throws, and the catch logs that case.
                WeakReferenceMessenger.Default.Register<MonitorNotificationMessage>(this, HandleNotificationEvent);
                WeakReferenceMessenger.Default.Register<OperatingInfoNotificationMessage>(this,
                    HandleNotificationEvent);
            }
            catch (Exception e)
            {
                Logger.LogException(e, GetType().ToString());
            }
        }

        public void UnsubscribeToNotifications()
        {
            try
            {
                WeakReferenceMessenger.Default.Unregister<MonitorNotificationMessage>(this);
                WeakReferenceMessenger.Default.Unregister<OperatingInfoNotificationMessage>(this);
            }
            catch (Exception e)
            {
                Logger.LogException(e, GetType().ToString());
            }
        }

        /// <summary>
        /// Async void matches the messenger's handler shape; GotoMonitor catches its own
        /// exceptions, so none escape from here.
        /// </summary>
        private async void HandleNotificationEvent(object recipient, MonitorNotificationMessage message)
        {
            await GotoMonitor(message.Value);
        }

        private async void HandleNotificationEvent(object recipient, OperatingInfoNotificationMessage message)
        {
            await GotoOperatingInfo(message.Value);
        }

        /// <summary>
        /// Acts only while a tapped monitor notification is still pending in preferences. Whichever
        /// of this method and CheckForNotificationAppLaunch clears the flags first is the only one
        /// that navigates.
        /// </summary>
        private async Task GotoMonitor(string id)
        {
            try
            {
                if (Preferences.Default.ContainsKey("notificationTapped") &&
                    Preferences.Default.Get("notificationTapped", false) &&
                    Preferences.Default.ContainsKey("messageType") &&
                    Preferences.Default.Get("messageType", "")
                        .Equals("Bevakning"))
                {
                    Preferences.Default.Remove("messageType");
                    Preferences.Default.Remove("notificationTapped");
                    // If no service number matches the id, the flags are still cleared and nothing
                    // else happens.
                    var subscription = Subscriptions
                        ?.FirstOrDefault(x => x.Services.Any(a => a.SubscriptionNr.Equals(id)));
                    if (subscription != null)
                    {
                        SubscriptionService.SetCurrentSubscription(subscription);
                        TriggerUpdateOfSubscriptionRelatedProperties();
                        var monitorService = DependencyResolver.Resolve<IMonitorService>();
                        await monitorService.SyncMonitorTriggedItemsAsync();
                        await Shell.Current.GoToAsync("//HomeInternal");
                        await Shell.Current.GoToAsync("//HomePage");
                    }
                }
            }
            catch (Exception e)
            {
                e.Print();
                Logger.LogException(e, this.GetType()?.ToString());
            }
        }

        /// <summary>
        /// Same flow as GotoMonitor for operating messages, except that it picks the first
        /// subscription and syncs operating info instead of monitor items.
        /// </summary>
        private async Task GotoOperatingInfo(string id)
        {
            try
            {
                if (Preferences.Default.ContainsKey("notificationTapped") &&
                    Preferences.Default.Get("notificationTapped", false) &&
                    Preferences.Default.ContainsKey("messageType") &&
                    Preferences.Default.Get("messageType", "")
                        .Equals("Driftmeddelanden"))
                {
                    Preferences.Default.Remove("messageType");
                    Preferences.Default.Remove("notificationTapped");
                    var subscription = Subscriptions
                        ?.FirstOrDefault();
                    if (subscription != null)
                    {
                        SubscriptionService.SetCurrentSubscription(subscription);
                        TriggerUpdateOfSubscriptionRelatedProperties();
                        var operatingInfoService = DependencyResolver.Resolve<IOperatingInfoService>();
                        await operatingInfoService.SyncOperatingInfoAsync();
                        await Shell.Current.GoToAsync("//HomeInternal");
                        await Shell.Current.GoToAsync("//HomePage");
                    }
                }
            }
            catch (Exception e)
            {
                e.Print();
                Logger.LogException(e, this.GetType()?.ToString());
            }
        }

        /// <summary>
        /// The setter skips notification when Equals reports the same collection; LoadSubscriptions
        /// changes the items in place and does not call this setter.
        /// </summary>
        public ObservableRangeCollection<SubscriptionViewItem> Subscriptions
        {
            get => _subscriptions;
            set
            {
                if (Equals(_subscriptions, value)) return;
                _subscriptions = value;
                OnPropertyChanged(nameof(Subscriptions));
            }
        }

        /// <summary>
        /// With two or more items, the first and last are flagged. A single item is flagged as both
        /// only and last but not first, so it gets bottom-rounded corners. An empty list sets
        /// nothing.
        /// </summary>
        private void SetSubscriptionsPositionValues()
        {
            var first = Subscriptions.FirstOrDefault();
            var last = Subscriptions.LastOrDefault();
            // The count check comes before any dereference, so first and last are non-null
            // whenever they are used.
            if (Subscriptions.Count > 1)
            {
                last.IsLastItem = true;
                first.IsFirstItem = true;
            }
            else if (Subscriptions.Count == 1)
            {
                if (last == first)
                {
                    first.IsOnlyItemInList = true;
                    first.IsLastItem = true;
                }
            }
        }

        /// <summary>
        /// Each layout property below follows the same pattern: the setter returns early when the
        /// value is equal, then stores it and notifies.
        /// </summary>
        public double EllipseWidth
        {
            get => _ellipseWidth;
            set
            {
                if (_ellipseWidth == value) return;
                _ellipseWidth = value;
                OnPropertyChanged(nameof(EllipseWidth));
            }
        }

        public double EllipseHeight
        {
            get => _ellipseHeight;
            set
            {
                if (_ellipseHeight == value) return;
                _ellipseHeight = value;
                OnPropertyChanged(nameof(EllipseHeight));
            }
        }

        public double GridHeight
        {
            get => _gridHeight;
            set
            {
                if (_gridHeight == value) return;
                _gridHeight = value;
                OnPropertyChanged(nameof(GridHeight));
            }
        }

        public double LogoTranslationY
        {
            get => _logoTranslationY;
            set
            {
                if (_logoTranslationY == value) return;
                _logoTranslationY = value;
                OnPropertyChanged(nameof(LogoTranslationY));
            }
        }

        public Thickness LogoMargin
        {
            get => _logoMargin;
            set
            {
                if (_logoMargin == value) return;
                _logoMargin = value;
                OnPropertyChanged(nameof(LogoMargin));
            }
        }

        public Thickness EllipseLayoutBounds
        {
            get => _ellipseLayoutBounds;
            set
            {
                if (_ellipseLayoutBounds == value) return;
                _ellipseLayoutBounds = value;
                OnPropertyChanged(nameof(EllipseLayoutBounds));
            }
        }
    }

    /// <summary>
    /// A subscription item that also tracks its position in the list; CornerRadius and Thickness
    /// are computed from that position, so the flag setters also notify those properties.
    /// </summary>
    public class SubscriptionViewItem : SubscriptionItem, INotifyPropertyChanged
    {
        bool isOnlyItemInList = false;
        bool isLastItem;
        bool isFirstItem;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsOnlyItemInList
        {
            get => isOnlyItemInList;
            set
            {
                if (isOnlyItemInList == value) return;
                isOnlyItemInList = value;
                // Thickness depends on this flag, so bindings on it are refreshed as well.
                OnPropertyChanged(nameof(Thickness));
                OnPropertyChanged(nameof(IsOnlyItemInList));
            }
        }

        public bool IsLastItem
        {
            get => isLastItem;
            set
            {
                if (isLastItem == value) return;
                isLastItem = value;
                // Both computed properties read this flag, so both are notified before the flag
                // itself.
                OnPropertyChanged(nameof(CornerRadius));
                OnPropertyChanged(nameof(Thickness));
                OnPropertyChanged(nameof(IsLastItem));
            }
        }

        public bool IsFirstItem
        {
            get => isFirstItem;
            set
            {
                if (isFirstItem == value) return;
                isFirstItem = value;
                OnPropertyChanged(nameof(CornerRadius));
                OnPropertyChanged(nameof(Thickness));
                OnPropertyChanged(nameof(IsFirstItem));
            }
        }

        /// <summary>
        /// Gives rounded top corners to a first item that is not last, rounded bottom corners to a
        /// last item that is not first, and square corners otherwise. For example, a single item
        /// (last, not first) rounds only its bottom.
        /// </summary>
        public CornerRadius CornerRadius
        {
            get
            {
                if (IsFirstItem && !IsLastItem)
                {
                    return new CornerRadius(20, 20, 0, 0);
                }

                if (!IsFirstItem && IsLastItem)
                {
                    return new CornerRadius(0, 0, 20, 20);
                }

                return new CornerRadius(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Branches are tried in order. On iOS, a first item that is not last reaches the branch
        /// that returns 16,8,16,0, leaving no bottom padding; the only item is caught earlier by
        /// the only-item branch. Every other case returns 16,8,16,8.
        /// </summary>
        public Thickness Thickness
        {
            get
            {
                if (!IsLastItem && !IsFirstItem && DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    return new Thickness(16,8,16,8);
                }
                else if (!IsLastItem && !IsFirstItem && DeviceInfo.Platform == DevicePlatform.Android)
                {
                    return new Thickness(16,8,16,8);
                }
                else if (IsOnlyItemInList && DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    return new Thickness(16,8,16,8);
                }
                else if (IsOnlyItemInList && DeviceInfo.Platform == DevicePlatform.Android)
                {
                    return new Thickness(16,8,16,8);
                }
                else if (IsLastItem && DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    return new Thickness(16,8,16,8);
                }
                else if (IsFirstItem && DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    return new Thickness(16,8,16,0);
                }
                else if (IsLastItem && DeviceInfo.Platform == DevicePlatform.Android)
                {
                    return new Thickness(16,8,16,8);
                }
                else if (IsFirstItem && DeviceInfo.Platform == DevicePlatform.Android)
                {
                    return new Thickness(16,8,16,8);
                }
                return new Thickness(16,8,16,8);
            }
            
        }

        /// <summary>
        /// Raises PropertyChanged on the item itself; the item does not use the view model's
        /// notifier.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
