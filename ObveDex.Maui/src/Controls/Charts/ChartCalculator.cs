/*
 * Where the slider meets a series: the y of the item's column top for straight lines, and a point
 * on a smooth curve between the item and the next one for splines. Positions are canvas pixels,
 * as CalculatePoints left them on the items.
 */
using SkiaSharp;

namespace ObveDex.Maui.Controls.Charts;

public static class ChartCalculator
{
    public static float CalculateYPositionForStraight(ChartValueItem chartValueItem, ChartValueItem nextChartValueItem, float x) => chartValueItem.Point.Y;

    public static SKPoint CalculateYPositionForSpline(ChartValueItem chartValueItem, ChartValueItem nextChartValueItem, float x)
    {
        var p1 = chartValueItem.Point;
        if (nextChartValueItem is null || nextChartValueItem.MissingValue || nextChartValueItem.Point.X <= p1.X)
        {
            return new SKPoint(x, p1.Y);
        }

        var p2 = nextChartValueItem.Point;
        var t = Math.Clamp((x - p1.X) / (p2.X - p1.X), 0f, 1f);
        var eased = (1 - MathF.Cos(t * MathF.PI)) / 2;
        return new SKPoint(x, p1.Y + (p2.Y - p1.Y) * eased);
    }
}
