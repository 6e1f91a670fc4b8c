/*
 * Operating notices are fetched from the "/operatinginfo" endpoint, cached in storage under the
 * key "OperatingInfoItems", and merged with a local database table that holds the ids the user has
 * marked as seen. GetAllOperatingInfoAsync reads the cache first and syncs from the server only
 * when the cache is empty, then reads it again. SyncOperatingInfoAsync is throttled by a timestamp
 * and a busy flag kept in instance fields. MarkOperatingInfoAsSeen writes the seen record in the
 * background and returns without waiting.
 */
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos;


namespace ObveDex.Core.Services
{
    public class OperatingInfoService : BaseService, IOperatingInfoService
    {
        #region Variables
        /// <summary>
        /// Starts at DateTime.MinValue, so the first sync of an instance always passes the interval
        /// check.
        /// </summary>
        private DateTime _lastFetchTimestamp;
        /// <summary>
        /// Counted in minutes, as compared against TotalMinutes in SyncOperatingInfoAsync.
        /// </summary>
        private const int RefreshInterval = 1;
        /// <summary>
        /// True only while a sync runs; a call during that time returns at once without waiting for
        /// the running sync.
        /// </summary>
        private bool _isFetching = false;
        #endregion

        #region Constructor

        public OperatingInfoService(IHttpClientFactory httpClientFactory) : base(httpClientFactory) { }

        #endregion

        public async Task<List<OperatingInfoItem>> GetAllOperatingInfoAsync()
        {
            var items = await LoadAllOperatingInfoAsync();

            // If the sync is throttled or already running, the second load can still return an
            // empty list.
            if (items == null || !items.Any()) {
                await SyncOperatingInfoAsync();
                items = await LoadAllOperatingInfoAsync();
            }

            return items;
        }

        public async Task<List<OperatingInfoItem>> LoadAllOperatingInfoAsync()
        {

            var items = await StorageRepository.Current.LoadAsync<List<OperatingInfoItem>>("OperatingInfoItems");
            if (items == null || !items.Any()) {
                return new List<OperatingInfoItem>();
            }

            var alreadySeenOperatingInfoItems = await DatabaseRepository.Current.LoadAllAsync<OperatingInfoItem>();
            // With no seen records, the cached items are returned as stored and are not passed
            // through the mapper.
            if (alreadySeenOperatingInfoItems == null || !alreadySeenOperatingInfoItems.Any()) {
                await DatabaseRepository.Current.ClearAsync<OperatingInfoItem>();
                return items.ToList();
            }

            var seenIds = alreadySeenOperatingInfoItems?.Select(x => x.Id) ?? new List<int>();
            // The seen ids from the database are passed to the mapper with each cached item.
            return items.Select(x => Mapper.ToOperatingInfoItem(x, seenIds)).ToList();

        }

        public async Task SyncOperatingInfoAsync()
        {
            if (_isFetching) return;

            var currentTime = DateTime.UtcNow;
            // Example: last fetch at 10:00:30, call at 10:01:10 gives 0.67 minutes, which is below
            // 1, so the method returns without fetching.
            if ((currentTime - _lastFetchTimestamp).TotalMinutes < RefreshInterval) return;

            _isFetching = true;
            try {
                var token = await SecureRepository.Current.LoadAsync<string>("Token");
                var credentials = new { Token = token };

                var operatingInfoDto = await MakeRequestAsync<List<OperatingInfoDto>>(GetUrl("/operatinginfo"), HttpMethod.Get);

                // Mapped with null seen ids; the seen state is applied later, at load time.
                List<OperatingInfoItem> items = new(operatingInfoDto.Select(x => Mapper.ToOperatingInfoItem(x, null)));

                // The old cache is removed before the new list is saved.
                await StorageRepository.Current.DeleteAllAsync<OperatingInfoItem>();
                await StorageRepository.Current.SaveAsync("OperatingInfoItems", items, 1);

                // Set only after a successful save, so a failed fetch may be retried on the next
                // call.
                _lastFetchTimestamp = DateTime.UtcNow;
            }
            catch(Exception){
                throw;
            }
            finally{
                // Reset even on failure, so an exception does not block later syncs.
                _isFetching = false;
            }
        }

        /// <summary>
        /// Marks a operatinginfo item as seen based on its unique identifier.
        /// </summary>
        /// <param name="id">The unique identifier of the operatinginfo item to mark as seen.</param>
        /// <remarks>
        /// This method executes asynchronously within a fire-and-forget task to prevent UI blocking.
        /// It inserts or updates the database record for the specified operatinginfo item.
        /// </remarks>
        public void MarkOperatingInfoAsSeen(int id) {
            try {
                _ = Task.Run(async () => {
                    try {
                        await DatabaseRepository.Current.InsertOrReplaceAsync(new OperatingInfoItem() {
                            Id = id,
                            IsSeen = true
                        });

                    } catch(Exception e) {
                        // Errors in the background task are printed and never reach the caller.
                        e.Print();
                    }
                });
            } catch(Exception e) {
                e.Print();
            };
        }

    }
}
