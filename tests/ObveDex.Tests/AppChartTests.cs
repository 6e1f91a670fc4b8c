/*
 * Renders LineChart and reads back where it placed each point, and checks the mapping GraphHelper
 * gives a consumption graph series. Once the chart has its size and entries, each item's Point
 * holds its pixel position, which the tests compare with the values. Drawing is inspected by
 * snapshotting the surface in a PaintSurface handler that is attached before the entries are
 * given.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System.Collections.ObjectModel;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using ObveDex.Maui.Controls.Charts;
using ObveDex.Maui.Helpers;
using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace ObveDex.Tests;

/// <summary>Where the charts put values: the spot-price line chart and the consumption graph's series.</summary>
public class AppChartTests
{
    [Fact]
    public void LineChart_scales_values_above_zero_and_reports_the_item_under_the_slider()
    {
        AppPlatformSetup.Init();
        // Hour 5 holds zero and marks the baseline, and hour 22 holds the largest value, 23. Hour
        // 23 is flagged missing, and every other hour holds its index plus one.
        var items = Enumerable.Range(0, 24).Select(hour => new ChartValueItem
        {
            Date = DateTime.Today.AddHours(hour), Label = hour.ToString("00"), Tag = hour.ToString(),
            Value = hour == 5 ? 0 : hour + 1, MissingValue = hour == 23
        }).ToList();
        SelectedChartValueItemArgs selected = null;
        var chart = new LineChart
        {
            IsSpotChart = true, WidthRequest = 480, HeightRequest = 300,
            SelectedValuesCommand = new Command<SelectedChartValueItemArgs>(args => selected = args),
            ChartEntries = new ObservableCollection<ChartItem> { new() { IsVisible = true, Items = items, Color = Colors.Green, FillColor = Colors.Green } }
        };

        var zero = items[5].Point.Y;
        var highest = items[22].Point.Y;
        Assert.True(highest < zero);
        // Each value sits in proportion to the highest above the zero line. For hour 11, value 12
        // lies 12/23 of the way from the zero line's Y to the top point's Y. Y grows downward,
        // which is why highest is below zero.
        Assert.All(items.Take(23), item => Assert.Equal(item.Value / 23f, (zero - item.Point.Y) / (zero - highest), 3));
        // A missing item is given Y of -1, above the drawing area.
        Assert.Equal(-1, items[23].Point.Y);
        // Equal X steps at the start and near the end show the hours are spread evenly across the
        // width.
        Assert.Equal(items[1].Point.X - items[0].Point.X, items[20].Point.X - items[19].Point.X, 3);
        // With no slider movement yet, the first item is current, and it is also what
        // SelectedValuesCommand receives.
        Assert.Same(items[0], chart.CurrentChartItem);
        Assert.Same(items[0], selected.ChartValueItems.Single().ChartValueItem);
    }

    [Fact]
    public void LineChart_draws_the_provisional_prices_as_a_dashed_line()
    {
        AppPlatformSetup.Init();
        // Every hour holds its index plus one. The first twelve hours form a solid series and the
        // last twelve a series with UseDashedEffect, so item 20 lies in the dashed part.
        var items = Enumerable.Range(0, 24).Select(hour => new ChartValueItem { Date = DateTime.Today.AddHours(hour), Label = hour.ToString("00"), Tag = hour.ToString(), Value = hour + 1 }).ToList();
        var chart = new LineChart { IsSpotChart = true, WidthRequest = 480, HeightRequest = 300 };
        SKBitmap drawn = null;
        chart.PaintSurface += (_, e) => { using var image = e.Surface.Snapshot(); drawn = SKBitmap.FromImage(image); };
        chart.ChartEntries = new ObservableCollection<ChartItem>
        {
            new() { IsVisible = true, Items = items.Take(12).ToList(), Color = Colors.Green, FillColor = Colors.Green },
            new() { IsVisible = true, Items = items.Skip(12).ToList(), Color = Colors.Green, FillColor = Colors.Green, UseDashedEffect = true },
        };

        // Reads the pixel row level with item 20's point, from one pixel after it to one before
        // item 21. The test expects the line colour to appear in that row.
        var (from, to) = (items[20].Point, items[21].Point);
        var line = Enumerable.Range((int)from.X + 1, (int)(to.X - from.X) - 2).Select(x => drawn.GetPixel(x, (int)Math.Round(from.Y))).ToList();
        var dash = Colors.Green.ToSKColor();
        Assert.Contains(dash, line);
        Assert.Contains(line, pixel => pixel != dash); // a gap between two dashes
    }

    [Theory]
    [InlineData(false, false, 0)]
    [InlineData(true, false, 21)]
    [InlineData(false, true, 30)]
    public void GraphHelper_places_each_value_at_its_index_and_marks_a_missing_one(bool previousPeriod, bool spotPrices, double comparison)
    {
        // One EL value of 4.5 and one of 1e-07, with every other input empty. The test treats the
        // 1e-07 point as the missing one.
        var (el, _, _) = GraphHelper.LoadLineChart([4.5, 1e-07], [], [], [], [], [], [], [], [], previousPeriod, false, false, false, spotPrices, "2024", "2023");
        var mapping = ((LineSeries<double, SVGPathGeometry>)el[0]).Mapping;

        // The mapping gives each point its index as the secondary value. A real value keeps its
        // primary value with tertiary 0, while the missing one is placed at 0 with tertiary 1. The
        // quaternary value is expected to be 0 by default, 21 with the previous period and 30 with
        // spot prices.
        var value = mapping(4.5, 0);
        var missing = mapping(1e-07, 1);
        Assert.Equal((4.5, 0d, 0d, comparison), (value.PrimaryValue, value.SecondaryValue, value.TertiaryValue, value.QuaternaryValue));
        Assert.Equal((0d, 1d, 1d), (missing.PrimaryValue, missing.SecondaryValue, missing.TertiaryValue));
    }
}
