/*
 * Draws a chart tooltip as a horizontal row of columns, one column for each hovered point, holding
 * the series miniature, a formatted value and a label in parentheses. Show keeps one StackPanel
 * across calls. It removes the columns left from the previous call from both the panel and the
 * chart, builds a new column for each point, then pins the panel at (0,0) and adds it to the
 * chart. A point's TertiaryValue decides whether no-data text is shown, and its QuaternaryValue
 * picks the value suffix and the label. Numbers are formatted with the Swedish culture.
 */
using LiveChartsCore;
using LiveChartsCore.Drawing;
using LiveChartsCore.Kernel;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.VisualElements;
using LiveChartsCore.VisualElements;
using SkiaSharp;

namespace ObveDex.Maui.ViewModels;

public class CustomTooltip : IChartTooltip<SkiaSharpDrawingContext>
{
    /// <summary>
    /// Z-index passed to every series miniature, so all miniatures are drawn at this same fixed
    /// layer.
    /// </summary>
    static readonly int s_zIndex = 90050;
    /// <summary>
    /// Null until the first Show. It is created there and reused by every later call.
    /// </summary>
    StackPanel<RoundedRectangleGeometry, SkiaSharpDrawingContext>? _stackPanel;
    readonly SolidColorPaint _backgroundPaint2 = new(new SKColor(255, 255, 255, 255));
    readonly SolidColorPaint _backgroundPaint = new(new SKColor(255, 255, 255, 255));
    /// <summary>
    /// Grey paint for the second label of each column, which holds the unit or period text.
    /// </summary>
    readonly SolidColorPaint _unitPaint = new(new SKColor(96, 125, 139, 255));

    /// <summary>
    /// Paint for the value label. It is settable, so callers can recolour the value text.
    /// </summary>
    public SolidColorPaint PrimaryValue { get; set; } = new(new SKColor(33, 150, 243, 255));

    /// <inheritdoc cref="IChartTooltip{TDrawingContext}.Show(IEnumerable{ChartPoint}, Chart{SkiaSharpDrawingContext})"/>
    public void Show(IEnumerable<ChartPoint> foundPoints, Chart<SkiaSharpDrawingContext> chart)
    {
        // The ??= builds the panel only once, so later calls reuse the same panel and its
        // background paint.
        _stackPanel ??= new StackPanel<RoundedRectangleGeometry, SkiaSharpDrawingContext>
        {
            Padding = new Padding(16, 0, 8, 0),
            Orientation = ContainerOrientation.Horizontal,
            HorizontalAlignment = Align.Start,
            VerticalAlignment = Align.Start,
            BackgroundPaint = _backgroundPaint
        };

        // ToArray takes a snapshot, so children can be removed from the live collection inside the
        // loop. Each child is also removed from the chart, so no visuals from the previous hover
        // stay drawn.
        foreach (var visualToDelete in _stackPanel.Children.ToArray())
        {
            _stackPanel.Children.Remove(visualToDelete);
            chart.RemoveVisual(visualToDelete);
        }

        // Each found point adds one vertical column. An empty sequence leaves the panel with no
        // children.
        foreach (var point in foundPoints)
        {
            // The series must implement IChartSeries<SkiaSharpDrawingContext>; otherwise this cast
            // throws InvalidCastException.
            var sketch = ((IChartSeries<SkiaSharpDrawingContext>)point.Context.Series).GetMiniaturesSketch();
            var helloVisual = sketch.AsDrawnControl(s_zIndex);

            string valueFormat, unitFormat;
            // When TertiaryValue is 1, every branch below yields "Ingen data" with a single-space
            // label, whatever the QuaternaryValue is.
            if (point.Coordinate.TertiaryValue.Equals(1)) //If No data
            {
                if (point.Coordinate.QuaternaryValue.Equals(1) || point.Coordinate.QuaternaryValue.Equals(16) || point.Coordinate.QuaternaryValue.Equals(40))
                {
                    valueFormat = "Ingen data";
                    unitFormat = " ";
                }
                else if (point.Coordinate.QuaternaryValue.Equals(2) || point.Coordinate.QuaternaryValue.Equals(12))
                {
                    valueFormat = "Ingen data";
                    unitFormat = " ";
                }
                else if (point.Coordinate.QuaternaryValue.Equals(3) || point.Coordinate.QuaternaryValue.Equals(8))
                {
                    valueFormat = "Ingen data";
                    unitFormat = " ";
                }
                else if (point.Coordinate.QuaternaryValue.Equals(6) || point.Coordinate.QuaternaryValue.Equals(4) || point.Coordinate.QuaternaryValue.Equals(30))
                {
                    valueFormat = "Ingen data";
                    unitFormat = " ";
                }
                else if (point.Coordinate.QuaternaryValue.Equals(21))
                {
                    valueFormat = "Ingen data";
                    unitFormat = " ";
                }
                else if (point.Coordinate.QuaternaryValue.Equals(10))
                {
                    valueFormat = "Ingen data";
                    unitFormat = " ";
                }
                else
                {
                    valueFormat = "Ingen data";
                    unitFormat = " ";
                }
            }
            else
            {
                // QuaternaryValue codes choose the label. Codes 1, 16 and 40 show the absolute
                // value, so -3.24 is shown as "3,2 kWh" followed by "(Sålt)".
                if (point.Coordinate.QuaternaryValue.Equals(1) || point.Coordinate.QuaternaryValue.Equals(16) || point.Coordinate.QuaternaryValue.Equals(40))
                {
                    // The "n1" format with sv-SE gives one decimal, a comma as the decimal
                    // separator and space grouping, so 1234.56 becomes "1 234,6".
                    valueFormat = Math.Abs(point.Coordinate.PrimaryValue).ToString("n1", System.Globalization.CultureInfo.GetCultureInfo("sv-SE")) + " kWh";
                    unitFormat = "(Sålt)";
                }
                else if (point.Coordinate.QuaternaryValue.Equals(2) || point.Coordinate.QuaternaryValue.Equals(12))
                {
                    valueFormat = point.Coordinate.PrimaryValue.ToString("n1", System.Globalization.CultureInfo.GetCultureInfo("sv-SE")) + " kWh";
                    unitFormat = "(FV)";
                }
                else if (point.Coordinate.QuaternaryValue.Equals(3) || point.Coordinate.QuaternaryValue.Equals(8))
                {
                    valueFormat = point.Coordinate.PrimaryValue.ToString("n1", System.Globalization.CultureInfo.GetCultureInfo("sv-SE")) + " kWh";
                    unitFormat = "(Köpt)";
                }
                else if (point.Coordinate.QuaternaryValue.Equals(6) || point.Coordinate.QuaternaryValue.Equals(4) || point.Coordinate.QuaternaryValue.Equals(30))
                {
                    valueFormat = point.Coordinate.PrimaryValue.ToString("n1", System.Globalization.CultureInfo.GetCultureInfo("sv-SE")) + " kWh";
                    unitFormat = "(EL)";
                }
                else if (point.Coordinate.QuaternaryValue.Equals(7) || point.Coordinate.QuaternaryValue.Equals(21) || point.Coordinate.QuaternaryValue.Equals(28))
                {
                    var qh = point.Context.Series.Name;
                    var timpattern = System.Text.RegularExpressions.Regex.Match(qh, @"\d.*"); // Remove format e.g.(:00 ) and (:01 ) from period.name
                    string timperiod;

                    // This check runs before the regex because a name starting with ":00" would
                    // also match the regex from its own zero and keep that prefix. Splitting on
                    // spaces keeps the second and third words, so ":00 a b c" yields "a b".
                    if (qh.StartsWith(":00"))
                    {
                        string[] values = qh.Split(' ');

                        timperiod = values[1] + " " + values[2];
                    }
                    else if (timpattern.Success)
                    {
                        timperiod = timpattern.Value;
                    }
                    else
                    {
                        timperiod = qh;
                    }

                    valueFormat = point.Coordinate.PrimaryValue.ToString("n1", System.Globalization.CultureInfo.GetCultureInfo("sv-SE")) + " kWh";
                    unitFormat = "(" + timperiod + ")";
                }
                else if (point.Coordinate.QuaternaryValue.Equals(10))
                {
                    // Code 10 is a price, so its suffix is öre instead of kWh.
                    valueFormat = point.Coordinate.PrimaryValue.ToString("n1", System.Globalization.CultureInfo.GetCultureInfo("sv-SE")) + " öre";
                    unitFormat = "(Timpris)";
                }
                else
                {
                    // Any other code gets a kWh value and an empty label.
                    valueFormat = point.Coordinate.PrimaryValue.ToString("n1", System.Globalization.CultureInfo.GetCultureInfo("sv-SE")) + " kWh";
                    unitFormat = "";
                }
            }

            // ClipMode.None on both labels keeps the text from being clipped.
            var valueLabel = new LabelVisual
            {
                Text = valueFormat,
                Paint = PrimaryValue,
                TextSize = 16,
                ClippingMode = LiveChartsCore.Measure.ClipMode.None,
                Padding = new Padding(4, 2, 0, 0),
                VerticalAlignment = Align.Start,
                HorizontalAlignment = Align.Start
            };

            var nameLabel = new LabelVisual
            {
                Text = unitFormat,
                Paint = _unitPaint,
                TextSize = 16,
                ClippingMode = LiveChartsCore.Measure.ClipMode.None,
                Padding = new Padding(4, 2, 0, 0),
                VerticalAlignment = Align.Start,
                HorizontalAlignment = Align.Start
            };

            // Stacks the miniature, then the value, then the label vertically. This column becomes
            // one child of the horizontal panel.
            var line = new StackPanel<RectangleGeometry, SkiaSharpDrawingContext>
            {
                VerticalAlignment = Align.End,
                HorizontalAlignment = Align.End,
                Orientation = ContainerOrientation.Vertical,
                Children = { helloVisual, valueLabel, nameLabel }
            };

            _stackPanel?.Children.Add(line);
        }

        // The panel is placed at the chart origin on every call, then added to the chart.
        _stackPanel.X = 0;
        _stackPanel.Y = 0;
        chart.AddVisual(_stackPanel);
    }

    /// <inheritdoc cref="IChartTooltip{TDrawingContext}.Hide(Chart{SkiaSharpDrawingContext})"/>
    public void Hide(Chart<SkiaSharpDrawingContext> chart)
    {
        if (chart is null || _stackPanel is null)
        {
            return;
        }
    }

}
