/*
 * Loads sensor data for the consumption page in the background. The constructor fixes a seven-day
 * window ending at construction time and starts GetAllData. GetAllData fetches the devices,
 * queries consumption data for them and hands the grouped result to the collection view on the
 * main thread. Failures and empty results end in an alert instead of an exception leaving the
 * background task.
 */
using ObveDex.Core.Models.SensorData;
using ObveDex.Maui.Helpers;
using ObveDex.Maui.Models.SensorData;
using ObveDex.Maui.Services;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class ConsumptionPage : ContentPageBase
{
    private readonly IDeviceService _deviceService;
    private readonly ISensorDataService _sensorDataService;
    private readonly IInputDialogService _inputDialogService;
    private readonly INotificationService _notificationService;
    /// <summary>
    /// Local time from DateTime.Now, set once in the constructor and read by GetAllData.
    /// </summary>
    private DateTime _startDate;
    private DateTime _endDate;

    public ConsumptionPage(
        IDeviceService deviceService,
        ISensorDataService sensorDataService,
        IInputDialogService inputDialogService,
        INotificationService notificationService)
    {
        InitializeComponent();

        _deviceService = deviceService;
        _sensorDataService = sensorDataService;
        _inputDialogService = inputDialogService;
        _notificationService = notificationService;

        _startDate = DateTime.Now.AddDays(-7);
        _endDate = DateTime.Now;

        // Runs on the thread pool and is not awaited, so the constructor returns before any data
        // arrives. GetAllData catches its own exceptions.
        Task.Run(async () => await GetAllData());
    }

    /// <summary>
    /// Alerts and view updates go through the main thread because this method runs off the UI
    /// thread. Only the success branch hides the activity indicator.
    /// </summary>
    private async Task GetAllData()
    {
        try
        {
            var devices = await _deviceService.GetAllDevices();

            if (devices is null || devices.Count == 0)
            {
                await MainThread.InvokeOnMainThreadAsync(() => Shell.Current.DisplayAlert(
                    AppResources.Warning,
                    AppResources.NoDevices,
                    AppResources.Ok));

                return;
            }

            var query = await _sensorDataService.GetSensorDataListForConsumption(
                devices: devices,
                startDate: _startDate,
                endDate: _endDate);

            if (query is not null && query.Count > 0)
            {
                var sensorGroups = await PrepareSensorDataGroupsForDisplay(query);

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    SensorsCollectionView.ItemsSource = sensorGroups;

                    ActivityIndicator.IsVisible = false;
                    ActivityIndicator.IsRunning = false;
                });
            }
            else
            {
                await MainThread.InvokeOnMainThreadAsync(() => Shell.Current.DisplayAlert(
                    AppResources.Warning,
                    AppResources.EmptySensorDataQuery,
                    AppResources.Ok));
            }
        }
        catch (Exception ex)
        {
            await MainThread.InvokeOnMainThreadAsync(() => Shell.Current.DisplayAlert(
                AppResources.ErrorText,
                ex.Message,
                AppResources.Ok));
        }
    }

    /// <summary>
    /// Devices are fetched again here, and a null list returns an empty group list. Each query row
    /// becomes one ConsumptionDevice matched by DeviceId, with an empty DeviceModel when no device
    /// has that id. All rows go into a single group titled by AppResources.DelayRecord. For
    /// example, three rows, one with an unknown device id, give one group of three entries, one of
    /// them with a blank device.
    /// </summary>
    private async Task<List<ModelGroupCollection>> PrepareSensorDataGroupsForDisplay(
        IList<SensorDataConsumptionModel> query)
    {
        var sensorGroups = new List<ModelGroupCollection>();

        // Devices
        var devices = await _deviceService.GetAllDevices();

        if (devices is null)
            return sensorGroups;


        var consumptionDevices = new List<ConsumptionDevice>();

        foreach (var sensorDataModel in query)
        {
            var consumptionDevice = new ConsumptionDevice(sensorDataModel)
            {
                Device = devices.FirstOrDefault(x => x.Id == sensorDataModel.DeviceId) ?? new DeviceModel()
            };

            consumptionDevices.Add(consumptionDevice);
        }

        var consumptionGroup = new ConsumptionGroup(AppResources.DelayRecord, consumptionDevices);
        sensorGroups.Add(consumptionGroup);
        
        return sensorGroups;
    }
}
