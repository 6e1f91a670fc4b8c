/*
 * Colors spot-price chart points by comparing each value with a threshold taken from the top
 * quarter of all values: a value at or above the threshold gets the widget red color, and the rest
 * get green. GetSpotPriceColors returns one color per point, and GetIndicatorColor applies the
 * same threshold to a single price.
 */
using ObveDex.Maui.Controls.Charts;

namespace ObveDex.Maui.Helpers;

internal static class ColorGraphHelper
{
    internal static List<Color> GetSpotPriceColors(List<ChartItem> chartItems)
    {
        var allChartValueItems = chartItems.SelectMany(item => item.Items).OrderByDescending(item => item.Value).ToList();

        if (allChartValueItems.Count == 0)
        {
            return new List<Color>();
        }

        // With 10 values, (int)2.5 gives 2, so the threshold is the second-highest value. With
        // fewer than 4 values, Max forces index 1, so only the highest value and its ties are red.
        var quarterIndex = Math.Max(1, (int)(allChartValueItems.Count * 0.25));
        var quarterValue = allChartValueItems[quarterIndex - 1].Value;

        var colors = new List<Color>();
        // Flattened again without sorting so the colors stay in the same order as the chart
        // points; the sorted list only supplies the threshold.
        var items = chartItems.SelectMany(item => item.Items).ToList();

        foreach (var item in items)
        {
            if (item.Value >= quarterValue)
            {
                colors.Add(Application.Current.WidgetRedColor());
            }
            else
            {
                colors.Add(Application.Current.WidgetGreenColor());
            }
        }

        return colors;
    }

    internal static Color GetIndicatorColor(List<ChartItem> chartItems, double currentPrice)
    {
        var allChartValueItems = chartItems.SelectMany(item => item.Items).OrderByDescending(item => item.Value).ToList();

        if (allChartValueItems.Count == 0)
        {
            // With no data there is no threshold, so the indicator defaults to green.
            return Application.Current.WidgetGreenColor();
        }

        var quarterIndex = Math.Max(1, (int)(allChartValueItems.Count * 0.25));
        var quarterValue = allChartValueItems[quarterIndex - 1].Value;

        if (currentPrice >= quarterValue)
        {
            return Application.Current.WidgetRedColor();
        }
        else
        {
            return Application.Current.WidgetGreenColor();
        }
    }
}
