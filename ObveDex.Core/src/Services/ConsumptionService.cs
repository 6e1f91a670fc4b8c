/*
 * Central entry point for consumption data. It picks the el, Fv or production service by service
 * type and period, fills gaps in the returned series with placeholder items, and caches the
 * results. Older periods go to StorageRepository and recent ones to MemoryRepository, both under
 * the same composed key. GetServicesConsumptionsAsync fetches several service types, plus an
 * optional comparison date, in parallel and gathers them into ConsumptionData entries.
 * SyncServicesConsumptions warms the cache in the background without waiting. The class also
 * persists graph and comparison settings and raises change events that other components subscribe
 * to.
 */
using ObveDex.Core;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Enums;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models;

namespace ObveDex.Core.Services
{
    public class ConsumptionService : IConsumptionService
    {
        /// <summary>
        /// Raised by UpdateGraphWithNewSettings with a blank ConsumptionItem, so subscribers should
        /// treat it as a signal only and not read the payload.
        /// </summary>
        public event EventHandler<ConsumptionItem>? GraphSettingsChanged;
        public event EventHandler<ServiceSettings>? ServiceSettingsChanged;

        private readonly IConsumptionElService consumptionElService;
        private readonly IConsumptionFvService consumptionFvService;
        private readonly IProductionService productionService;

        public ConsumptionService(IConsumptionElService consumptionElService, 
                                  IConsumptionFvService consumptionFvService, 
                                  IProductionService productionService)
        {
            this.consumptionElService = consumptionElService;
            this.consumptionFvService = consumptionFvService;
            this.productionService = productionService;
        }

        public async Task SaveGraphSettings(DiagramType type)
        {
            try
            {
                // The diagram type is stored under the fixed key "GraphSettings", which
                // GetGraphSettings reads back. The catch only rethrows, so storage errors reach
                // the caller.
                await StorageRepository.Current.SaveAsync("GraphSettings", type, -1);

            }
            catch (Exception)
            {

                throw;
            }
        }
        public async Task<DiagramType> GetGraphSettings()
        {
            try
            {
                return await StorageRepository.Current.LoadAsync<DiagramType>("GraphSettings");
            }
            catch (Exception)
            {
                throw;
            }
        }
        public async Task SaveComparisonSettings(GraphComparisonType comparisonType)
        {
            try
            {
                // Stored under "GraphComparisonSettings", the key that GetComparisonSettings
                // loads; errors are rethrown unchanged.
                await StorageRepository.Current.SaveAsync("GraphComparisonSettings", comparisonType, -1);

            }
            catch (Exception)
            {

                throw;
            }
        }
        public async Task<GraphComparisonType> GetComparisonSettings()
        {
            try
            {
                return await StorageRepository.Current.LoadAsync<GraphComparisonType>("GraphComparisonSettings");

            }
            catch (Exception)
            {

                throw;
            }
        }


        /// <summary>
        /// Starts one background task per service, and a second one when a comparison date is
        /// given, and returns without waiting for any of them. Each task fetches and caches data
        /// only when StorageRepository has nothing under the key, so the method is useful only for
        /// warming the cache. Errors are printed inside each task and never reach the caller.
        /// </summary>
        public void SyncServicesConsumptions(IEnumerable<ServiceItem> services, PeriodType periodType, DateTime date, DateTime? compareDate)
        {
            try
            {
                foreach (var service in services)
                {
                    Task.Run(async () =>
                    {
                        try
                        {
                            // This key must be built exactly like the one in GetConsumptionAsync,
                            // or the check never finds what that method saved.
                            var key = $"{service.SubscriptionNr}{(int)service.Utility}{service.ServiceType}{periodType}{date}";
                            
                            var localData = await StorageRepository.Current.LoadAsync<List<ConsumptionItem>>(key);
                            // Only StorageRepository is checked here, so periods kept in memory
                            // are fetched again on every sync.
                            if(localData == null)
                                 await GetConsumptionAsync(service.SubscriptionNr, service.Utility, service.CustomerId, service.ServiceType, periodType, date, service.IsHourMeasured);
                        }
                        catch (Exception ex)
                        {
                            ex.Print();
                        }
                    });
                    // The comparison date gets its own task and key, so both periods are cached on
                    // their own.
                    if (compareDate != null)
                    {
                        Task.Run(async () =>
                        {
                            try
                            {
                                var key = $"{service.SubscriptionNr}{(int)service.Utility}{service.ServiceType}{periodType}{compareDate}";
                                var localData = await StorageRepository.Current.LoadAsync<List<ConsumptionItem>>(key);
                                if (localData == null)
                                    await GetConsumptionAsync(service.SubscriptionNr, service.Utility, service.CustomerId, service.ServiceType, periodType, compareDate.Value, service.IsHourMeasured);
                            }
                            catch (Exception ex)
                            {
                                ex.Print();
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Print();
            }
        }

        /// <summary>
        /// Fetches every requested service type for the main date, and also for compareDate when it
        /// is set, all at once, and returns one ConsumptionData per completed fetch. Entries are in
        /// completion order, not request order, so callers should identify them by ServiceType and
        /// IsCompare.
        /// </summary>
        public async Task<IList<ConsumptionData>> GetServicesConsumptionsAsync(SubscriptionItem subscriptionItem, PeriodType periodType, DateTime date, IEnumerable<ServiceType> serviceTypes, DateTime? compareDate)
        {
            var data = new List<ConsumptionData>();
            List<Task> tasks = new();

            foreach (var serviceType in serviceTypes)
            {
                tasks.Add(Task.Run(async () =>
                {
                    // The ServiceItem is looked up by service type to supply its subscription
                    // number, utility, customer id and hour-measured flag.
                    var service = subscriptionItem.Services.FirstOrDefault(x => x.ServiceType == serviceType);

                    var list = await GetConsumptionAsync(service.SubscriptionNr, service.Utility, service.CustomerId, serviceType, periodType, date, service.IsHourMeasured);
                    // Several tasks add to the same List at once, and List is not thread-safe, so
                    // each add is locked on the list.
                    lock (data)
                    {
                        data.Add(new ConsumptionData()
                        {
                            Consumption = list,
                            IsCompare = false,
                            RequestedDate = date,
                            RequestedPeriod = periodType,
                            ServiceType = serviceType,
                        });
                    }
                }));

                if (compareDate != null)
                {
                    tasks.Add(Task.Run(async () =>
                    {
                        var service = subscriptionItem.Services.FirstOrDefault(x => x.ServiceType == serviceType);

                        var list = await GetConsumptionAsync(service.SubscriptionNr, service.Utility, service.CustomerId, serviceType, periodType, compareDate.Value, service.IsHourMeasured);

                        lock (data)
                        {
                            data.Add(new ConsumptionData()
                            {
                                Consumption = list,
                                IsCompare = true,
                                RequestedDate = compareDate.Value,
                                RequestedPeriod = periodType,
                                ServiceType = serviceType,
                            });
                        }
                    }));
                }
            }

            var sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            await Task.WhenAll(tasks);
            
            // If fewer entries came back than service types were requested, each type without an
            // entry is fetched again one after another for the main date, and the result is added
            // without a lock because the parallel tasks have finished.
            if(data.Count() < serviceTypes.Count())
            {
                foreach (var serviceType in serviceTypes)
                {
                    if(!data.Select(x => x.ServiceType).Contains(serviceType))
                    {
                        var service = subscriptionItem.Services.FirstOrDefault(x => x.ServiceType == serviceType);

                        var list = await GetConsumptionAsync(service.SubscriptionNr, service.Utility, service.CustomerId, serviceType, periodType, date, service.IsHourMeasured);
                        data.Add(new ConsumptionData()
                        {
                            Consumption = list,
                            IsCompare = false,
                            RequestedDate = date,
                            RequestedPeriod = periodType,
                            ServiceType = serviceType,
                        });
                    }
                }
            }
            sw.Stop();
            return data;
        }

        /// <summary>
        /// Returns cached data when present, and otherwise calls the matching service, fills gaps
        /// and caches the result. A null from the service is passed on uncached, so a failed fetch
        /// is tried again next time. A service type or period with no matching branch produces an
        /// empty list.
        /// </summary>
        async Task<IList<ConsumptionItem>> GetConsumptionAsync(string subscriptionNr, UtilityType utility , string customerId, ServiceType serviceType, PeriodType periodType, DateTime date, bool isHoursMeasured)
        {
            // The key joins subscription, numeric utility, service type name, period name and the
            // date's default text form. One subscription therefore gets separate entries per
            // period and per date.
            var key = $"{subscriptionNr}{(int)utility}{serviceType}{periodType}{date}";

            // Which repository is read here also decides where the result is saved later, so reads
            // and writes always use the same store.
            bool dataInStorage = IsDataInStorage(periodType, date);

            if (dataInStorage)
            {
                var storageData = await StorageRepository.Current.LoadAsync<List<ConsumptionItem>>(key);
                if(storageData != null)
                    return storageData;
            }
            else
            {
                var memoryData = await MemoryRepository.Current.LoadAsync<List<ConsumptionItem>>(key);
                if(memoryData != null)
                    return memoryData;
            }

            var consumptionItems = new List<ConsumptionItem>();
            // El and Produktion support Hour, Day, Month and Year. The Day and Month calls pass
            // only the year and month of the date, so any date inside that month or year hits the
            // same service call, although the cache key still uses the full date.
            if (serviceType == ServiceType.El)
            {
                if (periodType == PeriodType.Hour)
                    consumptionItems = await consumptionElService.GetConsumptionElHoursAsync(subscriptionNr, utility, date, customerId, isHoursMeasured);
                else if (periodType == PeriodType.Day)
                    consumptionItems = await consumptionElService.GetConsumptionElDaysAsync(subscriptionNr, utility, date.Year, date.Month, customerId, isHoursMeasured);
                else if (periodType == PeriodType.Month)
                    consumptionItems = await consumptionElService.GetConsumptionElMonthsAsync(subscriptionNr, utility, date.Year, customerId, isHoursMeasured);
                else if (periodType == PeriodType.Year)
                    consumptionItems = await consumptionElService.GetConsumptionElYearsAsync(subscriptionNr, utility, customerId, isHoursMeasured);
            }
            else if (serviceType == ServiceType.Fjarrvarme)
            {
                // Fjarrvarme has no Hour branch, so an hourly request returns an empty list and
                // nothing from the API.
                if (periodType == PeriodType.Day)
                    consumptionItems = await consumptionFvService.GetConsumptionFvDaysAsync(subscriptionNr, customerId, date.Year, date.Month);
                else if (periodType == PeriodType.Month)
                    consumptionItems = await consumptionFvService.GetConsumptionFvMonthsAsync(subscriptionNr, customerId, date.Year);
                else if (periodType == PeriodType.Year)
                    consumptionItems = await consumptionFvService.GetConsumptionFvYearsAsync(subscriptionNr, customerId, date.Year);
            }
            else if (serviceType == ServiceType.Produktion)
            {
                if (periodType == PeriodType.Hour)
                    consumptionItems = await productionService.GetProductionElHours(subscriptionNr, utility, customerId, date);
                else if (periodType == PeriodType.Day)
                    consumptionItems = await productionService.GetProductionElDays(subscriptionNr, utility, customerId, date.Year, date.Month);
                else if (periodType == PeriodType.Month)
                    consumptionItems = await productionService.GetProductionElMonths(subscriptionNr, utility, customerId, date.Year);
                else if (periodType == PeriodType.Year)
                    consumptionItems = await productionService.GetProductionElYears(subscriptionNr, utility, customerId);
            }

            // The null check must come before HandleMissingDates, which would throw when calling
            // Any on a null list.
            if (consumptionItems == null)
                return consumptionItems;

            consumptionItems = HandleMissingDates(consumptionItems, periodType, date);

            if (dataInStorage)
            {
                // Persistent storage gets only non-empty results, so an empty past period is
                // fetched again on every request instead of being cached as empty.
                if (consumptionItems?.Any() != true) //Only saves if data isn't empty.
                    return consumptionItems;
                // The third argument is 30 here and -1 for the memory save and the settings saves;
                // how it is read is left to each repository.
                await StorageRepository.Current.SaveAsync(key, consumptionItems, 30);
            }
            else
            {
                await MemoryRepository.Current.SaveAsync(key, consumptionItems, -1);//Won't keep data beyond app close.
            }
            
            return consumptionItems;
        }
        /// <summary>
        /// Adds a placeholder item with MissingValue set for each slot in the requested period that
        /// has no reading, then returns a sorted copy. Placeholders are added to the list that was
        /// passed in, so that list changes as well. Slots are matched only on the hour, day or
        /// month component of each item's date.
        /// </summary>
        private List<ConsumptionItem>? HandleMissingDates(List<ConsumptionItem> consumptionItems, PeriodType periodType, DateTime date)
        {
            // Year periods have no fixed slot count, and empty input is left empty, so neither
            // gets placeholders and both are only sorted.
            if (periodType == PeriodType.Year || !consumptionItems.Any())
                return consumptionItems.OrderBy(x => x.Date).ToList();

            if (periodType == PeriodType.Hour)
            {
                // If readings exist for hours 0 to 22, only hour 23 is missing, so one placeholder
                // is added at 23:01:01 UTC on the requested day.
                for (int i = 0; i < 24; i++)
                {
                    if (!consumptionItems.Any(x => x.Date.Hour == i))
                    {
                        consumptionItems.Add(new ConsumptionItem()
                        {
                            Date = new DateTime(date.Year, date.Month, date.Day, i, 1, 1, DateTimeKind.Utc),
                            MissingValue = true
                        });
                    }
                }
            }
            else if (periodType == PeriodType.Day)
            {
                // DaysInMonth gives the slot count, so month 2 of a leap year checks days 1 to 29
                // and a 30-day month checks days 1 to 30.
                for (int i = 1; i <= DateTime.DaysInMonth(date.Year, date.Month); i++)
                {
                    if (!consumptionItems.Any(x => x.Date.Day == i))
                    {
                        consumptionItems.Add(new ConsumptionItem()
                        {
                            Date = new DateTime(date.Year, date.Month, i, 1, 1, 1, DateTimeKind.Utc),
                            MissingValue = true
                        });
                    }
                }
            }
            else
            {
                // The remaining periods (Month in practice) get one slot per calendar month, and
                // each placeholder falls on day 1 of its month.
                for (int i = 1; i <= 12; i++)
                {
                    if (!consumptionItems.Any(x => x.Date.Month == i))
                    {
                        consumptionItems.Add(new ConsumptionItem()
                        {
                            Date = new DateTime(date.Year, i, 1, 1, 1, 1, DateTimeKind.Utc),
                            MissingValue = true
                        });
                    }
                }
            }

            // Placeholders were added at the end, so sorting puts them back in date order.
            return consumptionItems.OrderBy(x => x.Date).ToList();
        }
        /// <summary>
        /// Decides whether a period counts as settled and goes to persistent storage. An hourly
        /// date is settled once it is more than 7 days before today: ten days back, plus 7 days, is
        /// still before today. A daily date is settled once it plus one month is before today. A
        /// monthly date is settled once it is in a different calendar year. Year periods and
        /// unknown values always use memory.
        /// </summary>
        private bool IsDataInStorage(PeriodType periodType, DateTime date)
        {
            return periodType switch
            {
                PeriodType.Hour => date.AddDays(7) < DateTime.Today,
                PeriodType.Day => date.AddMonths(1) < DateTime.Today,
                PeriodType.Month => date.Year != DateTime.Today.Year,
                PeriodType.Year => false,
                _ => false,
            };
        }
        public void UpdateGraphWithNewSettings()
        {

            // The new ConsumptionItem exists only because the event signature needs an argument.
            GraphSettingsChanged?.Invoke(this, new ConsumptionItem());
        }
        public void UpdateServicesViewModel(DateTime selecedDate, int selectedTab, PeriodType selectedPeriodType)
        {
            // The three selections are packed into one ServiceSettings so that a single event
            // carries them all to subscribers.
            var settings = new ServiceSettings() { SelectedDate = selecedDate, SelectedTab = selectedTab, SelectedPeriodType = selectedPeriodType };
            ServiceSettingsChanged?.Invoke(this, settings);
        }
    }
}
