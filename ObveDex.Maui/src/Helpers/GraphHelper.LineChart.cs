/*
 * Builds line chart versions of the El, Fjarr and Prod series, using the same inputs, flags and
 * code priority as LoadBarChart. It returns three arrays in that order. The primaries use circle
 * markers with a gradient fill, and the overlays use TriangleSvg markers. Every series has
 * GeometrySize 1, ClippingMode None and DataPadding (0, 0.5). Spot prices are a step line on Y
 * axis 1, present in the El and Prod arrays only. Missing values follow the bar chart rule of y 0
 * with a third value of 1, but the fourth value given to missing points differs in places, as
 * noted per array.
 */
using CommunityToolkit.Mvvm.Messaging;
using LiveChartsCore;
using LiveChartsCore.Drawing;
using LiveChartsCore.Kernel;
using LiveChartsCore.Kernel.Events;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using LiveChartsCore.SkiaSharpView.Painting;
using SkiaSharp;
using LinearGradientPaint = LiveChartsCore.SkiaSharpView.Painting.LinearGradientPaint;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObveDex.Maui.Helpers
{
    internal static partial class GraphHelper
    {
        // LoadLineChart
        internal static (ISeries[], ISeries[], ISeries[]) LoadLineChart(
            List<double> elChartEntries, 
            List<double> fjarrvarmeChartEntries, 
            List<double> productionChartEntries,
            List<double> compareElChartEntries,
            List<double> compareProductionChartEntries,
            List<double> elCompareWithProductionChartEntries,
            List<double> elCompareWithFjarrvarmeChartEntries,
            List<double> compareFjarrvarmeChartEntries,
            List<double> compareWithSpotPriceChartEntries,
            bool compareWithPreviousPeriodActive,
            bool compareElWithProductionActive,
            bool compareWithElConsumptionActive,
            bool compareElWithFjarrvarmeActive,
            bool compareWithSpotPricesActive,
            string selectedDateValueText,
            string compareDateValueText)
        {
            // Calculate quarternaryValue based on active conditions
            int quarternaryValue = compareElWithProductionActive ? 1 : compareElWithFjarrvarmeActive ? 2 : compareWithElConsumptionActive ? 4 : compareWithSpotPricesActive ? 10 : compareWithPreviousPeriodActive ? 7 : 0;

            // Define the line chart for EL data
            var elSeriesData = new ISeries[]
            {
                new LineSeries<double, SVGPathGeometry>
                {
                    // El array order: 0 is the primary, 1 is the previous-period compare, 2 is the
                    // production comparison, 3 is the Fjarr comparison, and 4 is the spot line.
                    // Unlike the bar primary, this primary gives missing points a fourth value of
                    // 0 and real points the code ×3. The production comparison negates every value
                    // except the marker, for example 2.0 becomes -2.0, and it draws straight
                    // segments (LineSmoothness 0) with a gradient fill. The previous-period and
                    // Fjarr lines use LineSmoothness 1 and no fill.
                    DataPadding = new LvcPoint(0f, 0.5f),
                    DataLabelsFormatter = chartPoint => $"{chartPoint.Context.Series.Name}: {chartPoint.Coordinate}",
                    Name = selectedDateValueText,
                    MiniatureShapeSize = 17,
                    DataLabelsSize = 8,
                    DataLabelsPadding = new(4),
                    DataLabelsPosition = DataLabelsPosition.Left,
                    Stroke = new SolidColorPaint(new SKColor(144, 90, 159)) { StrokeThickness = 2 }, // Pastell lila line
                    GeometrySize = 1,
                    ClippingMode = ClipMode.None,
                    GeometrySvg = LiveChartsCore.Drawing.SVGPoints.Circle,
                    GeometryFill = new SolidColorPaint(new SKColor(144, 90, 159)), // Pastell lila circles
                    GeometryStroke = new SolidColorPaint(new SKColor(255, 255, 255)) { StrokeThickness = 3 }, // White outline
                    Values = elChartEntries,
                    Mapping = (entry, index) => entry.Equals(MissingDataCheckValue) ? new(0, index, 1, 0, 0, 0, Error.Empty) : new(entry, index, 0, quarternaryValue * 3, 0, 0, Error.Empty),
                    IsVisible = true,
                    Fill = new LinearGradientPaint(new SKColor[] { new(201, 177, 208, 245), new(201, 177, 208, 10) }, new(0.5f, 0), new(0.5f, 1), null) // Semi-transparent lavender fill
                },
                new LineSeries<double, SVGPathGeometry>
                {
                    DataPadding = new LvcPoint(0f, 0.5f),
                    DataLabelsFormatter = chartPoint => $"{chartPoint.Context.Series.Name}: {chartPoint.Coordinate}",
                    Name = compareDateValueText,
                    MiniatureShapeSize = 17,
                    DataLabelsSize = 8,
                    GeometrySize = 1,
                    ClippingMode = ClipMode.None,
                    GeometryFill = new SolidColorPaint(new SKColor(236, 161, 84)), // Pastell brown circles
                    GeometrySvg = TriangleSvg,
                    LineSmoothness = 1,
                    GeometryStroke = new SolidColorPaint(new SKColor(255, 255, 255)) { StrokeThickness = 4 }, // White outline
                    Stroke = new SolidColorPaint(new SKColor(236, 161, 84)) { StrokeThickness = 2 }, // Pastell brown line
                    Values = compareElChartEntries,
                    Mapping = (entry, index) => entry.Equals(MissingDataCheckValue) ? new(0, index, 1, 0, 0, 0, Error.Empty) : new(entry, index, 0, quarternaryValue, 0, 0, Error.Empty),
                    IsVisible = compareWithPreviousPeriodActive,
                    Fill = null, // No fill for the pastell brown line
                    Tag = "kWh"
                },
                new LineSeries<double, SVGPathGeometry>
                {
                    DataPadding = new LvcPoint(0f, 0.5f),
                    DataLabelsFormatter = chartPoint => $"{chartPoint.Context.Series.Name}: {chartPoint.Coordinate}",
                    Name = selectedDateValueText,
                    MiniatureShapeSize = 17,
                    DataLabelsSize = 8,
                    GeometryFill = new SolidColorPaint(new SKColor(236, 161, 84)), // Pastell brown circles
                    GeometrySvg = TriangleSvg,
                    GeometrySize = 1,
                    ClippingMode = ClipMode.None,
                    LineSmoothness = 0,
                    GeometryStroke = new SolidColorPaint(new SKColor(255, 255, 255)) { StrokeThickness = 4 }, // White outline
                    Stroke = new SolidColorPaint(new SKColor(206, 131, 65)) { StrokeThickness = 2 }, // Pastell dark orange line
                    Values = elCompareWithProductionChartEntries.Select(x => x == MissingDataCheckValue ? x : -x).ToList(),
                    Mapping = (entry, index) => entry.Equals(MissingDataCheckValue) ? new(0, index, 1, quarternaryValue, 0, 0, Error.Empty) : new(entry, index, 0, quarternaryValue, 0, 0, Error.Empty),
                    IsVisible = compareElWithProductionActive,
                    Fill = new LinearGradientPaint(new SKColor[] { new(236, 161, 84, 245), new(236, 161, 84, 10) }, new(0.5f, 0), new(0.5f, 1), null), // Semi-transparent brown fill
                    Tag = "kWh"
                },
                new LineSeries<double, SVGPathGeometry>
                {
                    DataPadding = new LvcPoint(0f, 0.5f),
                    DataLabelsFormatter = chartPoint => $"{chartPoint.Context.Series.Name}: {chartPoint.Coordinate}",
                    Name = selectedDateValueText,
                    MiniatureShapeSize = 17,
                    DataLabelsSize = 8,
                    GeometryFill = new SolidColorPaint(new SKColor(236, 161, 84)), // Pastell brown circles
                    GeometrySvg = TriangleSvg,
                    GeometrySize = 1,
                    ClippingMode = ClipMode.None,
                    LineSmoothness = 1,
                    GeometryStroke = new SolidColorPaint(new SKColor(255, 255, 255)) { StrokeThickness = 4 }, // White outline
                    Stroke = new SolidColorPaint(new SKColor(236, 161, 84)) { StrokeThickness = 2 }, // Pastell brown line
                    Values = elCompareWithFjarrvarmeChartEntries,
                    Mapping = (entry, index) => entry.Equals(MissingDataCheckValue) ? new(0, index, 1, quarternaryValue, 0, 0, Error.Empty) : new(entry, index, 0, quarternaryValue, 0, 0, Error.Empty),
                    IsVisible = compareElWithFjarrvarmeActive,
                    Fill = null, // No fill for the pastell brown line
                    Tag = "kWh"
                },
                new StepLineSeries<double, SVGPathGeometry>
                {
                    DataPadding = new LvcPoint(0f, 0.5f),
                    DataLabelsFormatter = chartPoint => $"{chartPoint.Context.Series.Name}: {chartPoint.Coordinate}",
                    Name = selectedDateValueText,
                    MiniatureShapeSize = 17,
                    DataLabelsSize = 8,
                    Stroke = new SolidColorPaint(new SKColor(236, 161, 84)) { StrokeThickness = 2 }, // Light orange line
                    GeometrySize = 1,
                    ClippingMode = ClipMode.None,
                    GeometrySvg = TriangleSvg,
                    GeometryFill = new SolidColorPaint(new SKColor(236, 161, 84)), // Pastell brown circles
                    GeometryStroke = new SolidColorPaint(new SKColor(255, 255, 255)) { StrokeThickness = 3 }, // White outline
                    Values = compareWithSpotPriceChartEntries,
                    Mapping = (entry, index) => entry.Equals(MissingDataCheckValue) ? new(0, index, 1, quarternaryValue, 0, 0, Error.Empty) : new(entry, index, 0, quarternaryValue, 0, 0, Error.Empty),
                    IsVisible = compareWithSpotPricesActive,
                    Fill = null, // No fill for the pastell brown line
                    Tag = "kWh",
                    ScalesYAt = 1,
                }
            };

            // Define the line chart for FJARRVARME data
            var fjarrvarmeSeriesData = new ISeries[]
            {
                new LineSeries<double, SVGPathGeometry>
                {
                    // Fjarr array order: 0 is the primary, 1 is the previous-period compare, and 2
                    // is an El overlay shown while compareWithElConsumptionActive is true. When
                    // that flag is true, the primary plots elCompareWithFjarrvarmeChartEntries.
                    // Here the previous-period line keeps the code for missing points instead of
                    // 0, unlike the El array and the bar version. There is no spot line, matching
                    // the single Fjarr Y axis.
                    DataPadding = new LvcPoint(0f, 0.5f),
                    DataLabelsFormatter = chartPoint => $"{chartPoint.Context.Series.Name}: {chartPoint.Coordinate}",
                    Name = selectedDateValueText,
                    MiniatureShapeSize = 17,
                    DataLabelsSize = 8,
                    DataLabelsPadding = new(0, 0, 0, 0),
                    Stroke = new SolidColorPaint(new SKColor(144, 90, 159)) { StrokeThickness = 2 }, // Pastell lila line
                    GeometrySvg = LiveChartsCore.Drawing.SVGPoints.Circle,
                    GeometrySize = 1,
                    ClippingMode = ClipMode.None,
                    GeometryFill = new SolidColorPaint(new SKColor(144, 90, 159)), // Pastell lila circles
                    GeometryStroke = new SolidColorPaint(new SKColor(255, 255, 255)) { StrokeThickness = 3 }, // White outline
                    Values = compareWithElConsumptionActive ? elCompareWithFjarrvarmeChartEntries : fjarrvarmeChartEntries,
                    Mapping = (entry, index) => entry.Equals(MissingDataCheckValue) ? new(0, index, 1, quarternaryValue * 3, 0, 0, Error.Empty) : new(entry, index, 0, quarternaryValue * 3, 0, 0, Error.Empty),
                    IsVisible = true,
                    Fill = new LinearGradientPaint(new SKColor[] { new(201, 177, 208, 245), new(201, 177, 208, 10) }, new(0.5f, 0), new(0.5f, 1), null), // Semi-transparent lavender fill
                    Tag = "kWh"
                },
                new LineSeries<double, SVGPathGeometry>
                {
                    DataPadding = new LvcPoint(0f, 0.5f),
                    DataLabelsFormatter = chartPoint => $"{chartPoint.Context.Series.Name}: {chartPoint.Coordinate}",
                    Name = compareDateValueText,
                    MiniatureShapeSize = 17,
                    DataLabelsSize = 8,
                    GeometrySvg = TriangleSvg,
                    GeometrySize = 1,
                    ClippingMode = ClipMode.None,
                    GeometryFill = new SolidColorPaint(new SKColor(236, 161, 84)), // Pastell brown circles
                    LineSmoothness = 1,
                    GeometryStroke = new SolidColorPaint(new SKColor(255, 255, 255)) { StrokeThickness = 4 }, // White outline
                    Stroke = new SolidColorPaint(new SKColor(236, 161, 84)) { StrokeThickness = 2 }, // Pastell brown line
                    Values = compareFjarrvarmeChartEntries,
                    Mapping = (entry, index) => entry.Equals(MissingDataCheckValue) ? new(0, index, 1, quarternaryValue, 0, 0, Error.Empty) : new(entry, index, 0, quarternaryValue, 0, 0, Error.Empty),
                    IsVisible = compareWithPreviousPeriodActive,
                    Fill = null, // No fill for the pastell brown line
                    Tag = "kWh"
                },
                new LineSeries<double, SVGPathGeometry>
                {
                    DataPadding = new LvcPoint(0f, 0.5f),
                    DataLabelsFormatter = chartPoint => $"{chartPoint.Context.Series.Name}: {chartPoint.Coordinate}",
                    Name = selectedDateValueText,
                    MiniatureShapeSize = 17,
                    DataLabelsSize = 8,
                    GeometrySvg = TriangleSvg,
                    GeometrySize = 1,
                    ClippingMode = ClipMode.None,
                    GeometryFill = new SolidColorPaint(new SKColor(236, 161, 84)), // Pastell brown circles
                    LineSmoothness = 1,
                    GeometryStroke = new SolidColorPaint(new SKColor(255, 255, 255)) { StrokeThickness = 4 }, // White outline
                    Stroke = new SolidColorPaint(new SKColor(236, 161, 84)) { StrokeThickness = 2 }, // Pastell brown line
                    Values = elChartEntries,
                    Mapping = (entry, index) => entry.Equals(MissingDataCheckValue) ? new(0, index, 1, quarternaryValue, 0, 0, Error.Empty) : new(entry, index, 0, quarternaryValue, 0, 0, Error.Empty),
                    IsVisible = compareWithElConsumptionActive,
                    Fill = null, // No fill for the pastell brown line
                    Tag = "kWh"
                }
            };

            // Define the line chart for PRODUCTION data
            var productionSeriesData = new ISeries[]
            {
                new LineSeries<double, SVGPathGeometry>
                {
                    // Prod array order: 0 is the primary, 1 is the previous-period compare, 2 is
                    // the El overlay, and 3 is the spot line. While compareWithElConsumptionActive
                    // is true, the primary plots negated elCompareWithProductionChartEntries with
                    // the marker kept, as a new list; the El overlay then also shows with a
                    // gradient fill and the code ×2. The primary uses the code ×4 for every point.
                    // Its previous-period line, like the Fjarr one, keeps the code for missing
                    // points.
                    DataPadding = new LvcPoint(0f, 0.5f),
                    DataLabelsFormatter = chartPoint => $"{chartPoint.Context.Series.Name}: {chartPoint.Coordinate}",
                    Name = selectedDateValueText,
                    MiniatureShapeSize = 17,
                    DataLabelsSize = 8,
                    DataLabelsPadding = new(0, 0, 0, 0),
                    Stroke = new SolidColorPaint(new SKColor(144, 90, 159)) { StrokeThickness = 2 }, // Pastell lila line
                    GeometrySvg = LiveChartsCore.Drawing.SVGPoints.Circle,
                    GeometrySize = 1,
                    ClippingMode = ClipMode.None,
                    GeometryFill = new SolidColorPaint(new SKColor(144, 90, 159)), // Pastell lila circles
                    LineSmoothness = 0,
                    GeometryStroke = new SolidColorPaint(new SKColor(255, 255, 255)) { StrokeThickness = 3 }, // White outline
                    Values = compareWithElConsumptionActive ? elCompareWithProductionChartEntries.Select(x => x == MissingDataCheckValue ? x : -x).ToList() : productionChartEntries,
                    Mapping = (entry, index) => entry.Equals(MissingDataCheckValue) ? new(0, index, 1, quarternaryValue * 4, 0, 0, Error.Empty) : new(entry, index, 0, quarternaryValue * 4, 0, 0, Error.Empty),
                    IsVisible = true,
                    Fill = new LinearGradientPaint(new SKColor[] { new(201, 177, 208, 245), new(201, 177, 208, 10) }, new(0.5f, 0), new(0.5f, 1), null), // Semi-transparent lavender fill
                    Tag = "kWh"
                },
                new LineSeries<double, SVGPathGeometry>
                {
                    DataPadding = new LvcPoint(0f, 0.5f),
                    DataLabelsFormatter = chartPoint => $"{chartPoint.Context.Series.Name}: {chartPoint.Coordinate}",
                    Name = compareDateValueText,
                    MiniatureShapeSize = 17,
                    DataLabelsSize = 8,
                    DataLabelsPadding = new(0, 0, 0, 0),
                    GeometrySvg = TriangleSvg,
                    GeometrySize = 1,
                    ClippingMode = ClipMode.None,
                    GeometryFill = new SolidColorPaint(new SKColor(236, 161, 84)), // Pastell brown circles
                    LineSmoothness = 0,
                    GeometryStroke = new SolidColorPaint(new SKColor(255, 255, 255)) { StrokeThickness = 4 }, // White outline
                    Stroke = new SolidColorPaint(new SKColor(236, 161, 84)) { StrokeThickness = 2 }, // Pastell brown line
                    Values = compareProductionChartEntries,
                    Mapping = (entry, index) => entry.Equals(MissingDataCheckValue) ? new(0, index, 1, quarternaryValue, 0, 0, Error.Empty) : new(entry, index, 0, quarternaryValue, 0, 0, Error.Empty),
                    IsVisible = compareWithPreviousPeriodActive,
                    Fill = null, // No fill for the pastell brown line
                    Tag = "kWh"
                },
                new LineSeries<double, SVGPathGeometry>
                {
                    DataPadding = new LvcPoint(0f, 0.5f),
                    DataLabelsFormatter = chartPoint => $"{chartPoint.Context.Series.Name}: {chartPoint.Coordinate}",
                    Name = selectedDateValueText,
                    MiniatureShapeSize = 17,
                    DataLabelsSize = 8,
                    DataLabelsPadding = new(0, 0, 0, 0),
                    GeometrySvg = TriangleSvg,
                    GeometrySize = 1,
                    ClippingMode = ClipMode.None,
                    GeometryFill = new SolidColorPaint(new SKColor(236, 161, 84)), // Pastell brown circles
                    GeometryStroke = new SolidColorPaint(new SKColor(255, 255, 255)) { StrokeThickness = 4 }, // White outline
                    Stroke = new SolidColorPaint(new SKColor(236, 161, 84)) { StrokeThickness = 2 }, // Pastell brown line
                    Values = elChartEntries,
                    Mapping = (entry, index) => entry.Equals(MissingDataCheckValue) ? new(0, index, 1, quarternaryValue * 2, 0, 0, Error.Empty) : new(entry, index, 0, quarternaryValue * 2, 0, 0, Error.Empty),
                    IsVisible = compareWithElConsumptionActive,
                    Fill = new LinearGradientPaint(new SKColor[] { new(236, 161, 84, 245), new(236, 161, 84, 10) }, new(0.5f, 0), new(0.5f, 1), null), // Semi-transparent brown fill
                    Tag = "kWh"
                },
                new StepLineSeries<double, SVGPathGeometry>
                {
                    DataPadding = new LvcPoint(0f, 0.5f),
                    DataLabelsFormatter = chartPoint => $"{chartPoint.Context.Series.Name}: {chartPoint.Coordinate}",
                    Name = selectedDateValueText,
                    MiniatureShapeSize = 17,
                    DataLabelsSize = 8,
                    Stroke = new SolidColorPaint(new SKColor(236, 161, 84)) { StrokeThickness = 2 }, // Light orange line
                    GeometrySize = 1,
                    ClippingMode = ClipMode.None,
                    GeometrySvg = TriangleSvg,
                    GeometryFill = new SolidColorPaint(new SKColor(236, 161, 84)), // Pastell brown circles
                    GeometryStroke = new SolidColorPaint(new SKColor(255, 255, 255)) { StrokeThickness = 3 }, // White outline
                    Values = compareWithSpotPriceChartEntries,
                    Mapping = (entry, index) => entry.Equals(MissingDataCheckValue) ? new(0, index, 1, quarternaryValue, 0, 0, Error.Empty) : new(entry, index, 0, quarternaryValue, 0, 0, Error.Empty),
                    IsVisible = compareWithSpotPricesActive,
                    Fill = null, // No fill for the pastell brown line
                    Tag = "kWh",
                    ScalesYAt = 1,
                }
            };

            // The return type has no element names, so callers must take the arrays by position:
            // El, Fjarr, Prod.
            return (elSeriesData, fjarrvarmeSeriesData, productionSeriesData);
        }
    }
}
