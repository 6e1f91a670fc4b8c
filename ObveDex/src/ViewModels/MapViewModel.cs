/*
 * Shows a map of placemarks from the map service. A placemark with a single point becomes a pin.
 * Any other placemark becomes a polygon, with its pin at the polygon's northernmost vertex. The
 * page header shows summary counts. Start-up tries to fill the map and retries at five-second
 * intervals until it succeeds or gives up. After that, RefreshMapService rebuilds the markers on
 * every platform, and on Android also rebuilds the whole map. Each rebuild first checks whether
 * the data has changed: it serializes the new data and the last snapshot to JSON and skips the
 * rebuild when they match. The shared pins list, the snapshots and the Map instance are the state
 * passed between these steps. Taps on iOS pins fill the header and time properties.
 */
using Newtonsoft.Json;
using ObveDex.Controls.Maps;
using ObveDex.Core;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.AppItems.MapItems;
using ObveDex.Pages;
using ObveDex.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace ObveDex.ViewModels
{
    public class MapViewModel : BaseViewModel
    {
        #region Private fields

        private ICommand cancelCommand;

        private bool showPinInfo;
        /// <summary>
        /// Starts as the default span with a 105 km radius. Android full refreshes later overwrite
        /// it with the region the user is viewing.
        /// </summary>
        private MapSpan currentRegion = MapSpan.FromCenterAndRadius(new Position(64.7542007260205, 19.6298931911588), Distance.FromMeters(105000));
        private readonly MapSpan defaultRegion = MapSpan.FromCenterAndRadius(new Position(64.7542007260205, 19.6298931911588), Distance.FromMeters(105000));
        private CustomMap map;
        private Position testPinPosition;
        private string pinText;

        private string errors;
        private string maintenance;
        private string affectedCustomers;
        private string solved;
        private string headerText;
        private string secondHeaderText;
        private string infoText;
        private string startTimeHeader;
        private string startTimeText;
        private string endTimeHeader;
        private string endTimeText;
        private string markersRefreshed;
        private string mapRefreshed;

        /// <summary>
        /// The same list instance is handed to each new CustomMap and assigned to CustomPins. It is
        /// cleared and refilled in place on every fill.
        /// </summary>
        readonly List<CustomPin> pins = new List<CustomPin>();

        /// <summary>
        /// Change-detection snapshots: the marker snapshot is replaced on every fill, the map
        /// snapshot only on fills that include polygons.
        /// </summary>
        private MapDataItem previousMarkerData;
        private MapDataItem previousMapInfoData;

        /// <summary>
        /// The flag is set only when a fill completes, and the counter limits retries. Neither is
        /// ever reset, so on this instance a later init after a success does not retry, and one
        /// after six retries does not retry again.
        /// </summary>
        private bool isMapInitialized;
        private int mapInitCounter;

        #endregion

        #region Private Services

        private readonly IMapService mapService;
        private readonly ISettingService settingService;

        #endregion

        #region Init

        public MapViewModel()
        {
            mapService = ComponentContainer.Current.Resolve<IMapService>();
            settingService = ComponentContainer.Current.Resolve<ISettingService>();
        }

        #endregion

        #region Override methods

        public override async void OnInitialize()
        {
            base.OnInitialize();

            try
            {
                try
                {
                    IsBusy = true;

                    // Each initialization builds a new CustomMap over the shared pins list and
                    // moves it to the default region before any data is loaded.
                    Map = null;
                    Map = new CustomMap(pins);
                    currentRegion = defaultRegion;

                    Map.MoveToRegion(currentRegion);

                    // The handler is attached to the new map instance.
                    Map.HideViewEvent += Map_HideViewEvent;
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex, GetType().ToString(), true);
                }
            }
            catch (Exception e)
            {
                e.Print();
            }

            // False means the retries gave up while another page was showing. In that case no
            // refresh timers are started.
            bool res = await InitMapAsync();

            if (!res)
                return;

            await StartRefreshMapService();
        }

        /// <summary>
        /// Reads the marker and map refresh intervals in seconds from the settings service. If the
        /// read fails, the intervals fall back to 60 for markers and 300 for the map.
        /// </summary>
        private async Task StartRefreshMapService()
        {
            int refreshMarkersSecondsFromBackend;
            int refreshMapSecondsFromBackend;

            try
            {
                var settings = await settingService.GetUpdateIntervalAsync();
                refreshMarkersSecondsFromBackend = settings.MarkersRefreshTime;
                refreshMapSecondsFromBackend = settings.MapRefreshTime;
            }
            catch (Exception e)
            {
                e.Print();
                refreshMarkersSecondsFromBackend = 60;
                refreshMapSecondsFromBackend = 300;
            }

            try
            {
                // The callbacks log their own exceptions, so a failed refresh never throws out of
                // the timer callback.
                RefreshMapService.Start(refreshMarkersSecondsFromBackend, async () =>
                {
                    try
                    {
                        await RefreshMarkersAsync();
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex, GetType().ToString(), true);
                    }
                });

                // Only Android gets the timed full rebuild. On iOS the marker refresh itself
                // redraws the polygons (see RefreshMarkersAsync).
                if (Device.RuntimePlatform == "Android")
                {
                    RefreshMapService.Start(refreshMapSecondsFromBackend, async () =>
                    {
                        try
                        {
                            await RefreshMapAsync();
                        }
                        catch (Exception ex)
                        {
                            Logger.LogException(ex, GetType().ToString(), true);
                        }
                    });
                }

                Logger.LogEvent("Refresh map service started", GetType().ToString());
            }
            catch (Exception e)
            {
                Logger.LogException(e, GetType().ToString(), true);
            }

        }

        /// <summary>
        /// FillMapAsync catches its own exceptions, so failure is detected through isMapInitialized
        /// rather than the catch below. Trace: the first attempt fails, the counter goes 0→1, the
        /// method waits 5 s and calls itself. After the sixth retry fails (seven attempts in all),
        /// the give-up branch runs.
        /// </summary>
        private async Task<bool> InitMapAsync()
        {
            bool res = true;

            try
            {
                IsBusy = true;
                await FillMapAsync(true);
            }
            catch (Exception e)
            {
                e.Print();
            }
            finally
            {
                if (!isMapInitialized)
                {
                    if (mapInitCounter < 6) // Six times with 5 secounds in between is the same as 30 seconds (max allowed time for backend initialization)
                    {
                        mapInitCounter++;
                        await Task.Delay(TimeSpan.FromSeconds(5));
                        res = await InitMapAsync();
                    }
                    else // After 30 seconds the alert to the user should popup
                    {
                        // If MainPage is not a NavigationPage, no alert is shown and res stays
                        // true, so refresh still starts and IsBusy is left set. If the alert is
                        // shown, res also stays true.
                        var ap = Application.Current.MainPage as NavigationPage;
                        if (ap != null)
                        {
                            if (ap.CurrentPage is MapPage)
                            {
                                ShowAlert("Det gick inte att hämta uppgifterna. Försök senare.", "Hämtningen misslyckades", "Ok");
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

        /// <summary>
        /// Stops the refresh service so no timed fills run while the page is hidden.
        /// </summary>
        public override void Disappearing()
        {
            RefreshMapService.Stop();

            Logger.LogEvent("Refresh map service stopped", GetType().ToString());

            base.Disappearing();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Removes every polygon and pin from the map and empties the shared pins list.
        /// </summary>
        private void ClearMap()
        {
            Map.MapElements.Clear();
            foreach (var pin in Map.MapElements)
            {
                Map.MapElements.Remove(pin);
            }

            pins.Clear();

            Map.Pins.Clear();
        }

        /// <summary>
        /// With addPolygons true, the map is fully cleared, both snapshots are replaced and
        /// polygons are drawn. With false, only the pins are rebuilt, and the existing polygons
        /// stay on the map.
        /// </summary>
        private async Task FillMapAsync(bool addPolygons)
        {
            try
            {
                // The fetch happens before anything is cleared, so a failed fetch jumps to the
                // outer catch and leaves the current map as it is.
                MapDataItem mapData = await GetMapDataAsync();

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
                    // Markers
                    try
                    {
                        // A placemark with exactly one point becomes a plain pin. Any other count,
                        // zero included, takes the polygon branch.
                        if (item.Points.Count == 1)
                        {
                            var testpoint = item.Points.FirstOrDefault();

                            var pin = new CustomPin
                            {
                                Position = new Position(testpoint.Latitude, testpoint.Longitude),
                            };

                            pin.Name = $"{item.Name}{item.Description}";
                            pin.FirstTitle = item.StatusString;
                            pin.FirstText = item.Name;

                            string numbers = "";
                            try
                            {
                                // Trace: a Name of "Fel: 1234" becomes "Fel:1234", and index 1 is
                                // "1234". A name with no colon throws on the index and is silently
                                // ignored, so FirstText stays the full name.
                                numbers = item.Name.Replace(": ", ":").Split(':')[1].ToReadableString();

                                if (!string.IsNullOrEmpty(numbers))
                                {
                                    pin.FirstText = $"Berörda kunder: {numbers}";
                                }
                            }
                            catch (Exception)
                            {
                            }

                            if (Device.RuntimePlatform == Device.Android)
                            {
                                try
                                {
                                    // ": " is turned into a separator so that only the first
                                    // label/value colon splits. For example "Start: 12:00" gives
                                    // title "Start" and text "12:00". A null time or one without
                                    // ": " throws and falls back to fixed titles with the whole
                                    // strings.
                                    var startTime = item.StartTime.Replace(": ", "}").Split('}');
                                    var startTimeLeft = startTime[0];
                                    var startTimeRight = startTime[1];

                                    pin.SecondTitle = startTimeLeft;
                                    pin.SecondText = startTimeRight;

                                    // With no end time on Android, ThirdText and ThirdTitle are
                                    // not assigned on this pin.
                                    if (!string.IsNullOrEmpty(item.EndTime))
                                    {
                                        var endTime = item.EndTime.Replace(": ", "}").Split('}');
                                        var endTimeLeft = endTime[0];
                                        var endTimeRight = endTime[1];

                                        pin.ThirdText = endTimeRight;
                                        pin.ThirdTitle = string.IsNullOrEmpty(item.EndTime) ? "" : endTimeLeft;
                                    }
                                }
                                catch (Exception)
                                {
                                    pin.SecondTitle = "Starttid";
                                    pin.SecondText = item.StartTime;
                                    pin.ThirdText = item.EndTime;
                                    pin.ThirdTitle = string.IsNullOrEmpty(item.EndTime) ? "" : "Sluttid";
                                }
                            }
                            else
                            {
                                // Other platforms keep the whole time strings under fixed titles.
                                // The end title is blank when there is no end time.
                                pin.SecondTitle = "Starttid";
                                pin.SecondText = item.StartTime;
                                pin.ThirdText = item.EndTime;
                                pin.ThirdTitle = string.IsNullOrEmpty(item.EndTime) ? "" : "Sluttid";
                            }

                            pin.InfoText = item.InfoText;

                            // Label and Address mirror the first title and text.
                            pin.Label = pin.FirstTitle;
                            pin.Address = pin.FirstText;

                            pins.Add(pin);

                            Map.Pins.Add(pin);
                        }
                        else // Polygon area generated from the items points (coordinates)
                        {
                            var pol = new Polygon();

                            if (Device.RuntimePlatform == "Android")
                                pol.StrokeWidth = 2;
                            else
                                pol.StrokeWidth = 0.5f;

                            // The orange warning status gets its own colours and every other
                            // status the blue ones. Each fill uses the stroke colour with an alpha
                            // prefix, so the area is translucent.
                            if (item.Status == PlacemarkStatus.WarningOrangeColor)
                            {
                                pol.StrokeColor = Color.FromHex("#F4633A");
                                pol.FillColor = Color.FromHex("#44F4633A");
                            }
                            else
                            {
                                pol.StrokeColor = Color.FromHex("#00A9E0");
                                pol.FillColor = Color.FromHex("#4400A9E0");
                            }

                            var positionsList = new List<Position>();
                            // The search starts at latitude 0, so only points north of the equator
                            // can replace it. A placemark with no points gets its pin at (0,0) and
                            // an empty polygon.
                            var firstPointOfPolygon = new Position(0, 0);

                            foreach (var point in item.Points)
                            {
                                pol.Geopath.Add(new Position(point.Latitude, point.Longitude));

                                // Most norther point saved so the pins location show in better position
                                if (point.Latitude > firstPointOfPolygon.Latitude)
                                {
                                    firstPointOfPolygon = new Position(point.Latitude, point.Longitude);
                                }
                            }

                            var pin = new CustomPin
                            {
                                Position = firstPointOfPolygon,
                            };

                            pin.Name = $"{item.Name}{item.Description}";
                            pin.FirstTitle = item.StatusString;
                            pin.FirstText = item.Name;

                            string numbers = "";
                            try
                            {
                                numbers = item.Name.Replace(": ", ":").Split(':')[1].ToReadableString();

                                if (!string.IsNullOrEmpty(numbers))
                                {
                                    pin.FirstText = $"Berörda kunder: {numbers}";
                                }
                            }
                            catch (Exception)
                            {
                            }

                            if (Device.RuntimePlatform == Device.Android)
                            {
                                try
                                {
                                    var startTime = item.StartTime.Replace(": ", "}").Split('}');
                                    var startTimeLeft = startTime[0];
                                    var startTimeRight = startTime[1];

                                    pin.SecondTitle = startTimeLeft;
                                    pin.SecondText = startTimeRight;

                                    if (!string.IsNullOrEmpty(item.EndTime))
                                    {
                                        var endTime = item.EndTime.Replace(": ", "}").Split('}');
                                        var endTimeLeft = endTime[0];
                                        var endTimeRight = endTime[1];

                                        pin.ThirdText = endTimeRight;
                                        pin.ThirdTitle = string.IsNullOrEmpty(item.EndTime) ? "" : endTimeLeft;
                                    }
                                }
                                catch (Exception)
                                {
                                    pin.SecondTitle = "Starttid";
                                    pin.SecondText = item.StartTime;
                                    pin.ThirdText = item.EndTime;
                                    pin.ThirdTitle = string.IsNullOrEmpty(item.EndTime) ? "" : "Sluttid";
                                }
                            }
                            else
                            {
                                pin.SecondTitle = "Starttid";
                                pin.SecondText = item.StartTime;
                                pin.ThirdText = item.EndTime;
                                pin.ThirdTitle = string.IsNullOrEmpty(item.EndTime) ? "" : "Sluttid";
                            }

                            pin.InfoText = item.InfoText;

                            pin.Label = pin.FirstTitle;
                            pin.Address = pin.FirstText;

                            pins.Add(pin);

                            Map.Pins.Add(pin);
                            Map.MoveToLastRegionOnLayoutChange = true;

                            // On marker-only fills the polygon is built but not added, because the
                            // polygons drawn earlier are still on the map.
                            if (addPolygons)
                            {
                                Map.MapElements.Add(pol);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogException(e, GetType().ToString(), true);
                    }
                }

                Map.CustomPins = pins;

                // Only iOS pins get the tap handler. HasClickedEvent keeps a pin from having the
                // handler attached twice.
                foreach (var pin in pins)
                {
                    if (!pin.HasClickedEvent && Device.RuntimePlatform == Device.iOS)
                    {
                        pin.MarkerClicked += Pin_MarkerClicked;
                        pin.HasClickedEvent = true;
                    }
                }

                Logger.LogEvent("Map filled", GetType().ToString());

                try
                {
                    // A failure here is logged, and the map still counts as initialized below.
                    Errors = mapData.AmountOfErrors.ToString().ToReadableString();
                    Maintenance = mapData.AmountOfMaintenance.ToString().ToReadableString();
                    Solved = mapData.AmountOfSolved.ToString().ToReadableString();
                    AffectedCustomers = mapData.AffectedCustomers.ToString().ToReadableString();
                }
                catch (Exception e)
                {
                    Logger.LogException(e, GetType().ToString(), true);
                }

                isMapInitialized = true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, GetType().ToString(), true);
            }
        }

        /// <summary>
        /// Hides the pin info panel and moves the map back to the region it was showing.
        /// </summary>
        private void Map_HideViewEvent(object sender, EventArgs e)
        {
            MapSpan mapSpan = map.VisibleRegion;

            ShowPinInfo = false;

            map.MoveToRegion(mapSpan);
        }

        private async Task RefreshMarkersAsync()
        {
            bool res = await RefreshIsRequiredAsync(previousMarkerData);

            if (!res)
            {
                return;
            }

            // Queued on the main thread and not awaited, so this method returns before the fill is
            // done. iOS redraws polygons too, while Android replaces only pins.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await FillMapAsync(Device.RuntimePlatform == Device.iOS);
            });
        }

        private async Task<MapDataItem> GetMapDataAsync()
        {
            MapDataItem mapData = await mapService.GetMapAsync();

            return mapData;
        }

        /// <summary>
        /// A missing snapshot or any error counts as changed, so the refresh goes ahead. When it
        /// does, FillMapAsync fetches the data again.
        /// </summary>
        private async Task<bool> RefreshIsRequiredAsync(MapDataItem mapDataToCompare)
        {
            try
            {
                if (mapDataToCompare == null)
                {
                    return true;
                }

                MapDataItem newMapData = await mapService.GetMapAsync();
                // Equal JSON text for the new data and the snapshot means nothing changed.
                bool shouldUpdate = JsonConvert.SerializeObject(newMapData) != JsonConvert.SerializeObject(mapDataToCompare);
                return shouldUpdate;
            }
            catch (Exception e)
            {
                Logger.LogException(e, GetType().ToString(), true);
                return true;
            }
        }

        private async Task RefreshMapAsync()
        {
            bool res = await RefreshIsRequiredAsync(previousMapInfoData);

            if (!res)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                // VisibleRegion can be null before the map has been laid out, so the default span
                // is used then.
                if (Map.VisibleRegion != null)
                {
                    currentRegion = Map.VisibleRegion;
                }
                else
                {
                    currentRegion = defaultRegion;
                }

                // A full rebuild replaces the map instance, moves it to the saved region and then
                // fills it with polygons.
                Map = null;
                Map = new CustomMap(pins);
                Map.MoveToRegion(currentRegion);

                await FillMapAsync(true);
            });
        }

        /// <summary>
        /// Splits each time text at its first digit into a header and a value. For example "Start
        /// 12:00" gives "Start " and "12:00". Text with no digit or a null text throws and keeps
        /// the default header with an empty value.
        /// </summary>
        private void Pin_MarkerClicked(object sender, PinClickedEventArgs e)
        {
            try
            {
                var pin = (CustomPin)sender;

                MapSpan mapSpan = map.VisibleRegion;

                ShowPinInfo = true;

                map.MoveToRegion(mapSpan);

                HeaderText = pin.FirstTitle;
                SecondHeaderText = pin.FirstText;
                InfoText = pin.InfoText;

                string leftText = "Starttid:";
                string rightText = "Sluttid:";

                string tempLeftText = "";
                string tempRightText = "";

                try
                {
                    var indexOfFirstNumber = pin.SecondText.IndexOfAny("0123456789".ToCharArray());

                    leftText = pin.SecondText.Substring(0, indexOfFirstNumber);
                    tempLeftText = pin.SecondText.Substring(indexOfFirstNumber);
                }
                catch (Exception ex)
                {
                    ex.Print();
                }

                try
                {
                    var indexOfFirstNumber = pin.ThirdText.IndexOfAny("0123456789".ToCharArray());

                    rightText = pin.ThirdText.Substring(0, indexOfFirstNumber);
                    tempRightText = pin.ThirdText.Substring(indexOfFirstNumber);
                }
                catch (Exception ex)
                {
                    ex.Print();
                }

                try
                {
                    var split = pin.SecondText.Split(' ');

                    string firstWord = split[0];
                    string secondWord = split[1];
                    string thirdWord = split[2];
                }
                catch (Exception ex)
                {
                    ex.Print();
                }

                try
                {
                    var split = pin.ThirdText.Split(' ');

                    string firstWord = split[0];
                    string secondWord = split[1];
                    string thirdWord = split[2];
                }
                catch (Exception ex)
                {
                    ex.Print();
                }

                // With no end-time value, the end header is blanked as well.
                if (string.IsNullOrEmpty(tempRightText))
                {
                    rightText = "";
                }

                StartTimeHeader = leftText;
                EndTimeHeader = rightText;
                StartTimeText = tempLeftText;
                EndTimeText = tempRightText;
            }
            catch (Exception ex)
            {
                ex.Print();
            }
        }

        #endregion

        #region UI bindings

        public ICommand CancelCommand => cancelCommand ?? (cancelCommand = new Command(async (object param) =>
        {
            await Navigation.PopAsync();
        }));

        /// <summary>
        /// Set true by iOS pin taps and false by the map's hide event.
        /// </summary>
        public bool ShowPinInfo
        {
            get { return showPinInfo; }
            set { SetProperty(ref showPinInfo, value); }
        }

        /// <summary>
        /// Replaced with a new instance on initialization and on Android full refreshes, so the
        /// view must rebind to it.
        /// </summary>
        public CustomMap Map
        {
            get { return map; }
            set { SetProperty(ref map, value); }
        }

        public Position TestPinPosition
        {
            get { return testPinPosition; }
            set { SetProperty(ref testPinPosition, value); }
        }

        public string PinText
        {
            get { return pinText; }
            set { SetProperty(ref pinText, value); }
        }

        public string Errors
        {
            get { return errors; }
            set { SetProperty(ref errors, value); }
        }

        public string Maintenance
        {
            get { return maintenance; }
            set { SetProperty(ref maintenance, value); }
        }

        public string AffectedCustomers
        {
            get { return affectedCustomers; }
            set { SetProperty(ref affectedCustomers, value); }
        }

        public string Solved
        {
            get { return solved; }
            set { SetProperty(ref solved, value); }
        }

        public string HeaderText
        {
            get { return headerText; }
            set { SetProperty(ref headerText, value); }
        }

        public string SecondHeaderText
        {
            get { return secondHeaderText; }
            set { SetProperty(ref secondHeaderText, value); }
        }

        public string InfoText
        {
            get { return infoText; }
            set { SetProperty(ref infoText, value); }
        }

        public string StartTimeHeader
        {
            get { return startTimeHeader; }
            set { SetProperty(ref startTimeHeader, value); }
        }

        public string StartTimeText
        {
            get { return startTimeText; }
            set { SetProperty(ref startTimeText, value); }
        }

        public string EndTimeHeader
        {
            get { return endTimeHeader; }
            set { SetProperty(ref endTimeHeader, value); }
        }

        public string EndTimeText
        {
            get { return endTimeText; }
            set { SetProperty(ref endTimeText, value); }
        }

        public string MarkersRefreshed
        {
            get { return markersRefreshed; }
            set { SetProperty(ref markersRefreshed, value); }
        }

        public string MapRefreshed
        {
            get { return mapRefreshed; }
            set { SetProperty(ref mapRefreshed, value); }
        }
        #endregion
    }
}
