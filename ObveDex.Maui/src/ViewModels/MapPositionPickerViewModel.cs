/*
 * Backs a page for choosing a point on a map. Initialization asks the device for its location
 * (medium accuracy, 8-second timeout) and centres a CustomMap on it with a 200 m radius. If no
 * location comes back or the lookup throws, it uses a fixed coordinate with a wide radius instead.
 * The select command passes the map's visible centre to the callback supplied through Shell
 * navigation, then navigates back.
 */
using System.Windows.Input;
using Microsoft.Maui.Maps;
using ObveDex.Core;
using ObveDex.Maui.Controls;

namespace ObveDex.Maui.ViewModels;

/// <summary>
/// Shell navigation assigns the "callback" query value to Callback.
/// </summary>
[QueryProperty(nameof(Callback), "callback")]
public class MapPositionPickerViewModel : BaseViewModel
{
    #region Commands

    private ICommand selectPositionCommand;

    #endregion

    #region Private variables

    private Location _location;
    private CustomMap _currentMap;
    private Action<Location> _callback;

    #endregion

    #region Public Properties

    public MapPositionPickerViewModel()
    {
    }

    public override void OnAppearing()
    {
        base.OnAppearing();
    }

    /// <summary>
    /// Being async void, callers cannot await completion; every exception from the lookup is caught
    /// below so a map is still built.
    /// </summary>
    public override async void OnInitialize()
    {
        base.OnInitialize();

        try
        {
            const GeolocationAccuracy accuracy = GeolocationAccuracy.Medium;
            var request = new GeolocationRequest(accuracy)
            {
                Timeout = TimeSpan.FromSeconds(8)
            };

            IsBusy = true;

            var lastKnownLocation = await Geolocation.GetLocationAsync(request);
            if (lastKnownLocation != null)
            {
                Location = new Location(lastKnownLocation.Latitude, lastKnownLocation.Longitude);
                CurrentMap = new CustomMap(MapSpan.FromCenterAndRadius(Location, Distance.FromMeters(200)));
            }
            else
            {
                Location = new Location(64.752321, 20.962316);
                // 119900 is in meters, the same fallback as the catch block.
                CurrentMap = new CustomMap(MapSpan.FromCenterAndRadius(Location, new Distance(119900)));
            }
        }
        catch (Exception e)
        {
            e.Print();
            Location = new Location(64.752321, 20.962316);
            CurrentMap = new CustomMap(MapSpan.FromCenterAndRadius(Location, new Distance(119900)));
        }
        finally
        {
            IsBusy = false;
        }
    }

    public ICommand SelectPositionCommand =>
        selectPositionCommand ?? (selectPositionCommand = new Command(async () =>
        {
            try
            {
                // VisibleRegion can be null before the map has rendered, so the stored Location is
                // used instead.
                var center = CurrentMap?.VisibleRegion?.Center ?? Location;
                // With no callback set this throws, the catch prints it and the page stays open.
                Callback.Invoke(center);
                await Shell.Current.GoToAsync("..");
            }
            catch (Exception e)
            {
                e.Print();
            }
        }));

    public Location Location
    {
        get => _location;
        set
        {
            if (_location == value)
                return;

            _location = value;
            OnPropertyChanged();
        }
    }

    public CustomMap CurrentMap
    {
        get => _currentMap;
        // Only OnInitialize replaces the map.
        private set
        {
            if (Equals(_currentMap, value))
                return;

            _currentMap = value;
            OnPropertyChanged();
        }
    }

    public Action<Location> Callback
    {
        get => _callback;
        set
        {
            if (Equals(_callback, value))
                return;

            _callback = value;
            OnPropertyChanged();
            // Also raised under the query key name used by the QueryProperty attribute.
            OnPropertyChanged("callback");
        }
    }

    #endregion
}
