/*
 * Builds the axes for a group of line charts in one call and returns them as a tuple of six axis
 * arrays. Three arrays are single X axes, one each for the el, fjarrvarme and prod charts. Each
 * takes its own label list and name text from the caller, and all three share the caller's
 * crosshair paints, background and padding, so crosshair styling stays uniform across charts. The
 * other three are Y-axis layouts: kWh paired with öre, kWh alone, and a second kWh-plus-öre pair
 * that differs only in how the öre labels are aligned. Each call creates new Axis and paint
 * objects; nothing is kept between calls.
 */
using LiveChartsCore;
using LiveChartsCore.Drawing;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using SkiaSharp;
using System.Collections.Generic;

namespace ObveDex.Maui.Helpers
{
    internal static partial class GraphHelper
    {

        /// <summary>
        /// compareWithSpotPricesActive only sets IsVisible on the öre axis in yAxesKwh and
        /// yAxesKwhWithOuterKwh, and nothing else depends on it. The three label lists are assigned
        /// straight to the X axes' Labels, and the three noDataMessage strings become the X axis
        /// names. Picking which Y array to bind to a chart is left to the caller.
        /// </summary>
        internal static (Axis[] xAxesEl, Axis[] xAxesFjarrVarme, Axis[] xAxesProd, Axis[] yAxesKwh, Axis[] yAxesKwhOnly, Axis[] yAxesKwhWithOuterKwh) InstantiateAxesLineChart(bool compareWithSpotPricesActive, string noDataMessageEl, string noDataMessageFjarr, string noDataMessageProd, List<string> elChartLabels, List<string> fjarrVarmeChartLabels, List<string> prodChartLabels, SKColor labelColor, SKColor axisColor, SolidColorPaint crosshairPaintAxes, SolidColorPaint crosshairLabelPaintAxes, LvcColor crosshairLabelBackgroundColor, Padding crosshairPadding)
        {
            //x axis el
            Axis[] xAxesEl = new Axis[] {
                new Axis
                {
                    // The el X axis is laid out differently from the other two X axes. It uses 8
                    // units of side padding instead of 16, aligns its labels at Start, and draws
                    // sub-separators with a thin 0.5 stroke. ShowSeparatorLines is false, so the
                    // separator paint is set but no separator lines are shown. With
                    // CrosshairSnapEnabled set, the crosshair jumps to the nearest point rather
                    // than following the pointer freely.
                    Name = noDataMessageEl,
                    NameTextSize = 16,
                    NamePaint = new SolidColorPaint(new SKColor(112,32,130)),
                    Labels = elChartLabels,
                    Padding = new Padding(8, 0, 8, 0),
                    LabelsAlignment = Align.Start,
                    LabelsPaint = new SolidColorPaint
                    {
                        Color = labelColor,
                        FontFamily="Arial"
                    },
                    SubseparatorsPaint = new SolidColorPaint(new SKColor(112, 32, 130))
                    {
                        StrokeThickness = 0.5f
                    },
                    TextSize = 12,
                    SeparatorsPaint = new SolidColorPaint(new SKColor(255, 25, 45)),
                    SeparatorsAtCenter = false,
                    ShowSeparatorLines = false,
                    TicksPaint = new SolidColorPaint(new SKColor(215, 198, 226)),
                    CrosshairPaint = crosshairPaintAxes,
                    CrosshairLabelsPaint = crosshairLabelPaintAxes,
                    CrosshairLabelsBackground = crosshairLabelBackgroundColor,
                    CrosshairSnapEnabled = true,
                    CrosshairPadding = crosshairPadding
                }
            };

            //x axis fjarrvarme
            Axis[] xAxesFjarrVarme = new Axis[] {
                new Axis
                {
                    // Unlike the el axis, the fjarrvarme axis keeps the library's default label
                    // alignment and sets no sub-separator paint. It also uses 16 units of side
                    // padding, so its labels sit further in from the chart edges.
                    Name = noDataMessageFjarr,
                    NameTextSize = 16,
                    Padding = new Padding(16, 0, 16, 0),
                    NamePaint = new SolidColorPaint(new SKColor(112,32,130)),
                    Labels = fjarrVarmeChartLabels,
                    TextSize = 12,
                    LabelsPaint = new SolidColorPaint
                    {
                        Color = labelColor,
                        FontFamily="Arial"
                    },
                    SeparatorsPaint = new SolidColorPaint(new SKColor(255, 255, 45)),
                    SeparatorsAtCenter = false,
                    ShowSeparatorLines = false,
                    TicksPaint = new SolidColorPaint(new SKColor(215, 198, 226)),
                    CrosshairPaint = crosshairPaintAxes,
                    CrosshairLabelsPaint = crosshairLabelPaintAxes,
                    CrosshairLabelsBackground = crosshairLabelBackgroundColor,
                    CrosshairSnapEnabled = true,
                    CrosshairPadding = crosshairPadding
                }
            };

            //x axis prod
            Axis[] xAxesProd = new Axis[] {
                new Axis
                {
                    // Apart from its own name and label list, the prod axis is set up the same way
                    // as the fjarrvarme axis, so the two charts render alike. A change made to one
                    // of them is not carried over to the other.
                    Name = noDataMessageProd,
                    NameTextSize = 16,
                    NamePaint = new SolidColorPaint(new SKColor(112,32,130)),
                    Labels = prodChartLabels,
                    TextSize = 12,
                    Padding = new Padding(16, 0, 16, 0),
                    LabelsPaint = new SolidColorPaint
                    {
                        Color = labelColor,
                        FontFamily="Arial"
                    },
                    SeparatorsPaint = new SolidColorPaint(new SKColor(255, 255, 45)),
                    SeparatorsAtCenter = false,
                    ShowSeparatorLines = false,
                    TicksPaint = new SolidColorPaint(new SKColor(215, 198, 226)),
                    CrosshairPaint = crosshairPaintAxes,
                    CrosshairLabelsPaint = crosshairLabelPaintAxes,
                    CrosshairLabelsBackground = crosshairLabelBackgroundColor,
                    CrosshairSnapEnabled = true,
                    CrosshairPadding = crosshairPadding
                }
            };


            //y axis el with kwh and energyPrice
            Axis[] yAxesKwh = new Axis[]
                {
                    new Axis
                    {
                        // The kWh axis sits at Start and the öre axis at End, so the two scales
                        // appear on opposite sides of the chart. Only the kWh axis draws separator
                        // lines, which makes the grid rows line up with kWh ticks. NamePadding
                        // with a top value of 60 pushes each inline name down from the top edge.
                        // Labels set to null leaves tick text to be derived from values instead of
                        // a fixed list. The array always holds two axes whatever the flag is, so
                        // index 1 exists even when the öre axis is hidden.
                        NameTextSize = 14,
                        InLineNamePlacement = true,
                        TextSize = 12,
                        NamePadding = new Padding(8, 60, 0, 0),
                        Labels = null,
                        Name = "kWh",
                        NamePaint = new SolidColorPaint
                        {
                            Color = axisColor,
                            SKTypeface = SKTypeface.FromFamilyName("Arial", SKFontStyle.Bold)
                        },
                        Position = LiveChartsCore.Measure.AxisPosition.Start,
                        LabelsAlignment = Align.Start,
                        SeparatorsPaint = new SolidColorPaint(new SKColor(207, 207, 207)),
                        SeparatorsAtCenter = false,
                        ShowSeparatorLines = true
                    },
                    new Axis
                    {
                        IsVisible = compareWithSpotPricesActive,
                        NameTextSize = 14,
                        InLineNamePlacement = true,
                        NamePadding = new Padding(0, 60, 8, 0),
                        TextSize = 12,
                        Name = "öre",
                        NamePaint = new SolidColorPaint
                        {
                            Color = axisColor,
                            SKTypeface = SKTypeface.FromFamilyName("Arial", SKFontStyle.Bold)
                        },
                        Labels = null,
                        Position = LiveChartsCore.Measure.AxisPosition.End,
                        LabelsAlignment = Align.Middle,
                        SeparatorsPaint = new SolidColorPaint(new SKColor(207, 207, 207)),
                        SeparatorsAtCenter = false,
                        ShowSeparatorLines = false
                    }
                };

            //y axis el with kwh only
            Axis[] yAxesKwhOnly = new Axis[]
                {
                    new Axis
                    {
                        // This layout has a single kWh axis and no Position setting, so it uses
                        // the library default. With no second axis, there is nothing on the
                        // opposite side for price values.
                        NameTextSize = 14,
                        NamePadding = new Padding(8, 60, 0, 0),
                        Name = "kWh",
                        NamePaint = new SolidColorPaint
                        {
                            Color = axisColor,
                            SKTypeface = SKTypeface.FromFamilyName("Arial", SKFontStyle.Bold)
                        },
                        InLineNamePlacement = true,
                        TextSize = 12,
                        LabelsAlignment = Align.Start,
                        SeparatorsPaint = new SolidColorPaint(new SKColor(207, 207, 207)),
                        SeparatorsAtCenter = false,
                        ShowSeparatorLines = true
                    }
                };

            //y axis el with kwh and energyPrice - price labels aligned at start
            Axis[] yAxesKwhWithOuterKwh = new Axis[]
                {
                    new Axis
                    {
                        // This layout matches yAxesKwh except for the öre axis, whose labels are
                        // aligned at Start rather than Middle. Visibility again follows
                        // compareWithSpotPricesActive, and the array length stays two.
                        NameTextSize = 14,
                        InLineNamePlacement = true,
                        TextSize = 12,
                        NamePadding = new Padding(8, 60, 0, 0),
                        Name = "kWh",
                        NamePaint = new SolidColorPaint
                        {
                            Color = axisColor,
                            SKTypeface = SKTypeface.FromFamilyName("Arial", SKFontStyle.Bold)
                        },
                        Labels = null,
                        Position = LiveChartsCore.Measure.AxisPosition.Start,
                        LabelsAlignment = Align.Start,
                        SeparatorsPaint = new SolidColorPaint(new SKColor(207, 207, 207)),
                        SeparatorsAtCenter = false,
                        ShowSeparatorLines = true
                    },
                    new Axis
                    {
                        IsVisible = compareWithSpotPricesActive,
                        NameTextSize = 14,
                        InLineNamePlacement = true,
                        NamePadding = new Padding(0, 60, 8, 0),
                        TextSize = 12,
                        Name = "öre",
                        NamePaint = new SolidColorPaint
                        {
                            Color = axisColor,
                            SKTypeface = SKTypeface.FromFamilyName("Arial", SKFontStyle.Bold)
                        },
                        Labels = null,
                        Position = LiveChartsCore.Measure.AxisPosition.End,
                        LabelsAlignment = Align.Start,
                        SeparatorsPaint = new SolidColorPaint(new SKColor(207, 207, 207)),
                        SeparatorsAtCenter = false,
                        ShowSeparatorLines = false
                    }
                };

            // The tuple order matches the element names in the method signature, so callers that
            // deconstruct by position must keep the same order.
            return (xAxesEl, xAxesFjarrVarme, xAxesProd, yAxesKwh, yAxesKwhOnly, yAxesKwhWithOuterKwh);
        }
    }
}
