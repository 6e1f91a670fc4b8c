// Stands in for SkiaSharp.Views.Maui's SKCanvasView: InvalidateSurface() paints through PaintSurface into an SKSurface of the view's size.
using SkiaSharp.Views.Maui;

namespace SkiaSharp.Views.Maui.Controls;

public class SKCanvasView : View
{
    public static readonly BindableProperty EnableTouchEventsProperty =
        BindableProperty.Create(nameof(EnableTouchEvents), typeof(bool), typeof(SKCanvasView), false);

    bool painting;

    public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

    public event EventHandler<SKTouchEventArgs> Touch;

    public bool EnableTouchEvents
    {
        get => (bool)GetValue(EnableTouchEventsProperty);
        set => SetValue(EnableTouchEventsProperty, value);
    }

    public void InvalidateSurface()
    {
        // Without a layout pass (the phone lays nothing out) a view is as wide as the screen.
        var width = Width > 0 ? Width : WidthRequest > 0 ? WidthRequest : DeviceDisplay.MainDisplayInfo.Width / Math.Max(DeviceDisplay.MainDisplayInfo.Density, 1);
        var height = Height > 0 ? Height : HeightRequest;
        if (painting || width <= 0 || height <= 0)
            return;

        // A device paints in pixels: its size in units times the display density.
        var density = DeviceDisplay.MainDisplayInfo.Density > 0 ? DeviceDisplay.MainDisplayInfo.Density : 1;
        var info = new SKImageInfo((int)Math.Ceiling(width * density), (int)Math.Ceiling(height * density));
        using var surface = SKSurface.Create(info);
        painting = true;
        try
        {
            OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
        }
        finally
        {
            painting = false;
        }
    }

    protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e) => PaintSurface?.Invoke(this, e);

    // Called with each touch on the view; the touches reach Touch only while EnableTouchEvents is on.
    protected virtual void OnTouch(SKTouchEventArgs e)
    {
        if (EnableTouchEvents)
            Touch?.Invoke(this, e);
    }
}
