/*
 * Sets up the Android Google map once it is ready: it installs a custom info window and swaps
 * marker icons. A marker click switches its pin to the active icon and opens the info window, and
 * closing that window restores the normal icon. Markers with no matching custom pin keep their
 * icon.
 */
using Android.Gms.Maps;
using Microsoft.Maui.Maps.Handlers;
using ObveDex.Maui.Controls;
using ObveDex.Maui.Helpers;

namespace ObveDex.Maui.Platforms.Android.Handlers;

public class MapCallbackHandler(IMapHandler mapHandler) : Java.Lang.Object, IOnMapReadyCallback
{
    private readonly IMapHandler mapHandler = mapHandler;

    public void OnMapReady(GoogleMap googleMap)
    {
        googleMap.SetInfoWindowAdapter(new CustomInfoWindow());
        googleMap.MarkerClick += GoogleMap_MarkerClick;
        googleMap.InfoWindowClose += GoogleMap_InfoWindowClose;
    }

    private void GoogleMap_InfoWindowClose(object sender, GoogleMap.InfoWindowCloseEventArgs e)
    {
        var customPin = MapHelper.GetCustomPin(e.Marker);
        if (customPin is not null)
        {
            MapHelper.SetMarkerIcon(e.Marker, customPin.Label);
        }
    }

    private void GoogleMap_MarkerClick(object sender, GoogleMap.MarkerClickEventArgs e)
    {
        var customPin = MapHelper.GetCustomPin(e.Marker);
        if (customPin is not null)
        {
            MapHelper.SetMarkerIconToActive(e.Marker, customPin.Label);
        }
        // Opens the info window for every clicked marker, whether or not it has a custom pin.
        e.Marker.ShowInfoWindow();
    }
}
