// Stands in for SkiaSharp.Views.Maui's UseSkiaSharp builder call; the stand-in canvas view needs no handler.
namespace SkiaSharp.Views.Maui.Controls.Hosting;

public static class SkiaSharpHostBuilderExtensions
{
    public static MauiAppBuilder UseSkiaSharp(this MauiAppBuilder builder) => builder;
}
