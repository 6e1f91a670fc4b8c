// Stands in for Microsoft.Maui.Controls.Maps' Map, Pin and Polygon: they hold what the app puts on the map (no map is drawn).
using System.Collections.ObjectModel;
using Microsoft.Maui.Maps;
using Microsoft.Maui.Maps.Handlers;

namespace Microsoft.Maui.Controls.Maps;

public class Map : View, Microsoft.Maui.Maps.IMap
{
    MapSpan visibleRegion;

    public Map()
    {
    }

    public Map(MapSpan region) => MoveToRegion(region);

    public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();

    public IList<MapElement> MapElements { get; } = new ObservableCollection<MapElement>();

    public MapSpan VisibleRegion
    {
        get => visibleRegion;
        private set
        {
            visibleRegion = value;
            OnPropertyChanged();
        }
    }

    // A device moves its camera and then reports the region it shows.
    public void MoveToRegion(MapSpan mapSpan) => VisibleRegion = mapSpan;
}

public class Pin : Element, IMapPin
{
    public Location Location { get; set; }

    public string Label { get; set; }

    public string Address { get; set; }

    public event EventHandler<PinClickedEventArgs> MarkerClicked;

    // Called by the map when its marker is tapped.
    public void SendMarkerClick() => MarkerClicked?.Invoke(this, new PinClickedEventArgs());
}

public class PinClickedEventArgs : EventArgs
{
}

public class MapElement : Element
{
    public Color StrokeColor { get; set; }

    public float StrokeWidth { get; set; }
}

public class Polygon : MapElement
{
    public Color FillColor { get; set; }

    public IList<Location> Geopath { get; } = new List<Location>();
}

public static class MapsHostBuilderExtensions
{
    public static MauiAppBuilder UseMauiMaps(this MauiAppBuilder builder) =>
        builder.ConfigureMauiHandlers(handlers =>
        {
            handlers.AddHandler<Map, MapHandler>();
            handlers.AddHandler<Pin, MapPinHandler>();
        });
}
