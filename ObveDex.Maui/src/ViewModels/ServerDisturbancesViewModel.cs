/*
 * Loads server disturbance messages each time the page appears, requesting them with the running
 * app's version string and showing them newest first by ShowFrom. Failures in the request or the
 * list update are logged rather than thrown, because OnAppearing is async void.
 */
using MvvmHelpers;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models;

namespace ObveDex.Maui.ViewModels
{
    public class ServerDisturbancesViewModel : BaseViewModel
    {
        public ServerDisturbancesViewModel(IServerDisturbanceService serverDisturbanceService)
        {
            _serverDisturbanceService = serverDisturbanceService;
        }
        public override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // The running app's version string goes to the service, and the two flags are
                // forwarded unchanged to ExecuteRequestWithTryCatch.
                var messages = await ExecuteRequestWithTryCatch(()=> _serverDisturbanceService.GetDataAsync(Microsoft.Maui.ApplicationModel.AppInfo.VersionString), true, false);

                // ReplaceRange swaps the whole list in one call. Descending ShowFrom puts the
                // latest entry first, so an item from 10:00 appears above one from 08:00.
                Messages.ReplaceRange(messages?.OrderByDescending(x=> x.ShowFrom));

            }
            catch (Exception ex)
            {
                Logger.LogException(ex, GetType().ToString());
            }


        }

        private ObservableRangeCollection<ServerDisturbanceItem> messages = new ObservableRangeCollection<ServerDisturbanceItem>();
        public ObservableRangeCollection<ServerDisturbanceItem> Messages
        {
            get => messages;
            set
            {
                if (Equals(messages, value)) return;
                messages = value;
                OnPropertyChanged();
            }
        }
        private readonly IServerDisturbanceService _serverDisturbanceService;
    }
}
