/*
 * Builds, in one call, the axis sets for three charts named El, Fjarr and Prod, and returns six
 * axis arrays: three X, then three Y. Each X axis takes its title from the caller's no-data
 * message and its labels from the caller's label list. All three X axes share the same crosshair
 * paint and padding objects. El and Prod each get a second Y axis named "öre" at the end position,
 * shown only while compareWithSpotPricesActive is true. Series built in LoadBarChart and
 * LoadLineChart draw against that axis with ScalesYAt = 1. Fjarr gets only its kWh axis.
 */
using LiveChartsCore.Drawing;
using LiveChartsCore.Kernel;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using SkiaSharp;

namespace ObveDex.Maui.Helpers
{
    // Hjälpklass för att instansiera axlar för grafer i applikationen
    internal static partial class GraphHelper
    {
        /// <summary>
        /// Every argument is taken as given and not checked. The three label lists are assigned
        /// straight to the Labels of the matching X axis. Because the crosshair paints and the
        /// background colour are passed in, changing one of those paint objects later affects every
        /// X axis that received it.
        /// </summary>
        internal static (Axis[], Axis[], Axis[], Axis[], Axis[], Axis[]) InstantiateAxesBarChart(bool compareWithSpotPricesActive, string noDataMessageEl, string noDataMessageFjarr,
          string noDataMessageProd, List<string> elChartLabels, List<string> fjarrVarmeChartLabels, List<string> prodChartLabels, SKColor labelColor, SKColor axisColor,
          SolidColorPaint crosshairPaintAxes, SolidColorPaint crosshairLabelPaintAxes, LvcColor crosshairLabelBackgroundColor, Padding crosshairPadding)
        {
            // Index 0 is the only El X axis. Its Name carries noDataMessageEl, so the message
            // shows as the axis title at size 16. It is the only X axis here with
            // SubseparatorsPaint set; the Fjarr and Prod X axes leave that unset.
            Axis[] xAxesEl = new Axis[]
            {
                new Axis
                {
                    // ShowSeparatorLines is false, so no vertical grid lines are drawn.
                    // CrosshairSnapEnabled makes the crosshair jump to the nearest data point
                    // instead of following the pointer freely.
                    Name = noDataMessageEl,
                    NameTextSize = 16,
                    NamePaint = new SolidColorPaint(new SKColor(112, 32, 130)),
                    Labels = elChartLabels,
                    Padding = new Padding(16, 0, 16, 0),
                    LabelsPaint = new SolidColorPaint()
                    {
                        Color = labelColor,
                        FontFamily = "Arial"
                    },
                    SubseparatorsPaint = new SolidColorPaint { Color = new SKColor(112, 32, 130), StrokeThickness = 0.5f },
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

            // The Fjarr X axis uses the same settings as the El axis except for its label list,
            // its no-data title and its separator colour. Any layout change made to one X axis has
            // to be repeated by hand on the other two.
            Axis[] xAxesFjarr = new Axis[]
            {
                new Axis
                {
                    Name = noDataMessageFjarr,
                    NameTextSize = 16,
                    NamePaint = new SolidColorPaint(new SKColor(112, 32, 130)),
                    Labels = fjarrVarmeChartLabels,
                    TextSize = 12,
                    Padding = new Padding(16, 0, 16, 0),
                    LabelsPaint = new SolidColorPaint()
                    {
                        Color = labelColor,
                        FontFamily = "Arial"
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

            // The Prod X axis mirrors the Fjarr X axis. Only the title and the label list differ.
            Axis[] xAxesProd = new Axis[]
            {
                new Axis
                {
                    Name = noDataMessageProd,
                    NameTextSize = 16,
                    NamePaint = new SolidColorPaint(new SKColor(112, 32, 130)),
                    Labels = prodChartLabels,
                    Padding = new Padding(16, 0, 16, 0),
                    TextSize = 12,
                    LabelsPaint = new SolidColorPaint()
                    {
                        Color = labelColor,
                        FontFamily = "Arial"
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

            // El has two Y axes, so series can pick index 0 or 1 through ScalesYAt. Index 0 is the
            // kWh axis at the start position, and it alone draws horizontal separator lines. Index
            // 1 is the "öre" axis at the end position, with its NamePadding mirrored to (0, 60, 8,
            // 0). Labels is null on both, so they show numbers rather than a fixed label list.
            Axis[] yAxesEl = new Axis[]
            {
                new Axis
                {
                    NameTextSize = 14,
                    InLineNamePlacement = true,
                    TextSize = 12,
                    NamePadding = new Padding(8, 60, 0, 0),
                    Labels = null,
                    Name = "kWh",
                    NamePaint = new SolidColorPaint()
                    {
                        Color = axisColor,
                        SKTypeface = SKTypeface.FromFamilyName("Arial", SKFontStyle.Bold)
                    },
                    Position = AxisPosition.Start,
                    LabelsAlignment = LiveChartsCore.Drawing.Align.Start,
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
                    NamePaint = new SolidColorPaint()
                    {
                        Color = axisColor,
                        SKTypeface = SKTypeface.FromFamilyName("Arial", SKFontStyle.Bold)
                    },
                    Labels = null,
                    Position = AxisPosition.End,
                    LabelsAlignment = LiveChartsCore.Drawing.Align.Start,
                    SeparatorsPaint = new SolidColorPaint(new SKColor(207, 207, 207)),
                    SeparatorsAtCenter = false,
                    ShowSeparatorLines = false
                }
            };

            // Fjarr has a single Y axis and sets no Position. The Fjarr series sets in both
            // LoadBarChart and LoadLineChart contain no series with ScalesYAt = 1, which matches
            // this single axis. Adding such a series would need a second axis here first.
            Axis[] yAxesFjarr = new Axis[]
            {
                new Axis
                {
                    NameTextSize = 14,
                    NamePadding = new Padding(8, 60, 0, 0),
                    Name = "kWh",
                    NamePaint = new SolidColorPaint()
                    {
                        Color = axisColor,
                        SKTypeface = SKTypeface.FromFamilyName("Arial", SKFontStyle.Bold)
                    },
                    InLineNamePlacement = true,
                    TextSize = 12,
                    LabelsAlignment = LiveChartsCore.Drawing.Align.Start,
                    SeparatorsPaint = new SolidColorPaint(new SKColor(207, 207, 207)),
                    SeparatorsAtCenter = false,
                    ShowSeparatorLines = true
                }
            };

            // Prod copies the El layout exactly: kWh at index 0, and the "öre" axis, toggled by
            // compareWithSpotPricesActive, at index 1.
            Axis[] yAxesProd = new Axis[]
            {
                new Axis
                {
                    NameTextSize = 14,
                    InLineNamePlacement = true,
                    NamePadding = new Padding(8, 60, 0, 0),
                    TextSize = 12,
                    Name = "kWh",
                    NamePaint = new SolidColorPaint()
                    {
                        Color = axisColor,
                        SKTypeface = SKTypeface.FromFamilyName("Arial", SKFontStyle.Bold)
                    },
                    Position = AxisPosition.Start,
                    LabelsAlignment = LiveChartsCore.Drawing.Align.Start,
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
                    NamePaint = new SolidColorPaint()
                    {
                        Color = axisColor,
                        SKTypeface = SKTypeface.FromFamilyName("Arial", SKFontStyle.Bold)
                    },
                    Labels = null,
                    Position = AxisPosition.End,
                    LabelsAlignment = LiveChartsCore.Drawing.Align.Start,
                    SeparatorsPaint = new SolidColorPaint(new SKColor(207, 207, 207)),
                    SeparatorsAtCenter = false,
                    ShowSeparatorLines = false
                }
            };

            (Axis[] x, Axis[] x2, Axis[] x3, Axis[] y, Axis[] y2, Axis[] y3) returnAxes = (xAxesEl, xAxesFjarr, xAxesProd, yAxesEl, yAxesFjarr, yAxesProd);

            // Only position matters to callers. The method's return type has no element names, so
            // the tuple must be deconstructed as X El, X Fjarr, X Prod, then Y El, Y Fjarr, Y
            // Prod.
            return returnAxes;
        }
    }
}
