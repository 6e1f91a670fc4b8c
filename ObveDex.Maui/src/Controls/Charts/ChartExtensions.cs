/*
 * Slot arithmetic for the charts: the width of one item slot, an x kept inside the plot, the items
 * whose slots hold an x, and canvas pixels in device-independent units.
 */
using SkiaSharp;

namespace ObveDex.Maui.Controls.Charts;

public static class ChartExtensions
{
    /// <summary>The width of one of maxItems equal slots across the rectangle.</summary>
    public static float GetItemWidth(this SKRect rect, int maxItems) => rect.Width / Math.Max(1, maxItems);

    /// <summary>The x moved inside the rectangle, short of its right edge so it falls in the last slot.</summary>
    public static float GetInsideXValue(this SKRect rect, float x) => Math.Max(rect.Left, Math.Min(x, rect.Right - 1));

    /// <summary>For each visible series, the item with a value whose slot holds x, with the next item.</summary>
    public static IList<ChartValueItemParam> GetChartValueItemFromX(this IEnumerable<ChartItem> chartItems, float x, SKRect frame, float itemWidth)
    {
        var result = new List<ChartValueItemParam>();
        foreach (var chartItem in chartItems?.Where(c => c.IsVisible) ?? [])
        {
            var index = chartItem.Items.ToList().FindIndex(i => !i.MissingValue && i.Point.X <= x && x < i.Point.X + itemWidth);
            if (index < 0) continue;

            result.Add(new ChartValueItemParam
            {
                ChartValueItem = chartItem.Items[index],
                NextChartValueItem = index + 1 < chartItem.Items.Count ? chartItem.Items[index + 1] : null,
                Parent = chartItem
            });
        }

        return result;
    }

    /// <summary>Canvas pixels in device-independent units.</summary>
    public static double ToForms(this float value) => value / DeviceDisplay.MainDisplayInfo.Density;
}
