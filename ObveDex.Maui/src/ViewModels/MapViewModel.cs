using System.Windows.Input;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Maps;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core;
using ObveDex.Maui.Controls;
using ObveDex.Maui.Services;
using ObveDex.Core.Models.AppItems.MapItems;


namespace ObveDex.Maui.ViewModels;

public class MapViewModel : BaseViewModel
{
    #region Commands

    private ICommand cancelCommand;

    #endregion

    #region Private variables

    private bool _showPinInfo;

    private MapSpan currentRegion = MapSpan.FromCenterAndRadius(new Location(64.7542007260205,
            19.6298931911588),
        new Distance(105000));

    private readonly MapSpan defaultRegion = MapSpan.FromCenterAndRadius(new Location(64.7542007260205,
            19.6298931911588),
        new Distance(105000));

    #endregion

    #region Public Properties

    private MapDataItem previousMarkerData;
    private MapDataItem previousMapInfoData;
    private readonly IMapService _mapService;
    private readonly ISettingService _settingService;

    public MapViewModel(IMapService mapService, ISettingService settingService)
    {
        _mapService = mapService;
        _settingService = settingService;
    }

    private bool isMapInitialized;
    private int mapInitCounter;

    public override async void OnInitialize()
    {
        base.OnInitialize();

        try
        {
            try
            {
                IsBusy = true;
                Map = null;
                Map = new CustomMap(pins);
                currentRegion = defaultRegion;
                Map.MoveToRegion(currentRegion);
            }
            catch (Exception e)
            {
                Logger.LogException(ex: e, className: GetType().ToString());
            }
        }
        catch (Exception e)
        {
            e.Print();
        }

        var res = await InitMapAsync(true);
        if (!res)
            return;

        await StartRefreshMapService(false);
    }

    private async Task StartRefreshMapService(bool showConnectionAlert)
    {
        try
        {
            var response = await _settingService.GetUpdateIntervalAsync();
            MarkersRefreshed = (response?.MarkersRefreshTime ?? 0).ToString();
            MapRefreshed = (response?.MapRefreshTime ?? 0).ToString();
            RefreshMapService.Start(response?.MarkersRefreshTime ?? 60, async () =>
            {
                await RefreshMarkersAsync(showConnectionAlert);
                await RefreshMapAsync(showConnectionAlert);
            });
            
            Logger.LogEvent("Refresh map service started", GetType().ToString());
        }
        catch (Exception e) when (e is TimeoutException or TaskCanceledException or UnauthorizedAccessException)
        {
            //Do nothing
        }
        catch (Exception e)
        {
            e.Print();
        }
    }

    private async Task<bool> InitMapAsync(bool showConnectionAlert)
    {
        var res = true;

        try
        {
            IsBusy = true;
            await FillMapAsync(addPolygons: true, showConnectionAlert: showConnectionAlert);
        }
        catch (Exception ex)
        {
            ex.Print();
        }
        finally
        {
            if (!isMapInitialized)
            {
                if (mapInitCounter < 6)
                {
                    mapInitCounter++;
                    await Task.Delay(TimeSpan.FromSeconds(5));
                    res = await InitMapAsync(showConnectionAlert: false);
                }
                else
                {
                    if (Microsoft.Maui.Controls.Application.Current!.MainPage is Shell navigationPage)
                    {
                        if (navigationPage.CurrentPage is MapPage)
                        {
                            ShowAlert("Det gick inte att hämta uppgifterna. Försök senare.", "Hämtningen misslyckades");
                            IsBusy = false;
                        }
                        else
                        {
                            res = false;
                        }
                    }
                }
            }
            else
            {
                IsBusy = false;
            }
        }

        return res;
    }

    public override void Disappearing()
    {
        RefreshMapService.Stop();
        Logger.LogEvent("Refresh map service stopped", GetType().ToString());
        base.Disappearing();
    }


    private readonly List<CustomPin> pins = new();

    private CustomMap _map;

    private void ClearMap()
    {
        Map.MapElements.Clear();
        foreach (var element in Map.MapElements)
            Map.MapElements.Remove(element);
        pins.Clear();
        Map.Pins.Clear();
    }

    private async Task FillMapAsync(bool addPolygons, bool showConnectionAlert)
    {
        try
        {
            var mapData = await GetMapDataAsync(showConnectionAlert);

            if (mapData is null)
                return;
            if (addPolygons)
            {
                ClearMap();
            }
            else
            {
                pins.Clear();
                Map.Pins.Clear();
            }
            if (addPolygons)
            {
                previousMapInfoData = mapData;
                previousMarkerData = mapData;
            }
            else
            {
                previousMarkerData = mapData;
            }

            foreach (var item in mapData.placemarks)
            {
                try
                {
                    if (item.Points.Count == 1)
                    {
                        var p = item.Points.FirstOrDefault();
                        var newPin = new CustomPin
                        {
                            Location = new Location(p.Latitude, p.Longitude)
                        };

                        newPin.Name = item.Name + item.Description;
                        newPin.FirstTitle = item.StatusString;
                        newPin.FirstText = item.Name;
                        var customerAmount = "";
                        try
                        {
                            customerAmount = item.Name.Replace(": ", ":").Split(':')[1].ToReadableString();
                            if (!string.IsNullOrEmpty(customerAmount))
                            {
                                newPin.FirstText = "Berörda kunder: " + customerAmount;
                            }
                        }
                        catch (Exception ex)
                        {
                            // ignored
                        }

                        if (DeviceInfo.Current.Platform == DevicePlatform.Android)
                        {
                            try
                            {
                                var splitStarttime = item.StartTime.Replace(": ", "}").Split('}');
                                var startTimeTitle = splitStarttime[0];
                                var startTimeValue = splitStarttime[1];
                                newPin.SecondTitle = startTimeTitle;
                                newPin.SecondText = startTimeValue;

                                if (!string.IsNullOrEmpty(item.EndTime))
                                {
                                    var splitEndtime = item.EndTime.Replace(": ", "}").Split('}');
                                    var endTimeTitle = splitEndtime[0];
                                    var endTimeValue = splitEndtime[1];
                                    newPin.ThirdText = endTimeValue;
                                    newPin.ThirdTitle = string.IsNullOrEmpty(item.EndTime) ? "" : endTimeTitle;
                                }
                            }
                            catch (Exception e)
                            {
                                newPin.SecondTitle = "Starttid";
                                newPin.SecondText = item.StartTime;
                                newPin.ThirdText = item.EndTime;
                                newPin.ThirdTitle = string.IsNullOrEmpty(item.EndTime) ? "" : "Sluttid";
                            }
                        }
                        else
                        {
                            newPin.SecondTitle = "Starttid";
                            newPin.SecondText = item.StartTime;
                            newPin.ThirdText = item.EndTime;
                            newPin.ThirdTitle = string.IsNullOrEmpty(item.EndTime) ? "" : "Sluttid";
                        }


                        newPin.InfoText = item.InfoText;

                        newPin.Label = newPin.FirstTitle;
                        newPin.Address = newPin.FirstText;
                        pins.Add(newPin);
                        Map.Pins.Add(newPin);
                    }
                    else
                    {
                        var polygon = new Polygon();

                        if (DeviceInfo.Current.Platform == DevicePlatform.Android)
                        {
                            polygon.StrokeWidth = 2;
                        }
                        else
                        {
                            polygon.StrokeWidth = .5f;
                        }

                        if (item.Status == PlacemarkStatus.Error)
                        {
                            polygon.StrokeColor = Color.FromArgb("#F4633A");
                            polygon.FillColor = Color.FromArgb("#44F4633A");
                        }
                        else
                        {
                            polygon.StrokeColor = Color.FromArgb("#00A9E0");
                            polygon.FillColor = Color.FromArgb("#4400A9E0");
                        }

                        var points = new List<Location>();
                        var northestPoint = new Location(0, 0);
                        foreach (var pointItem in item.Points)
                        {
                            polygon.Geopath.Add(new Location(pointItem.Latitude, pointItem.Longitude));
                            if (pointItem.Latitude > northestPoint.Latitude)
                            {
                                northestPoint = new Location(pointItem.Latitude, pointItem.Longitude);
                            }
                        }

                        var newPin = new CustomPin
                        {
                            Location = northestPoint
                        };

                        newPin.Name = item.Name + item.Description;
                        newPin.FirstTitle = item.StatusString;
                        newPin.FirstText = item.Name;
                        var customerAmount = "";
                        try
                        {
                            customerAmount = item.Name.Replace(": ", ":").Split(':')[1].ToReadableString();
                            if (!string.IsNullOrEmpty(customerAmount))
                            {
                                newPin.FirstText = "Berörda kunder: " + customerAmount;
                            }
                        }
                        catch (Exception ex)
                        {
                            // ignored
                        }

                        if (DeviceInfo.Current.Platform == DevicePlatform.Android)
                        {
                            try
                            {
                                var splitStarttime = item.StartTime.Replace(": ", "}").Split('}');
                                var startTimeTitle = splitStarttime[0];
                                var startTimeValue = splitStarttime[1];
                                newPin.SecondTitle = startTimeTitle;
                                newPin.SecondText = startTimeValue;

                                if (!string.IsNullOrEmpty(item.EndTime))
                                {
                                    var splitEndtime = item.EndTime.Replace(": ", "}").Split('}');
                                    var endTimeTitle = splitEndtime[0];
                                    var endTimeValue = splitEndtime[1];
                                    newPin.ThirdText = endTimeValue;
                                    newPin.ThirdTitle = string.IsNullOrEmpty(item.EndTime) ? "" : endTimeTitle;
                                }
                            }
                            catch (Exception e)
                            {
                                newPin.SecondTitle = "Starttid";
                                newPin.SecondText = item.StartTime;
                                newPin.ThirdText = item.EndTime;
                                newPin.ThirdTitle = string.IsNullOrEmpty(item.EndTime) ? "" : "Sluttid";
                            }
                        }
                        else
                        {
                            newPin.SecondTitle = "Starttid";
                            newPin.SecondText = item.StartTime;
                            newPin.ThirdText = item.EndTime;
                            newPin.ThirdTitle = string.IsNullOrEmpty(item.EndTime) ? "" : "Sluttid";
                        }


                        newPin.InfoText = item.InfoText;

                        newPin.Label = newPin.FirstTitle;
                        newPin.Address = newPin.FirstText;
                        pins.Add(newPin);
                        Map.Pins.Add(newPin);
                        if (addPolygons)
                            Map.MapElements.Add(polygon);
                    }
                }
                catch (Exception e)
                {
                    Logger.LogException(ex: e, className: GetType().ToString());
                }
            }

            Map.CustomPins = pins;

            foreach (CustomPin customPin in pins)
            {
#if ANDROID
                if (!customPin.HasClickedEvent && DeviceInfo.Platform == DevicePlatform.iOS)
#else
                // Android's map handler shows the pin's info window; elsewhere the page's info box does.
                if (!customPin.HasClickedEvent)
#endif
                {
                    customPin.MarkerClicked += Pin_MarkerClicked;
                    customPin.HasClickedEvent = true;
                }
            }

            Logger.LogEvent("Map filled", GetType().ToString());

            try
            {
                Errors = mapData.AmountOfErrors.ToString().ToReadableString();
                Maintenance = mapData.AmountOfMaintenance.ToString().ToReadableString();
                Solved = mapData.AmountOfSolved.ToString().ToReadableString();
                AffectedCustomers = mapData.AffectedCustomers.ToString().ToReadableString();
            }
            catch (Exception e)
            {
                Logger.LogException(ex: e, className: GetType().ToString());
            }

            isMapInitialized = true;
        }
        catch (Exception e)
        {
            Logger.LogException(ex: e, className: GetType().ToString());
        }
    }


    private async Task RefreshMarkersAsync(bool showConnectionAlert)
    {
        bool res = await RefreshIsRequiredAsync(previousMarkerData, showConnectionAlert);
        if (!res)
        {
            // No new data received
            return;
        }

        MainThread.BeginInvokeOnMainThread(async () =>
        {
            var addPolyons = DeviceInfo.Platform == DevicePlatform.iOS;
            await FillMapAsync(addPolygons: addPolyons, showConnectionAlert: false);
        });
    }

    private async Task<MapDataItem> GetMapDataAsync(bool showConnectionAlert)
    {
        if (!NetStatusHelper.IsConnected)
        {
            if (showConnectionAlert)
                ShowAlert("Du har ingen uppkoppling online med din telefon.", "Ingen uppkoppling");

            return new MapDataItem();
        }

        var mapData = await _mapService.GetMapAsync();

        return mapData;
    }


    private async Task<bool> RefreshIsRequiredAsync(MapDataItem mapDataToCompare, bool showConnectionAlert)
    {
        MapDataItem mapData;
        try
        {
            mapData = await GetMapDataAsync(showConnectionAlert);
        }
        catch (Exception e)
        {
            Logger.LogException(ex: e, className: GetType().ToString());
            return false;
        }

        if (mapData is null)
            return false;

        var refreshIsRequired = false;

        foreach (var item in mapData.placemarks)
        {
            var foundNewItem = true;

            foreach (var p in mapDataToCompare.placemarks)
            {
                if (item.Equals(p))
                {
                    foundNewItem = false;
                    break;
                }
            }

            if (foundNewItem)
            {
                refreshIsRequired = true;
                break;
            }
        }

        return refreshIsRequired;
    }


    private async Task RefreshMapAsync(bool showConnectionAlert)
    {
        var res = await RefreshIsRequiredAsync(previousMapInfoData, showConnectionAlert);
        if (!res)
        {
            // No new data received
            return;
        }

        MainThread.BeginInvokeOnMainThread(async () =>
        {
            if (Map.VisibleRegion is not null)
            {
                currentRegion = Map.VisibleRegion;
            }
            else
            {
                currentRegion = defaultRegion;
            }

            Map = null;
            Map = new CustomMap(pins);

            Map.MoveToRegion(currentRegion);
            await FillMapAsync(true, false);
        });
    }


    private void Pin_MarkerClicked(object sender, PinClickedEventArgs e)
    {
        try
        {
            var pin = (CustomPin)sender;
            MapSpan span = Map.VisibleRegion;

            ShowPinInfo = true;

            Map.MoveToRegion(span);

            HeaderText = pin.FirstTitle;
            SecondHeaderText = pin.FirstText;

            InfoText = pin.InfoText;
            var StartTimeH = "Starttid:";
            var EndTimeH = "Sluttid:";
            var StartTimeT = "";
            var EndTimeT = "";
            try
            {
                int fstDigitIndex = pin.SecondText.IndexOfAny("0123456789".ToCharArray());
                StartTimeH = pin.SecondText.Substring(0, fstDigitIndex);
                StartTimeT = pin.SecondText.Substring(fstDigitIndex);
            }
            catch (Exception ex)
            {
                ex.Print();
            }

            try
            {
                int fstDigitIndex = pin.ThirdText.IndexOfAny("0123456789".ToCharArray());
                EndTimeH = pin.ThirdText.Substring(0, fstDigitIndex);
                EndTimeT = pin.ThirdText.Substring(fstDigitIndex);
            }
            catch (Exception ex)
            {
                ex.Print();
            }

            try
            {
                var parts = pin.SecondText.Split(' ');
                var s_date = parts[0];
                var s_time = parts[1];
                var s_day = parts[2];
            }
            catch (Exception ex)
            {
                ex.Print();
            }

            try
            {
                var parts = pin.ThirdText.Split(' ');
                var e_date = parts[0];
                var e_time = parts[1];
                var e_day = parts[2];

            }
            catch (Exception ex)
            {
                ex.Print();
            }

            if (string.IsNullOrEmpty(EndTimeT))
            {
                EndTimeH = "";
            }
            
            StartTimeHeader = StartTimeH;
            EndTimeHeader = EndTimeH;
            StartTimeText = StartTimeT;
            EndTimeText = EndTimeT;
        }
        catch (Exception ex)
        {
            ex.Print();
        }
    }

    #endregion

    #region Methods

    public ICommand CancelCommand =>
        cancelCommand ?? (cancelCommand = new Command(async (object param) =>
        {
            await Shell.Current.Navigation.PopAsync();
        }));

    public bool ShowPinInfo
    {
        get => _showPinInfo;
        set
        {
            if (_showPinInfo == value)
                return;

            _showPinInfo = value;
            OnPropertyChanged();
        }
    }

    public CustomMap Map
    {
        get => _map;
        set
        {
            if (Equals(_map, value))
                return;

            _map = value;
            OnPropertyChanged();
        }
    }

    private Location _testPinPosition;

    public Location TestPinPosition
    {
        get => _testPinPosition;
        set
        {
            if (_testPinPosition == value)
                return;

            _testPinPosition = value;
            OnPropertyChanged();
        }
    }

    private string _pinText;

    public string PinText
    {
        get => _pinText;
        set
        {
            if (string.Equals(_pinText, value, StringComparison.Ordinal))
                return;

            _pinText = value;
            OnPropertyChanged();
        }
    }


    private string _errors;

    public string Errors
    {
        get => _errors;
        set
        {
            if (string.Equals(_errors, value, StringComparison.Ordinal))
                return;

            _errors = value;
            OnPropertyChanged();
        }
    }

    private string _maintenance;

    public string Maintenance
    {
        get => _maintenance;
        set
        {
            if (string.Equals(_maintenance, value, StringComparison.Ordinal))
                return;

            _maintenance = value;
            OnPropertyChanged();
        }
    }

    private string _affectedCustomers;

    public string AffectedCustomers
    {
        get => _affectedCustomers;
        set
        {
            if (string.Equals(_affectedCustomers, value, StringComparison.Ordinal))
                return;

            _affectedCustomers = value;
            OnPropertyChanged();
        }
    }

    private string _solved;

    public string Solved
    {
        get => _solved;
        set
        {
            if (string.Equals(_solved, value, StringComparison.Ordinal))
                return;

            _solved = value;
            OnPropertyChanged();
        }
    }

    private string _headerText;

    public string HeaderText
    {
        get => _headerText;
        set
        {
            if (string.Equals(_headerText, value, StringComparison.Ordinal))
                return;

            _headerText = value;
            OnPropertyChanged();
        }
    }

    private string _secondHeaderText;

    public string SecondHeaderText
    {
        get => _secondHeaderText;
        set
        {
            if (string.Equals(_secondHeaderText, value, StringComparison.Ordinal))
                return;

            _secondHeaderText = value;
            OnPropertyChanged();
        }
    }

    private string _infoText;

    public string InfoText
    {
        get => _infoText;
        set
        {
            if (string.Equals(_infoText, value, StringComparison.Ordinal))
                return;

            _infoText = value;
            OnPropertyChanged();
        }
    }

    private string _startTimeHeader;

    public string StartTimeHeader
    {
        get => _startTimeHeader;
        set
        {
            if (string.Equals(_startTimeHeader, value, StringComparison.Ordinal))
                return;

            _startTimeHeader = value;
            OnPropertyChanged();
        }
    }

    private string _startTimeText;

    public string StartTimeText
    {
        get => _startTimeText;
        set
        {
            if (string.Equals(_startTimeText, value, StringComparison.Ordinal))
                return;

            _startTimeText = value;
            OnPropertyChanged();
        }
    }

    private string _endTimeHeader;

    public string EndTimeHeader
    {
        get => _endTimeHeader;
        set
        {
            if (string.Equals(_endTimeHeader, value, StringComparison.Ordinal))
                return;

            _endTimeHeader = value;
            OnPropertyChanged();
        }
    }

    private string _endTimeText;

    public string EndTimeText
    {
        get => _endTimeText;
        set
        {
            if (string.Equals(_endTimeText, value, StringComparison.Ordinal))
                return;

            _endTimeText = value;
            OnPropertyChanged();
        }
    }

    private string _markersRefreshed;

    public string MarkersRefreshed
    {
        get => _markersRefreshed;
        set
        {
            if (string.Equals(_markersRefreshed, value, StringComparison.Ordinal))
                return;

            _markersRefreshed = value;
            OnPropertyChanged();
        }
    }

    private string _mapRefreshed;

    public string MapRefreshed
    {
        get => _mapRefreshed;
        set
        {
            if (string.Equals(_mapRefreshed, value, StringComparison.Ordinal))
                return;

            _mapRefreshed = value;
            OnPropertyChanged();
        }
    }

    #endregion
}
