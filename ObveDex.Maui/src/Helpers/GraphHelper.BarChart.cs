/*
 * Builds the bar chart series for the El, Fjarr and Prod views from the caller's value lists and
 * comparison flags, returning three arrays in that order. Each array starts with the primary
 * series, created visible. The arrays then add overlays whose IsVisible follows one flag each, so
 * several overlays can show at once. Every series maps a value equal to MissingDataCheckValue to a
 * point at 0 with its third coordinate set to 1; other values get 0 there. The spot step lines use
 * ScalesYAt = 1, which relies on the second Y axis built in InstantiateAxesBarChart for El and
 * Prod.
 */
using LiveChartsCore;
using LiveChartsCore.Drawing;
using LiveChartsCore.Kernel;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using LiveChartsCore.SkiaSharpView.Painting;
using SkiaSharp;
using LinearGradientPaint = LiveChartsCore.SkiaSharpView.Painting.LinearGradientPaint;

namespace ObveDex.Maui.Helpers;

internal static partial class GraphHelper
{
    /// <summary>
    /// All lists are read when the series are built or drawn. Lists passed straight to Values are
    /// not copied here. The negated production lists, however, are new lists made by ToList, so
    /// later edits to elCompareWithProductionChartEntries do not reach those series.
    /// selectedDateValueText names the primary and most overlays, while compareDateValueText names
    /// only the previous-period series.
    /// </summary>
    internal static (ISeries[] barSeries, ISeries[] barSeriesWithCompare, ISeries[] barSeriesWithCompareLand) LoadBarChart(List<double> elChartEntries,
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
        // Picks one code from the flags, and the first true flag in this order wins: production 1,
        // Fjarr 2, El consumption 4, spot 10, previous period 7, none 0. For example, if both
        // compareElWithProductionActive and compareWithSpotPricesActive are true, the value is 1.
        // The result goes in as the fourth Coordinate argument. Some series scale it: the El and
        // Fjarr primaries use ×3, the Prod primary ×4, and the Prod El overlay ×2. With only
        // compareWithElConsumptionActive set, that gives 12, 16 and 8, with 4 for the rest.
        var quarternaryValue = compareElWithProductionActive ? 1 : compareElWithFjarrvarmeActive ? 2 : compareWithElConsumptionActive ? 4 : compareWithSpotPricesActive ? 10 : compareWithPreviousPeriodActive ? 7 : 0;
        // El array order: 0 is the primary, 1 is the previous-period compare, 2 is the production
        // comparison, 3 is the Fjarr comparison, and 4 is the spot step line on Y axis 1.
        // Previous-period compare series, here and in the other arrays, give missing points a
        // fourth value of 0, while every other series keeps the code. The production comparison
        // negates each value that is not the marker, for example 3.5 becomes -3.5. The marker
        // itself stays unchanged so that Mapping still recognises it.
        var barSeries =
        new ISeries[]
        {
            //Electricity
            new ColumnSeries<double>
            {
                // The labels read "series name: coordinate". This primary is the only series in
                // this method with Rx 25 and Ry 0, the only one with DataLabelsPosition Top, and
                // the only one without a Tag.
                DataLabelsFormatter = (chartPoint) => $"{chartPoint.Context.Series.Name}: {chartPoint.Coordinate}",
                Name = selectedDateValueText,
                MiniatureShapeSize = 14,
                Rx = 25,
                Ry = 0,
                DataLabelsPosition = DataLabelsPosition.Top,
                DataLabelsSize = 8,
                Stroke = new SolidColorPaint(new SKColor(60, 16, 83)) { StrokeThickness = 1 },
                Values = elChartEntries,
Mapping = (entry, index) => entry.Equals(MissingDataCheckValue) 
    ? new Coordinate(0, index, 1, quarternaryValue * 3, 0, 0, Error.Empty) 
    : new Coordinate(entry, index, 0, quarternaryValue * 3, 0, 0, Error.Empty),                
                IsVisible = true,
                Fill = new LinearGradientPaint
                (
                    new SKColor[] { new (130, 70, 175, 245), new (130, 70, 175, 10) },
                    new SKPoint(0.5f, 0),
                    new SKPoint(0.5f, 1)
                ),
                MaxBarWidth = 50
            },
            //Electricity_Compare
            new ColumnSeries<double, RectangleGeometry, LabelGeometry>
            {
                DataLabelsFormatter = (chartPoint) => $"{chartPoint.Context.Series.Name}: {chartPoint.Coordinate}",
                Name = compareDateValueText,
                MiniatureShapeSize = 14,
                Rx = 0,
                Ry = 25,
                DataLabelsSize = 8,
                Stroke = new SolidColorPaint(new SKColor(148, 96, 55)) { StrokeThickness = 1 },
                Values = compareElChartEntries,
Mapping = (entry, index) => entry.Equals(MissingDataCheckValue) 
    ? new Coordinate(0, index, 1, 0, 0, 0, Error.Empty) 
    : new Coordinate(entry, index, 0, quarternaryValue, 0, 0, Error.Empty),                
                IsVisible = compareWithPreviousPeriodActive,
                Fill = new LinearGradientPaint
                (
                    new SKColor[] { new (236, 161, 84, 245), new (236, 161, 84, 80) },
                    new SKPoint(0.5f, 0),
                    new SKPoint(0.5f, 1)
                ),
                Tag = "kWh",
                MaxBarWidth = 50
            },
           
            //Electricity_Compare_Production
            new ColumnSeries<double, RectangleGeometry>
            {
                DataLabelsFormatter = (chartPoint) => $"{chartPoint.Context.Series.Name}: {chartPoint.Coordinate}",
                Name = selectedDateValueText,
                MiniatureShapeSize = 14,
                Rx = 0,
                Ry = 25,
                DataLabelsSize = 8,
                Stroke = new SolidColorPaint(new SKColor(148, 96, 55)) { StrokeThickness = 1 },
                Values = elCompareWithProductionChartEntries.Select(x => x != MissingDataCheckValue ? -(x) : x).ToList(),
Mapping = (entry, index) => entry.Equals(MissingDataCheckValue) 
    ? new Coordinate(0, index, 1, quarternaryValue, 0, 0, Error.Empty) 
    : new Coordinate(entry, index, 0, quarternaryValue, 0, 0, Error.Empty),                
                IsVisible = compareElWithProductionActive,
                Fill = new LinearGradientPaint
                (
                    new SKColor[] { new (236, 161, 84, 245), new (236, 161, 84, 80) },
                    new SKPoint(0.5f, 0),
                    new SKPoint(0.5f, 1)
                ),
                Tag = "kWh",
                MaxBarWidth = 50
            },
             //Electricity_Compare_Fjarrvarme
            new ColumnSeries<double, RectangleGeometry>
            {
                DataLabelsFormatter = (chartPoint) => $"{chartPoint.Context.Series.Name}: {chartPoint.Coordinate}",
                Name = selectedDateValueText,
                MiniatureShapeSize = 14,
                Rx = 0,
                Ry = 25,
                DataLabelsSize = 8,
                Stroke = new SolidColorPaint(new SKColor(148, 96, 55)) { StrokeThickness = 1 },
                Values = elCompareWithFjarrvarmeChartEntries,
Mapping = (entry, index) => entry.Equals(MissingDataCheckValue) 
    ? new Coordinate(0, index, 1, quarternaryValue, 0, 0, Error.Empty) 
    : new Coordinate(entry, index, 0, quarternaryValue, 0, 0, Error.Empty),                
                IsVisible = compareElWithFjarrvarmeActive,
                Fill = new LinearGradientPaint
                (
                    new SKColor[] { new (236, 161, 84, 245), new (236, 161, 84, 80) },
                    new SKPoint(0.5f, 0),
                    new SKPoint(0.5f, 1)
                ),
                Tag = "kWh",
                MaxBarWidth = 50
            },
            //SpotPrice
            new StepLineSeries<double, SVGPathGeometry>
            {
                DataPadding = new LvcPoint(0.0f, 0.5f),
                DataLabelsFormatter = (chartPoint) => $"{chartPoint.Context.Series.Name}: {chartPoint.Coordinate}",
                Name = selectedDateValueText,
                GeometrySize = 1,
                GeometrySvg = TriangleSvg,
                Stroke = new SolidColorPaint(new SKColor(236, 161, 84)) { StrokeThickness = 2 },
                GeometryFill = new SolidColorPaint(new SKColor(236, 161, 84)),
                MiniatureShapeSize = 17,
                GeometryStroke = new SolidColorPaint(new SKColor(255, 255, 255)) { StrokeThickness = 2 },
                Values = compareWithSpotPriceChartEntries,
Mapping = (entry, index) => entry.Equals(MissingDataCheckValue) 
    ? new Coordinate(0, index, 1, quarternaryValue, 0, 0, Error.Empty) 
    : new Coordinate(entry, index, 0, quarternaryValue, 0, 0, Error.Empty),                
                IsVisible = compareWithSpotPricesActive,
                DataLabelsSize =8,
                Fill=null,
                Tag = "kWh",
                ScalesYAt = 1
            }
        };
        
        // Fjarr array order: 0 is the primary, 1 is the previous-period compare, and 2 is an El
        // overlay shown while compareWithElConsumptionActive is true. It has no spot series,
        // matching the single Fjarr Y axis.
        var barSeriesWithCompare =
        new ISeries[]
{
            //Fjarrvarme
            new ColumnSeries<double>
            {
                // While compareWithElConsumptionActive is true, the primary plots
                // elCompareWithFjarrvarmeChartEntries instead of fjarrvarmeChartEntries. The El
                // overlay at index 2 then shows alongside it.
                DataLabelsFormatter = (chartPoint) => $"{chartPoint.Context.Series.Name}: {chartPoint.Coordinate}",
                Name = selectedDateValueText,
                MiniatureShapeSize = 14,
                Rx = 0,
                Ry = 25,
                DataLabelsSize = 8,
                DataLabelsPadding = new Padding(0, 0, 0, 0),
                Stroke = new SolidColorPaint(new SKColor(60, 16, 83)) { StrokeThickness = 1 },
                Values = compareWithElConsumptionActive ? elCompareWithFjarrvarmeChartEntries : fjarrvarmeChartEntries,
Mapping = (entry, index) => entry.Equals(MissingDataCheckValue) 
    ? new Coordinate(0, index, 1, quarternaryValue * 3, 0, 0, Error.Empty) 
    : new Coordinate(entry, index, 0, quarternaryValue * 3, 0, 0, Error.Empty),                
                IsVisible = true,
                Fill = new LinearGradientPaint
                (
                    new SKColor[] { new (130, 70, 175, 245), new (130, 70, 175, 10) },
                    new SKPoint(0.5f, 0),
                    new SKPoint(0.5f, 1)
                ),
                Tag = "kWh",
                MaxBarWidth = 50
            },
            //Fjarrvarme_Compare
            new ColumnSeries<double, RectangleGeometry>
            {
                DataLabelsFormatter = (chartPoint) => $"{chartPoint.Context.Series.Name}: {chartPoint.Coordinate}",
                Name = compareDateValueText,
                MiniatureShapeSize = 14,
                Rx = 0,
                Ry = 25,
                DataLabelsSize = 8,
                Stroke = new SolidColorPaint(new SKColor(148, 96, 55)) { StrokeThickness = 1 },
                Values = compareFjarrvarmeChartEntries,
Mapping = (entry, index) => entry.Equals(MissingDataCheckValue) 
    ? new Coordinate(0, index, 1, 0, 0, 0, Error.Empty) 
    : new Coordinate(entry, index, 0, quarternaryValue, 0, 0, Error.Empty),                
                IsVisible = compareWithPreviousPeriodActive,
                Fill = new LinearGradientPaint
                (
                    new SKColor[] { new (236, 161, 84, 245), new (236, 161, 84, 80) },
                    new SKPoint(0.5f, 0),
                    new SKPoint(0.5f, 1)
                ),
                Tag = "kWh",
                MaxBarWidth = 50
            },
            //Electricity_Compare
            new ColumnSeries<double, RectangleGeometry>
            {
                DataLabelsFormatter = (chartPoint) => $"{chartPoint.Context.Series.Name}: {chartPoint.Coordinate}",
                Name = selectedDateValueText,
                MiniatureShapeSize = 14,
                Rx = 0,
                Ry = 25,
                DataLabelsSize = 8,
                Stroke = new SolidColorPaint(new SKColor(148, 96, 55)) { StrokeThickness = 1 },
                Values = elChartEntries,
Mapping = (entry, index) => entry.Equals(MissingDataCheckValue) 
    ? new Coordinate(0, index, 1, quarternaryValue, 0, 0, Error.Empty) 
    : new Coordinate(entry, index, 0, quarternaryValue, 0, 0, Error.Empty),                
                IsVisible = compareWithElConsumptionActive,
                Fill = new LinearGradientPaint
                (
                    new SKColor[] { new (236, 161, 84, 245), new (236, 161, 84, 80) },
                    new SKPoint(0.5f, 0),
                    new SKPoint(0.5f, 1)
                ),
                Tag = "kWh",
                MaxBarWidth = 50
            }
};       
        // Prod array order: 0 is the primary, 1 is the previous-period compare, 2 is the El
        // overlay, and 3 is the spot step line on Y axis 1. Its spot series differs from the El
        // one only by a GeometryStroke thickness of 3 instead of 2.
        var barSeriesWithCompareLand =
        new ISeries[]
{
            //Production
            new ColumnSeries<double>
            {
                // While compareWithElConsumptionActive is true, the primary plots the negated
                // elCompareWithProductionChartEntries instead of productionChartEntries. Markers
                // keep their value, and the ×4 code marks every point of this series.
                DataLabelsFormatter = (chartPoint) => $"{chartPoint.Context.Series.Name}: {chartPoint.Coordinate}",
                Name = selectedDateValueText,
                MiniatureShapeSize = 14,
                Rx = 0,
                Ry = 25,
                DataLabelsSize = 8,
                DataLabelsPadding = new Padding(0, 0, 0, 0),
                Stroke = new SolidColorPaint(new SKColor(60, 16, 83)) { StrokeThickness = 1 },
                Values = compareWithElConsumptionActive ? elCompareWithProductionChartEntries.Select(x => x != MissingDataCheckValue ? -(x) : x).ToList() : productionChartEntries,
Mapping = (entry, index) => entry.Equals(MissingDataCheckValue) 
    ? new Coordinate(0, index, 1, quarternaryValue * 4, 0, 0, Error.Empty) 
    : new Coordinate(entry, index, 0, quarternaryValue * 4, 0, 0, Error.Empty),                
                IsVisible = true,
                Fill = new LinearGradientPaint
                (
                    new SKColor[] { new (130, 70, 175, 245), new (130, 70, 175, 10) },
                    new SKPoint(0.5f, 0),
                    new SKPoint(0.5f, 1)
                ),
                Tag = "kWh",
                MaxBarWidth = 50
            },
            //Production_Compare
            new ColumnSeries<double, RectangleGeometry>
            {
                DataLabelsFormatter = (chartPoint) => $"{chartPoint.Context.Series.Name}: {chartPoint.Coordinate}",
                Name = compareDateValueText,
                MiniatureShapeSize = 14,
                Rx = 0,
                Ry = 25,
                DataLabelsSize = 8,
                DataLabelsPadding = new Padding(0, 0, 0, 0),
                Stroke = new SolidColorPaint(new SKColor(148, 96, 55)) { StrokeThickness = 1 },
                Values = compareProductionChartEntries,
Mapping = (entry, index) => entry.Equals(MissingDataCheckValue) 
    ? new Coordinate(0, index, 1, 0, 0, 0, Error.Empty) 
    : new Coordinate(entry, index, 0, quarternaryValue, 0, 0, Error.Empty),                
                IsVisible = compareWithPreviousPeriodActive,
                Fill = new LinearGradientPaint
                (
                    new SKColor[] { new (236, 161, 84, 245), new (236, 161, 84, 80) },
                    new SKPoint(0.5f, 0),
                    new SKPoint(0.5f, 1)
                ),
                Tag = "kWh",
                MaxBarWidth = 50
            },
            //Production_Compare_Electricity
            new ColumnSeries<double, RectangleGeometry>
            {
                DataLabelsFormatter = (chartPoint) => $"{chartPoint.Context.Series.Name}: {chartPoint.Coordinate}",
                Name = selectedDateValueText,
                MiniatureShapeSize = 14,
                Rx = 0,
                Ry = 25,
                DataLabelsSize = 8,
                DataLabelsPadding = new Padding(0, 0, 0, 0),
                Stroke = new SolidColorPaint(new SKColor(148, 96, 55)) { StrokeThickness = 1 },
                Values = elChartEntries,
Mapping = (entry, index) => entry.Equals(MissingDataCheckValue) 
    ? new Coordinate(0, index, 1, quarternaryValue * 2, 0, 0, Error.Empty) 
    : new Coordinate(entry, index, 0, quarternaryValue * 2, 0, 0, Error.Empty),                
                IsVisible = compareWithElConsumptionActive,
                Fill = new LinearGradientPaint
                (
                    new SKColor[] { new (236, 161, 84, 245), new (236, 161, 84, 80) },
                    new SKPoint(0.5f, 0),
                    new SKPoint(0.5f, 1)
                ),
                Tag = "kWh",
                MaxBarWidth = 50
            },
            //SpotPrice
            new StepLineSeries<double, SVGPathGeometry>
            {
                DataPadding = new LvcPoint(0.0f, 0.5f),
                DataLabelsFormatter = (chartPoint) => $"{chartPoint.Context.Series.Name}: {chartPoint.Coordinate}",
                Name = selectedDateValueText,
                GeometrySize = 1,
                GeometrySvg = TriangleSvg,
                Stroke = new SolidColorPaint(new SKColor(236, 161, 84)) { StrokeThickness = 2 },
                GeometryFill = new SolidColorPaint(new SKColor(236, 161, 84)),
                MiniatureShapeSize = 17,
                GeometryStroke = new SolidColorPaint(new SKColor(255, 255, 255)) { StrokeThickness = 3 },
                Values = compareWithSpotPriceChartEntries,
Mapping = (entry, index) => entry.Equals(MissingDataCheckValue) 
    ? new Coordinate(0, index, 1, quarternaryValue, 0, 0, Error.Empty) 
    : new Coordinate(entry, index, 0, quarternaryValue, 0, 0, Error.Empty),                
                IsVisible = compareWithSpotPricesActive,
                DataLabelsSize = 8,
                Fill = null,
                Tag = "kWh",
                ScalesYAt = 1
            }
};

// The tuple's element names match the declared return names, so callers may deconstruct it by name
// or by position.
return (barSeries, barSeriesWithCompare, barSeriesWithCompareLand);
}
}
