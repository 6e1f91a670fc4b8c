// Stands in for Microsoft.Maui.Maps' MapSpan, Distance and the map and pin interfaces.
namespace Microsoft.Maui.Maps;

public readonly struct Distance
{
    public Distance(double meters) => Meters = meters;

    public double Meters { get; }

    public static Distance FromMeters(double meters) => new(meters);
}

public sealed class MapSpan
{
    public MapSpan(Location center, Distance radius)
    {
        Center = center;
        Radius = radius;
    }

    public Location Center { get; }

    public Distance Radius { get; }

    /// <summary>
    /// Stores center and radius only; no degree spans are derived.
    /// </summary>
    public static MapSpan FromCenterAndRadius(Location center, Distance radius) => new(center, radius);
}

public interface IMap : IView
{
}

public interface IMapPin : IElement
{
}
