// Stands in for SkiaSharp.Views.Maui's paint and touch arguments and its Color.ToSKColor() extension.
namespace SkiaSharp.Views.Maui;

public class SKPaintSurfaceEventArgs : EventArgs
{
    public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
    {
        Surface = surface;
        Info = info;
    }

    public SKSurface Surface { get; }

    public SKImageInfo Info { get; }
}

public enum SKTouchAction
{
    Entered,
    Pressed,
    Moved,
    Released,
    Cancelled,
    Exited
}

public class SKTouchEventArgs : EventArgs
{
    public SKTouchEventArgs(long id, SKTouchAction type, SKPoint location, bool inContact)
    {
        Id = id;
        ActionType = type;
        Location = location;
        InContact = inContact;
    }

    public long Id { get; }

    public SKTouchAction ActionType { get; }

    public SKPoint Location { get; }

    public bool InContact { get; }

    public bool Handled { get; set; }
}

public static class Extensions
{
    public static SKColor ToSKColor(this Color color) =>
        new((byte)(color.Red * 255), (byte)(color.Green * 255), (byte)(color.Blue * 255), (byte)(color.Alpha * 255));
}
