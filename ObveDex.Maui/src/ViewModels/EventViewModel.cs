/*
 * Builds a day-grouped, filterable list of events from three item collections: monitor triggers,
 * operating information and energy advice. LoadAllDataAsync drives the flow, on appearing and on
 * subscription change. LoadEventsData turns each collection into EventItemViewModel rows,
 * GroupAndSortEvents buckets them by day into EventGroups, and FilterEvents derives
 * FilteredEventGroups from the selection flags. SetSelectedEventCommand changes those flags and
 * re-runs FilterEvents over the groups already loaded, without fetching again. OpenPageCommand
 * navigates by event type, and Disappearing reports every still-unseen item as seen through the
 * three services.
 */
using Microsoft.AppCenter.Analytics;
using CommunityToolkit.Maui.Extensions;
using MvvmHelpers;
using ObveDex.Core;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Enums;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Maui.Helpers;
using System.Windows.Input;

namespace ObveDex.Maui.ViewModels
{
    /// <summary>
    /// Exposes the unfiltered groups, the filtered groups for display, one selection flag per event
    /// type and one filter-visibility flag per type; the views bind to these.
    /// </summary>
    public class EventViewModel : BaseViewModel
    {
        /// <summary>
        /// Both commands are created on first read of their properties through ??=, so every
        /// binding gets the same instance.
        /// </summary>
        private ICommand openPageCommand, setSelectedEventCommand;

        /// <summary>
        /// Holds every loaded event grouped by day; LoadAllDataAsync refills it in place with
        /// ReplaceRange instead of assigning a new collection, so bindings keep the same instance.
        /// </summary>
        private ObservableRangeCollection<EventItemGroup> eventGroups = new ObservableRangeCollection<EventItemGroup>();

        /// <summary>
        /// The subset of EventGroups that matches the current selection; FilterEvents rebuilds it
        /// in place.
        /// </summary>
        private ObservableRangeCollection<EventItemGroup> filteredEventGroups = new ObservableRangeCollection<EventItemGroup>();

        /// <summary>
        /// The selection starts on "all", so the first FilterEvents pass copies every event; the
        /// filter-visibility flags start false and LoadEventsData raises them per source.
        /// </summary>
        private bool isCommandExecuting = false, allSelected = true, monitorSelected = false, operatinginformationSelected = false, insightsSelected = false, anomaliesSelected = false, energyAdviceSelected = false, isFilterMonitorVisible, isFilterOperatingInfoVisible, isFilterInsightsVisible, isFilterAnomaliesVisible, isFilterEnergyAdviceVisible, isBusyLoadEvents = false, eventsExist = false;

        private readonly IMonitorService _monitorService;

        private readonly IOperatingInfoService _operatingInfoService;

        private readonly ISmartInsightsService _smartInsightsService;

        #region -- Constructor --

        /// <summary>
        /// The three services are used only by SetItemsAsSeen to report items as seen.
        /// </summary>
        public EventViewModel(
            IMonitorService monitorService,
            IOperatingInfoService operatingInfoService,
            ISmartInsightsService smartInsightsService)
        {
            _monitorService = monitorService;
            _operatingInfoService = operatingInfoService;
            _smartInsightsService = smartInsightsService;

            // The handler returns a Task, so the event's delegate type is awaitable; a
            // subscription change reloads the page through the handler below.
            SubscriptionService.CurrentSubscriptionChanged += SubscriptionService_CurrentSubscriptionChanged;

            // Starts in the busy state, so a loading indicator bound to IsBusyLoadEvents shows
            // until the first LoadAllDataAsync finishes.
            IsBusyLoadEvents = true;
        }

        #endregion

        #region -- Overrides --

        /// <summary>
        /// This is async void, so callers cannot observe failures; the catch below logs them
        /// instead of letting them escape.
        /// </summary>
        public override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // Always load object as we might be coming back from details, no need to get data from server
                await LoadAllDataAsync();
            }
            catch (Exception ex)
            {
                ex.Print();
                Logger.LogException(ex, GetType().ToString());
            }
        }

        /// <summary>
        /// Leaving the page is where items count as seen, so unseen markers stay visible while the
        /// user is looking at them.
        /// </summary>
        public override void Disappearing()
        {
            try
            {
                base.Disappearing();

                // Any exception from a service call is logged rather than shown, so leaving the
                // page is never blocked by a dialog.
                SetItemsAsSeen();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, GetType().ToString());
            }
        }

        /// <summary>
        /// Unlike the other lifecycle hooks, a failure here is shown to the user through a dialog
        /// instead of only being logged.
        /// </summary>
        public override void OnInitialize()
        {
            try
            {
                base.OnInitialize();
            }
            catch (Exception ex)
            {
                ShowExceptionDialog(ex);
            }
        }

        /// <summary>
        /// Passes false to LoadAllDataAsync so that a reload triggered by a subscription switch
        /// shows no connection alert; a reload from OnAppearing keeps the default true.
        /// </summary>
        private async Task SubscriptionService_CurrentSubscriptionChanged(object sender, SubscriptionItem e)
        {
            try
            {
                // Runs before the reload so properties that depend on the subscription are
                // refreshed even if loading fails.
                TriggerUpdateOfSubscriptionRelatedProperties();

                // Load on subscription change
                await LoadAllDataAsync(false);
            }
            catch (Exception ex)
            {
                ex.Print();
                Logger.LogException(ex, GetType().ToString());
            }
        }

        #endregion

        #region -- Public helpers --

        /// <summary>
        /// Reloads everything and rebuilds both grouped collections. If IsBusy is already set it
        /// returns at once and leaves IsBusyLoadEvents as it was.
        /// </summary>
        private async Task LoadAllDataAsync(bool showConnectionAlert = true)
        {
            if (IsBusy)
            {
                return;
            }

            try
            {
                IsBusyLoadEvents = true;
                // All filter buttons are hidden first; LoadEventsData shows only those whose
                // source has items, so a type that became empty after a reload loses its button.
                IsFilterMonitorVisible = false;
                IsFilterOperatingInfoVisible = false;
                IsFilterInsightsVisible = false;
                IsFilterAnomaliesVisible = false;
                IsFilterEnergyAdviceVisible = false;

                // Always asks for a cache refresh; showConnectionAlert passes through unchanged.
                var events = await LoadEventsData(true, showConnectionAlert);
                var groupedEvents = GroupAndSortEvents(events);

                // EventGroups must hold the new data before FilterEvents runs, because
                // FilterEvents reads it.
                EventGroups.ReplaceRange(groupedEvents);

                FilterEvents();

                // Based on the unfiltered groups, so the empty state means no events at all, not
                // just none for the chosen filter.
                EventsExist = EventGroups?.Any() ?? false;
            }
            catch (Exception ex)
            {
                ex.Print();
                Logger.LogException(ex, GetType().ToString());
            }
            finally
            {
                // Runs even when loading throws, so the busy indicator always clears after a load
                // that got past the IsBusy check.
                IsBusyLoadEvents = false;
            }
        }

        /// <summary>
        /// Load all relevant data for events page.
        /// Note: All data might be cached from dashboard.
        /// </summary>
        private async Task<List<EventItemViewModel>> LoadEventsData(bool requestForCacheRefresh = false, bool showConnectionAlert = true)
        {
            // The three collections are read only when LoadEventInfoAsync returns true. On any
            // exception an empty list is returned, so the caller clears the page instead of
            // keeping stale groups.
            try
            {
                var loaded = await LoadEventInfoAsync(requestForCacheRefresh, true, true, true, showConnectionAlert);

                var filterCount = 0;

                var events = new List<EventItemViewModel>();

                // Each block maps one source onto the shared row shape: Title, two text lines,
                // button text and icon by type, a sort Date and the unseen marker.
                if (loaded && (MonitorTriggedViewItemViewModels?.Any() ?? false))
                {
                    // filterCount is incremented once per non-empty source.
                    filterCount++;

                    IsFilterMonitorVisible = true;

                    foreach (var item in MonitorTriggedViewItemViewModels)
                    {
                        // Monitor rows use the notification date both as FirstText and as the
                        // grouping Date.
                        events.Add(new EventItemViewModel
                        {
                            Title = item.FirstLabelText,
                            FirstText = item.DateLabelText,
                            SecondText = item.SecondLabelText,
                            ButtonText = EventHelper.GetButtonText(EventType.Monitor),
                            Icon = EventHelper.GetEventIcon(EventType.Monitor),
                            Date = item.NotificationDate,
                            EventType = EventType.Monitor,
                            IsUnseen = item.IsUnseen,
                        });
                    }
                }

                if (loaded && (OperatingInformationItemViewModels?.Any() ?? false))
                {
                    filterCount++;

                    IsFilterOperatingInfoVisible = true;

                    foreach (var item in OperatingInformationItemViewModels)
                    {
                        // Operating information is the only source that sets IsOperatingInfo; its
                        // start and end times fill the two text lines, and Created is the grouping
                        // Date.
                        events.Add(new EventItemViewModel
                        {
                            Title = item.Title,
                            FirstText = item.StartTime,
                            SecondText = item.EndTime,
                            ButtonText = EventHelper.GetButtonText(EventType.OperatingInfo),
                            Icon = EventHelper.GetEventIcon(EventType.OperatingInfo),
                            Date = item.Created,
                            EventType = EventType.OperatingInfo,
                            IsOperatingInfo = true,
                            IsUnseen = item.IsUnseen
                        });
                    }
                }

                if (loaded && (EnergyAdviceItemViewModels?.Any() ?? false))
                {
                    filterCount++;

                    IsFilterEnergyAdviceVisible = true;

                    foreach (var item in EnergyAdviceItemViewModels)
                    {
                        // Energy advice is grouped by ActivatedAt; Subtitle and Content fill the
                        // two text lines.
                        events.Add(new EventItemViewModel
                        {
                            Title = item.Title,
                            FirstText = item.Subtitle,
                            SecondText = item.Content,
                            ButtonText = EventHelper.GetButtonText(EventType.EnergyAdvice),
                            Icon = EventHelper.GetEventIcon(EventType.EnergyAdvice),
                            Date = item.ActivatedAt,
                            EventType = EventType.EnergyAdvice,
                            IsUnseen = item.IsUnseen,
                        });
                    }
                }

                // Rows are appended monitor first, then operating information, then energy advice.
                // GroupBy keeps that order inside each day, so this is the order within a group.
                // No Insights rows are produced here.
                return events;
            }
            catch (Exception ex)
            {
                ex.Print();
                Logger.LogException(ex, GetType().ToString());

                return new List<EventItemViewModel>();
            }
        }

        /// <summary>
        /// Groups rows by calendar day. The key uses a fixed-width, zero-padded yyyy-MM-dd form, so
        /// comparing keys as strings matches comparing dates, and the descending sort puts the
        /// newest day first. Rows without a Date share the key "9999-99-99", which is greater than
        /// any real date key, so that group comes first and gets an empty Title. A dated group's
        /// Title is built from its first row, as "day name, day number lowercase month name".
        /// </summary>
        private List<EventItemGroup> GroupAndSortEvents(List<EventItemViewModel> events)
        {
            // Group the events by date and convert to EventItemGroup
            List<EventItemGroup> groupedEvents = events
                .GroupBy(eventObject => eventObject.Date?.ToString("yyyy-MM-dd") ?? "9999-99-99")
                .Select(group => new EventItemGroup
                {
                    Title = group.First().Date.HasValue
                        ? $"{group.First().Date?.GetDayName()}, {group.First().Date?.Day} {group.First().Date?.GetMonthName().ToLower()}"
                        : "",
                    Grouping = group.Key,
                    Show = group.Any(),
                    Events = group.ToList()
                })
                .OrderByDescending(group => group.Grouping)
                .ToList();

            return groupedEvents;
        }

        /// <summary>
        /// Is public and has no guard of its own, so it can be called outside Disappearing. Each of
        /// the three sources is walked, and only items still flagged unseen are reported to their
        /// service.
        /// </summary>
        public void SetItemsAsSeen()
        {
            if (MonitorTriggedViewItemViewModels?.Any() ?? false)
            {
                foreach (var item in MonitorTriggedViewItemViewModels)
                {
                    if (item.IsUnseen)
                    {
                        // Monitor and operating-information items are identified by Id.
                        _monitorService.MarkMonitorTriggedItemAsSeen(item.Id);
                    }
                }
            }

            if (OperatingInformationItemViewModels?.Any() ?? false)
            {
                foreach (var item in OperatingInformationItemViewModels)
                {
                    if (item.IsUnseen)
                    {
                        _operatingInfoService.MarkOperatingInfoAsSeen(item.Id);
                    }
                }
            }

            if (EnergyAdviceItemViewModels?.Any() ?? false)
            {
                foreach (var item in EnergyAdviceItemViewModels)
                {
                    if (item.IsUnseen)
                    {
                        // Energy advice is reported by SeenId rather than Id.
                        _smartInsightsService.MarkEnergyAdviceItemAsSeen(item.SeenId);
                    }
                }
            }
        }

        #endregion

        #region -- Public properties --

        /// <summary>
        /// Grouped eventgroups
        /// </summary>
        public ObservableRangeCollection<EventItemGroup> EventGroups
        {
            // The setters below raise PropertyChanged only when the value actually changes.
            // Assigning the current instance or value again therefore triggers no binding update.
            get => eventGroups;
            set
            {
                if (Equals(eventGroups, value))
                {
                    return;
                }

                eventGroups = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// FilterEvents fills this collection in place, so a view bound to it keeps the same
        /// instance across filter changes and reloads.
        /// </summary>
        public ObservableRangeCollection<EventItemGroup> FilteredEventGroups
        {
            get => filteredEventGroups;
            set
            {
                if (Equals(filteredEventGroups, value))
                {
                    return;
                }

                filteredEventGroups = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Opens the page that belongs to the tapped event. The bound parameter must be an
        /// EventItemViewModel, otherwise nothing happens. IsCommandExecuting rejects a second tap
        /// while a navigation is still running.
        /// </summary>
        public ICommand OpenPageCommand => openPageCommand ??= new Command(async (param) =>
        {
            EventItemViewModel eventItemViewModel = param as EventItemViewModel;

            if (eventItemViewModel == null)
                return;

            if (IsCommandExecuting)
            {
                return;
            }

            IsCommandExecuting = true;

            try
            {
                // The current Shell location is converted to a relative path and passed as
                // "sourcePagePath". Only the monitor and energy-advice routes send it.
                var pagePath = PathHelper.TransformAbsolutePathToRelative(Shell.Current.CurrentState.Location.OriginalString);

                var navParam = new Dictionary<string, object>
                {
                    { "sourcePagePath", pagePath }
                };

                switch (eventItemViewModel.EventType)
                {
                    case EventType.OperatingInfo:
                        // Operating information always goes to the same absolute route and carries
                        // no parameters.
                        await MainThread.InvokeOnMainThreadAsync(async () =>
                        {
                            await Shell.Current.GoToAsync("//OperatingInformationPage");
                        });
                        break;
                    case EventType.Monitor:
                        await MainThread.InvokeOnMainThreadAsync(async () =>
                        {
                            // NB: If the app is run on IOS, we need to go the ConsumptionPage first for it to navigate correctly, expected OS behavior
                            if (DeviceInfo.Platform == DevicePlatform.iOS)
                            {
                                // On iOS the consumption root is opened first and ServicesPage is
                                // pushed onto it in a second call. The root depends on
                                // IsExternalUser.
                                if (await IsExternalUser())
                                {
                                    await Shell.Current.GoToAsync("//ConsumptionPageExternal");
                                    await Shell.Current.GoToAsync("ServicesPage", navParam);
                                }
                                else
                                {
                                    await Shell.Current.GoToAsync("//ConsumptionPage");
                                    await Shell.Current.GoToAsync("ServicesPage", navParam);
                                }
                            }
                            else
                            {
                                if (await IsExternalUser())
                                {
                                    // On other platforms one combined route both selects the root
                                    // and pushes ServicesPage.
                                    await Shell.Current.GoToAsync("//ConsumptionPageExternal/ServicesPage", navParam);
                                }
                                else
                                {
                                    await Shell.Current.GoToAsync("//ConsumptionPage/ServicesPage", navParam);
                                }
                            }
                        });
                        break;
                    case EventType.EnergyAdvice:
                        await MainThread.InvokeOnMainThreadAsync(async () =>
                        {
                            // We need to go to the ConsumptionPage first for it to navigate correctly
                            if (DeviceInfo.Platform == DevicePlatform.iOS)
                            {
                                if (await IsExternalUser())
                                {
                                    // Same two-step pattern as Monitor, but here navParam is
                                    // passed to both calls, the root and EnergyAdvisorPage.
                                    await Shell.Current.GoToAsync("//ConsumptionPageExternal", navParam);
                                    await Shell.Current.GoToAsync("EnergyAdvisorPage", navParam);
                                }
                                else
                                {
                                    await Shell.Current.GoToAsync("//ConsumptionPage", navParam);
                                    await Shell.Current.GoToAsync("EnergyAdvisorPage", navParam);
                                }

                            }
                            else
                            {
                                if (await IsExternalUser())
                                {
                                    await Shell.Current.GoToAsync("//ConsumptionPageExternal/EnergyAdvisorPage", navParam);
                                }
                                else
                                {
                                    await Shell.Current.GoToAsync("//ConsumptionPage/EnergyAdvisorPage", navParam);
                                }
                            }
                        });
                        break;
                    case EventType.Insights:
                        await MainThread.InvokeOnMainThreadAsync(async () =>
                        {
                            // Insights opens only the consumption root, either the external or the
                            // local one, without a parameter.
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
                }
            }
            catch (Exception ex)
            {
                ex.Print();
                Logger.LogException(ex, GetType().ToString());
            }
            finally
            {
                // Released in finally, so a failed navigation does not block later taps.
                IsCommandExecuting = false;
            }
        });

        /// <summary>
        /// Keeps only the rows that match the selected type. The if/else chain checks All first and
        /// then the other flags in order, so the first true flag decides. No branch covers
        /// AnomaliesSelected: then, as with no flag at all, every group gets an empty list and is
        /// dropped. The Insights branch matches only rows of type Insights, and LoadEventsData
        /// creates none.
        /// </summary>
        private void FilterEvents()
        {
            var localFilteredEventGroups = new List<EventItemGroup>();

            foreach (var eventGroup in EventGroups)
            {
                var rawEvents = new List<EventItemViewModel>();
                if (AllSelected)
                {
                    rawEvents = eventGroup.Events.ToList();
                }
                else if (OperatinginformationSelected)
                {
                    rawEvents = eventGroup.Events.Where(x => x.EventType.Equals(EventType.OperatingInfo)).ToList();
                }
                else if (MonitorSelected)
                {
                    rawEvents = eventGroup.Events.Where(x => x.EventType.Equals(EventType.Monitor)).ToList();
                }
                else if (InsightsSelected)
                {
                    rawEvents = eventGroup.Events.Where(x => x.EventType.Equals(EventType.Insights)).ToList();
                }
                else if (EnergyAdviceSelected)
                {
                    rawEvents = eventGroup.Events.Where(x => x.EventType.Equals(EventType.EnergyAdvice)).ToList();
                }

                // Do not add event if no events exists by filter
                if (rawEvents.Any())
                {
                    // The filtered group gets a fresh row list but keeps the source Title;
                    // Grouping is not copied.
                    localFilteredEventGroups.Add(new EventItemGroup
                    {
                        Title = eventGroup.Title,
                        Show = rawEvents.Any(),
                        Events = rawEvents
                    });
                }
            }

            FilteredEventGroups.ReplaceRange(localFilteredEventGroups);
        }

        /// <summary>
        /// SetSelectedEvent command
        /// </summary>
        public ICommand SetSelectedEventCommand => setSelectedEventCommand ??= new Command(async (param) =>
        {
            var value = param as string;

            if (value == null) return;

            var type = int.Parse(value);

            // All flags are cleared first so that at most one is true afterwards; an index outside
            // 0 to 5 leaves none set.
            AllSelected = false;
            MonitorSelected = false;
            OperatinginformationSelected = false;
            InsightsSelected = false;
            AnomaliesSelected = false;
            EnergyAdviceSelected = false;

            switch (type)
            {
                case 0:
                    AllSelected = true;
                    break;
                case 1:
                    OperatinginformationSelected = true;
                    break;
                case 2:
                    MonitorSelected = true;
                    break;
                case 3:
                    InsightsSelected = true;
                    break;
                case 4:
                    AnomaliesSelected = true;
                    break;
                case 5:
                    EnergyAdviceSelected = true;
                    break;
            }

            // Filters only the data already in EventGroups; no reload takes place.
            FilterEvents();
        });

        /// <summary>
        /// A user counts as external when none of the subscriptions has IsLocalNetArea set. An
        /// empty subscription list therefore also counts as external, since Any is false and is
        /// negated.
        /// </summary>
        private async Task<bool> IsExternalUser()
        {
            return !(await SubscriptionService.GetSubscriptionsAsync()).Any(x => x.IsLocalNetArea);
        }

        /// <summary>
        /// The setter is private, so only OpenPageCommand sets and clears this guard.
        /// </summary>
        public bool IsCommandExecuting
        {
            get => isCommandExecuting;
            private set
            {
                if (isCommandExecuting == value)
                {
                    return;
                }

                isCommandExecuting = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This and the other selection flags are set only through SetSelectedEventCommand, which
        /// keeps at most one of them true at a time.
        /// </summary>
        public bool AllSelected
        {
            get => allSelected;
            set
            {
                if (allSelected == value)
                {
                    return;
                }

                allSelected = value;
                OnPropertyChanged();
            }
        }

        public bool MonitorSelected
        {
            get => monitorSelected;
            set
            {
                if (monitorSelected == value)
                {
                    return;
                }

                monitorSelected = value;
                OnPropertyChanged();
            }
        }

        public bool OperatinginformationSelected
        {
            get => operatinginformationSelected;
            set
            {
                if (operatinginformationSelected == value)
                {
                    return;
                }

                operatinginformationSelected = value;
                OnPropertyChanged();
            }
        }

        public bool InsightsSelected
        {
            get => insightsSelected;
            set
            {
                if (insightsSelected == value)
                {
                    return;
                }

                insightsSelected = value;
                OnPropertyChanged();
            }
        }

        public bool AnomaliesSelected
        {
            get => anomaliesSelected;
            set
            {
                if (anomaliesSelected == value)
                {
                    return;
                }

                anomaliesSelected = value;
                OnPropertyChanged();
            }
        }

        public bool EnergyAdviceSelected
        {
            get => energyAdviceSelected;
            set
            {
                if (energyAdviceSelected == value)
                {
                    return;
                }

                energyAdviceSelected = value;
                OnPropertyChanged();
            }
        }

        public bool IsFilterMonitorVisible
        {
            get => isFilterMonitorVisible;
            set
            {
                if (isFilterMonitorVisible == value)
                {
                    return;
                }

                isFilterMonitorVisible = value;
                OnPropertyChanged();
            }
        }

        public bool IsFilterOperatingInfoVisible
        {
            get => isFilterOperatingInfoVisible;
            set
            {
                if (isFilterOperatingInfoVisible == value)
                {
                    return;
                }

                isFilterOperatingInfoVisible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// In this class this flag and IsFilterAnomaliesVisible are only ever reset to false by
        /// LoadAllDataAsync; nothing here sets them to true.
        /// </summary>
        public bool IsFilterInsightsVisible
        {
            get => isFilterInsightsVisible;
            set
            {
                if (isFilterInsightsVisible == value)
                {
                    return;
                }

                isFilterInsightsVisible = value;
                OnPropertyChanged();
            }
        }

        public bool IsFilterAnomaliesVisible
        {
            get => isFilterAnomaliesVisible;
            set
            {
                if (isFilterAnomaliesVisible == value)
                {
                    return;
                }

                isFilterAnomaliesVisible = value;
                OnPropertyChanged();
            }
        }

        public bool IsFilterEnergyAdviceVisible
        {
            get => isFilterEnergyAdviceVisible;
            set
            {
                if (isFilterEnergyAdviceVisible == value)
                {
                    return;
                }

                isFilterEnergyAdviceVisible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set true in the constructor and at the start of each load that passes the IsBusy check;
        /// cleared in LoadAllDataAsync's finally block.
        /// </summary>
        public bool IsBusyLoadEvents
        {
            get => isBusyLoadEvents;
            set
            {
                if (isBusyLoadEvents == value)
                {
                    return;
                }

                isBusyLoadEvents = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Handle state when events exists/does not exist
        /// </summary>
        public bool EventsExist
        {
            // Updated once per LoadAllDataAsync; filter changes do not touch it.
            get => eventsExist;
            set

            {
                if (eventsExist == value)
                {
                    return;
                }

                eventsExist = value;
                OnPropertyChanged();
            }
        }
        
        #endregion
    }
}
