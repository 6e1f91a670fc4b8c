/*
 * Draws a SkiaSharp chart of stepped, coloured columns for one or more series, with a vertical
 * slider that marks a selected X position and reports the values under it. Touch events move
 * TouchedPoint and request a redraw; on release the point snaps beside the nearest item's X. Each
 * PaintSurface pass rebuilds the frame and chart rectangles and picks the slider position from the
 * selected tag or a default. It then draws the series, slider and labels, and executes
 * SelectedValuesCommand with the items found at the slider X. The frame and chart fields keep the
 * last painted rectangles so that MoveSliderToTag and CalculateYPositionForHour can use them
 * outside a paint pass.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using CommunityToolkit.Maui;
using MvvmHelpers;
using ObveDex.Core;
using ObveDex.Maui.Helpers;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
namespace ObveDex.Maui.Controls.Charts;

public class LineChart : BaseChart
{
    /// <summary>
    /// Stored by SetDrawingParameters only in passes that have a visible entry; until then it is
    /// the default all-zero rectangle, so item widths taken from it are meaningless.
    /// </summary>
    SKRect frame;
    SKRect chart;
    LineMode lineMode;
    float snapSensitivity;
    /// <summary>
    /// True while a finger is down; while it is set, the paint pass keeps TouchedPoint where the
    /// touch put it instead of snapping it to the selected tag.
    /// </summary>
    bool isTouching;
    bool firstTimePositionIsSet;
    bool isSpotChart;

    /// <summary>
    /// Touch events reach LineChart_Touch only with EnableTouchEvents set; both handlers stay
    /// attached for the life of the control.
    /// </summary>
    public LineChart()
    {
        EnableTouchEvents = true;
        PaintSurface += LineChart_PaintSurface;
        Touch += LineChart_Touch;
    }

    /// <summary>
    /// Chooses how the slider Y is interpolated between items: straight or spline, both via
    /// ChartCalculator; setting the current value raises no notification.
    /// </summary>
    public LineMode LineMode
    {
        get => lineMode;
        set
        {
            if (lineMode == value) return;
            lineMode = value;
            OnPropertyChanged();
        }
    }

    public float SnapSensitivity
    {
        get => snapSensitivity;
        set
        {
            if (snapSensitivity == value) return;
            snapSensitivity = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Changes the default selected tag on first paint, the dash colouring, the label drawing and
    /// the spline slider point colour.
    /// </summary>
    public bool IsSpotChart
    {
        get => isSpotChart;
        set
        {
            if (isSpotChart == value) return;
            isSpotChart = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// While pressed or moving, TouchedPoint follows the finger exactly. On exit, release or cancel
    /// it scans every item of every series for the X nearest the finger and offsets it half an item
    /// width toward the finger. Example: item at X 100, item width 20, finger at X 95 gives X 90;
    /// finger at X 105 gives X 110.
    /// </summary>
    private void LineChart_Touch(object sender, SKTouchEventArgs e)
    {
        // Events from anything but an SKCanvasView are left unhandled and cause no redraw.
        if (sender is not SKCanvasView canvasView) return;

        isTouching = true;
        //First check if is up or canceled
        if (e.ActionType is SKTouchAction.Exited or SKTouchAction.Released or SKTouchAction.Cancelled)
        {
            isTouching = false;
            // Starting at float.MaxValue makes the first item always win; the strict comparison
            // keeps the earliest item on ties.
            var distance = float.MaxValue;

            // With no entries the method returns before marking the event handled or redrawing,
            // but isTouching has already been cleared.
            if (ChartEntries is null) return;

            var options = ChartEntries.SelectMany(x => x.Items).ToList();
            //search nearest point
            foreach (var item in options)
            {
                // Both points have Y 0, so this is the absolute X difference; vertical distance is
                // ignored.
                var d = SKPoint.Distance(new SKPoint(e.Location.X, 0), new SKPoint(item.Point.X, 0));
                if (d < distance)
                {
                    distance = d;

                    //Check if after touch action item X in before or after location X and subtract half of item width if before
                    var itemWidth = frame.GetItemWidth(MaxItems);
                    var p = item.Point;
                    if (e.Location.X < p.X)
                    {
                        p.X -= itemWidth / 2.0f;
                        TouchedPoint = p;
                    }
                    else
                    {
                        p.X += itemWidth / 2.0f;
                        TouchedPoint = p;
                    }

                    TouchedPoint = p;
                }
            }
        }
        else
        {
            TouchedPoint = e.Location;
        }

        // Marking the event handled keeps SkiaSharp delivering the rest of the gesture to this
        // view.
        e.Handled = true;
        canvasView.InvalidateSurface();
    }

    /// <summary>
    /// Detaches the redraw handler from the old collection before ChartEntries is replaced, so the
    /// old collection no longer invalidates this chart.
    /// </summary>
    protected override void OnPropertyChanging([CallerMemberName] string? propertyName = null)
    {
        base.OnPropertyChanging(propertyName);

        if (propertyName == ChartEntriesProperty.PropertyName && ChartEntries is not null)
            ChartEntries.CollectionChanged -= Collection_CollectionChanged;
    }

    protected override void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        if (propertyName == ChartEntriesProperty.PropertyName)
        {
            if (ChartEntries is not null)
            {
                // Removing before adding leaves exactly one subscription even if this notification
                // fires again for the same collection.
                ChartEntries.CollectionChanged -= Collection_CollectionChanged;
                ChartEntries.CollectionChanged += Collection_CollectionChanged;
            }
        }
    }

    /// <summary>
    /// Any add, remove or reset in the entries collection requests a repaint.
    /// </summary>
    void Collection_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        InvalidateSurface();
    }

    void LineChart_PaintSurface(object? sender, SKPaintSurfaceEventArgs e)
    {
        // With no entries, the pass returns before clearing the canvas and without setting
        // IsInitialized.
        if (ChartEntries is null || !ChartEntries.Any())
            return;
        
        SKImageInfo info = e.Info;
        SKCanvas canvas = e.Surface.Canvas;

        canvas.Clear();

        // These locals shadow the fields; the fields are only updated later by
        // SetDrawingParameters.
        var frame = CreateFrame(info);
        var chart = CreateChart(frame);
        // Fallbacks below change only this copy, never the SelectedTag property itself.
        var internalSelectedTag = SelectedTag;
        
        // On the first pass the slider starts at the frame's horizontal middle and any SelectedTag
        // is ignored, so the default-selection branch below runs instead.
        if (!IsInitialized)
        {
            TouchedPoint = new SKPoint(frame.MidX, 0);
            internalSelectedTag = string.Empty;
            firstTimePositionIsSet = true;
        }

        //The outer scale info
        DrawVerticalLabels(canvas, frame, chart, IsSpotChart);

        // With no visible entry only the inner frame and frame are drawn, and no command is
        // executed.
        if (ChartEntries.Any(x => x.IsVisible))
        {
            // Must run before anything that reads ChartValueItemsXPoints, such as the striped
            // background and the tag lookups below.
            CalculateChartValuesXPoints(chart);

            DrawInnerFrame(canvas, frame);
            DrawBackground(canvas, frame);
            DrawFrame(canvas, frame);
            SetDrawingParameters(frame, chart);



            IList<ChartValueItemParam>? result;

            // After the first pass, when a tag is selected and no finger is down, the slider is
            // snapped to that tag's X point; a tag with no X point puts it at the frame middle.
            if (!string.IsNullOrEmpty(internalSelectedTag) && !isTouching && IsInitialized)
            {
                if (ChartValueItemsXPoints.Any(x => x.Item1.ToString() == internalSelectedTag))
                {
                    if (!firstTimePositionIsSet)
                    {
                        if (ChartEntries?.SelectMany(x => x.Items).Where(x => x.Tag?.ToString() == internalSelectedTag) is { } available && available.All(x => x.MissingValue))
                        {
                            internalSelectedTag = ChartEntries?.SelectMany(x => x.Items).LastOrDefault(x => !x.MissingValue)?.Tag?.ToString() ?? internalSelectedTag;
                        }
                    }

                    //Center point from active item
                    var selectedTouchPointX = ChartValueItemsXPoints.FirstOrDefault(x => x.Item1.ToString() == internalSelectedTag)?.Item2 ?? 0;

                    // Only X matters here; the slider and lookups read TouchedPoint.X.
                    TouchedPoint = new SKPoint(selectedTouchPointX, 0);
                }
                else
                {
                    TouchedPoint = new SKPoint(frame.MidX, 0);
                }

                firstTimePositionIsSet = true;
            }
            else if (string.IsNullOrEmpty(internalSelectedTag) && !isTouching && !IsInitialized)
            {
                if (IsSpotChart)
                {
                    internalSelectedTag = ChartValueItemsXPoints.FirstOrDefault().Item1.ToString();
                }
                else
                {
                    if (ChartValueItemsXPoints.Count == 12 && ChartEntries.Any(x => x.Items.Any(i => i.Date?.Year == DateTime.Now.Year)))
                    {
                        internalSelectedTag = ChartValueItemsXPoints.OrderByDescending(c => c.Item2)?.FirstOrDefault()?.Item1?.ToString();
                    }
                    else
                    {
                        internalSelectedTag = ChartValueItemsXPoints.OrderByDescending(c => c.Item2).FirstOrDefault(c => c.Item2 <= chart.GetInsideXValue(TouchedPoint.X))?.Item1?.ToString();
                    }
                }
                if (ChartValueItemsXPoints.Any(x => x.Item1.ToString() == internalSelectedTag))
                {
                    if (!firstTimePositionIsSet)
                    {
                        if (ChartEntries?.SelectMany(x => x.Items).Where(x => x.Tag?.ToString() == internalSelectedTag) is { } available && available.All(x => x.MissingValue))
                        {
                            internalSelectedTag = ChartEntries?.SelectMany(x => x.Items).LastOrDefault(x => !x.MissingValue)?.Tag?.ToString() ?? internalSelectedTag;
                        }
                    }

                    // The chosen tag's X becomes the slider position; an unmatched tag leaves it
                    // at the frame middle below.
                    var touchX = ChartValueItemsXPoints.FirstOrDefault(x => x.Item1.ToString() == internalSelectedTag)?.Item2 ?? 0f;
                    TouchedPoint = new SKPoint(touchX, 0);
                    firstTimePositionIsSet = true;
                }
                else
                {
                    TouchedPoint = new SKPoint(frame.MidX, 0);
                }
            }

            // Series with more items are drawn first, so shorter series paint on top of longer
            // ones.
            foreach (var item in ChartEntries.Where(x => x.IsVisible).OrderByDescending(x => x.Items.Count()))
            {
                DrawChart(item, canvas, CalculatePoints(item.Items, frame, chart));
            }
            // DrawSlider executes SelectedValuesCommand itself when the slider is visible; the
            // call below executes it again with items found at the same X.
            DrawSlider(canvas, frame, chart);

            DrawHorizontalLabels(canvas, frame, chart, IsSpotChart);


            // The items under the slider are found once and reused for the command, the bottom
            // label and the slider dots.
            result = ChartEntries.GetChartValueItemFromX(chart.GetInsideXValue(TouchedPoint.X), frame, frame.GetItemWidth(MaxItems));

            //Send the user action back
            SelectedValuesCommand?.Execute(new SelectedChartValueItemArgs
            {
                ChartValueItems = result?.Select(x => new SelectedValueItemParam(x.ChartValueItem, x.Parent)).ToList(),
                TouchedPoint = new SKPoint(chart.GetInsideXValue(TouchedPoint.X), TouchedPoint.Y)
            });

            DrawHorizontalLabel(result?.FirstOrDefault()?.ChartValueItem, canvas, frame, chart, IsSpotChart);

            //Paint Slider Point
            DrawSliderPoints(result, canvas, chart);
        }
        else
        {
            DrawInnerFrame(canvas, frame);
            DrawFrame(canvas, frame);
        }
        // Set after the first pass that had entries, so the first-pass defaults above run only
        // once.
        IsInitialized = true;
    }

    /// <summary>
    /// Uses the frame cached by the last paint and places the slider half an item width right of
    /// the tag's X point; an unknown tag centres it. Nothing is redrawn here, and on the next paint
    /// a non-empty SelectedTag overrides this position when no touch is active.
    /// </summary>
    public void MoveSliderToTag(string tag)
    {
        var itemWidth = frame.GetItemWidth(MaxItems);
        if (ChartValueItemsXPoints.Any(x => x.Item1.ToString() == tag))
        {
            var selectedTouchPointX = ChartValueItemsXPoints.FirstOrDefault(x => x.Item1.ToString() == tag)?.Item2 ?? 0;
            TouchedPoint = new SKPoint(selectedTouchPointX + (itemWidth / 2f), 0);
        }
        else
        {
            TouchedPoint = new SKPoint(frame.MidX, 0);
        }
    }

    /// <summary>
    /// Draws a stripe one item wide for every even-indexed X point, starting one item width right
    /// of that point. Example: item width 20 and point X 100 give a stripe from 120 to 140, kept
    /// only if 140 does not pass frame.Right plus FrameWidth after both sides are rounded with
    /// ToRounded(0).
    /// </summary>
    void DrawBackground(SKCanvas canvas, SKRect frame)
    {
        if (!HasBackground) return;

        using var paint = new SKPaint
        {
            IsAntialias = true,
            Color = ChartBackgroundColor.ToSKColor(),
            Style = SKPaintStyle.Fill
        };

        //Draw segmented background
        var lines = ChartValueItemsXPoints;
        var itemWidth = frame.GetItemWidth(MaxItems);

        for (var i = 0; i < lines.Count; i++)
        {
            if (i % 2 != 0) continue;
            var point = lines[i];
            var s = point.Item2;

            //Draw only inside the frame with offset end
            if ((s + itemWidth * 2).ToRounded(0) > (frame.Right + FrameWidth).ToRounded(0))
            {
                continue;
            }
            //Draw a rectangle
            canvas.DrawRect(s + itemWidth, frame.Top, itemWidth, frame.Height - FrameWidth, paint);
        }
    }

    /// <summary>
    /// Without dashes, the series is stroked once in dark green at width 2. With dashes, spot
    /// charts stroke a solid black pass and then a dashed pass in the item colour; other charts use
    /// the item colour for both passes. Each DrawChartElements call also repaints the columns,
    /// gradient, step lines and hour marker, so dashed series draw those twice.
    /// </summary>
    void DrawChart(ChartItem chartItem, SKCanvas canvas, SKPoint[] points)
    {
        if (points is null || !points.Any()) return;

        using var paint = new SKPaint
        {
            IsStroke = true,
            IsAntialias = true,
            Style = SKPaintStyle.Stroke,
            StrokeCap = SKStrokeCap.Round,
            Color = Colors.DarkGreen.ToSKColor(),
            StrokeWidth = 2
        };

        using var fillPaint = new SKPaint
        {
            IsStroke = false,
            IsAntialias = true,
            Style = SKPaintStyle.Fill,
            Color = chartItem.FillColor.ToSKColor()
        };

        if (chartItem.UseDashedEffect)
        {
            //Handles charts with bg coloring and line on or just background and dashed line
            if (IsSpotChart)
            {
                paint.Color = Colors.Black.ToSKColor();
                DrawChartElements(canvas, paint, points);

                paint.Color = chartItem.Color.ToSKColor();
                paint.PathEffect = SKPathEffect.CreateDash([StrokeDashFirst, StrokeDashSecond], StrokeDashPhase);
                DrawChartElements(canvas, paint, points);
            }
            else
            {
                paint.Color = chartItem.Color.ToSKColor();
                DrawChartElements(canvas, paint, points);

                paint.Color = chartItem.Color.ToSKColor();
                paint.PathEffect = SKPathEffect.CreateDash([StrokeDashFirst, StrokeDashSecond], StrokeDashPhase);
                DrawChartElements(canvas, paint, points);
            }
        }
        else
        {
            DrawChartElements(canvas, paint, points);
        }
    }

    void SetDrawingParameters(SKRect frame, SKRect chart)
    {
        this.frame = frame;
        this.chart = chart;
    }

    /// <summary>
    /// Order matters: the paths are seeded at the first point, and the columns extend the paths as
    /// they are drawn. The gradient then masks everything drawn so far, the coloured step lines and
    /// stroked path go on top unfaded, and the hour marker is last. A series whose points all have
    /// Y at or below -4 is skipped.
    /// </summary>
    void DrawChartElements(SKCanvas canvas, SKPaint paint, SKPoint[] points)
    {
        if (points is null || !points.Any(x => x.Y > -4)) return; // Exit if no valid points

        using var path = new SKPath();
        using var fillPath = new SKPath();

        var firstPoint = GetFirstPoint(points);
        var chartBarColors = GetChartBarColors();
        InitializePaths(path, fillPath, firstPoint, canvas);
        DrawColumns(canvas, points, path, fillPath, chartBarColors);
        DrawGradientEffect(canvas, fillPath);
        DrawGraphLine(canvas, points, chartBarColors);
        canvas.DrawPath(path, paint);
        DrawCurrentHourCircle(canvas, frame, chart, chartBarColors);
    }

	/// <summary>
	/// Leftmost point with Y above -1; if none qualifies, FirstOrDefault returns (0, 0).
	/// </summary>
	private SKPoint GetFirstPoint(SKPoint[] points)
    {
        return points.Where(x => x.Y > -1).OrderBy(x => x.X).FirstOrDefault();
    }

    /// <summary>
    /// Builds one opaque SKColor per item across all series from
    /// ColorGraphHelper.GetSpotPriceColors, which must return at least that many colours.
    /// Components from 0 to 1 are scaled and truncated, so 0.5 becomes 127.
    /// </summary>
    private List<SKColor> GetChartBarColors()
    {
        var chartvalueItems = ChartEntries.SelectMany(item => item.Items).ToList();
        List<Color> colors = ColorGraphHelper.GetSpotPriceColors(ChartEntries.ToList());
        List<SKColor> chartBarColors = new List<SKColor>();
        for (int i = 0; i < chartvalueItems.Count; i++)
        {
            var color = colors[i];
            SKColor chartBarColor = new SKColor((byte)(color.Red * 255), (byte)(color.Green * 255), (byte)(color.Blue * 255));
            chartBarColors.Add(chartBarColor);
        }
        return chartBarColors;
    }

    /// <summary>
    /// The fill path starts at the canvas clip height under the first point and rises to it, so the
    /// closed fill reaches down to the bottom.
    /// </summary>
    private void InitializePaths(SKPath path, SKPath fillPath, SKPoint firstPoint, SKCanvas canvas)
    {
        path.MoveTo(firstPoint);
        fillPath.MoveTo(firstPoint.X, canvas.LocalClipBounds.Height);
        fillPath.LineTo(firstPoint);
    }

    /// <summary>
    /// Each pair of consecutive points adds a step to both paths: a horizontal run at p1.Y to p2.X,
    /// then a vertical run to p2. A bar from p1.X to p2.X fills down to the clip bottom. Example:
    /// p1 (10, 50), p2 (30, 80) adds (30, 50) and (30, 80), with a bar from X 10 to 30 and from Y
    /// 50 down. Pairs with a negative Y are skipped, so the next drawn step bridges the gap.
    /// </summary>
    private void DrawColumns(SKCanvas canvas, SKPoint[] points, SKPath path, SKPath fillPath, List<SKColor> chartBarColors)
    {
        for (var i = 0; i < points.Length - 1; i++)
        {
            var p1 = points[i];
            var p2 = points[i + 1];

            if (p1.Y < 0 || p2.Y < 0) continue;

            path.LineTo(p2.X, p1.Y);
            path.LineTo(p2);
            fillPath.LineTo(p2.X, p1.Y);
            fillPath.LineTo(p2);

            // The colour index wraps by modulo when a series has more points than there are
            // colours.
            var color = chartBarColors[i % chartBarColors.Count];

            using var barPaint = new SKPaint
            {
                Color = color,
                Style = SKPaintStyle.Fill
            };
            var barRect = new SKRect(
                p1.X,
                p1.Y,
                p2.X,
                canvas.LocalClipBounds.Bottom
            );
            canvas.DrawRect(barRect, barPaint);
        }

        // Drops to the clip height under the last point so that Close seals the area along the
        // bottom.
        fillPath.LineTo(points[points.Length - 1].X, canvas.LocalClipBounds.Height);
        fillPath.Close();
    }

    /// <summary>
    /// DstIn keeps whatever is already on the canvas inside fillPath.Bounds in proportion to the
    /// gradient alpha. It is kept fully at the top of the fill shape, fades to nothing at 85% of
    /// the way down to the clip height, and is cleared below that; Decal also clears content
    /// outside the gradient span.
    /// </summary>
    private void DrawGradientEffect(SKCanvas canvas, SKPath fillPath)
    {
        SKRect pathBounds = fillPath.TightBounds;
        float startY = pathBounds.Top;
        var colors = new[] { SKColors.Black.WithAlpha(255), SKColors.Black.WithAlpha(0) }; // Adjust colors for desired gradient
        var shader = SKShader.CreateLinearGradient(
            new SKPoint(0, startY),
            new SKPoint(0, canvas.LocalClipBounds.Height),
            colors,
            new float[] { 0f, 0.85f },
            SKShaderTileMode.Decal);

        using var gradientPaint = new SKPaint
        {
            Shader = shader,
            BlendMode = SKBlendMode.DstIn
        };
        canvas.DrawRect(fillPath.Bounds, gradientPaint);
    }

    /// <summary>
    /// Draws 4-pixel step edges at 80% brightness over the columns. The vertical edge uses the next
    /// bar's colour when the step rises (smaller Y is higher on screen), otherwise the current
    /// bar's colour, so it takes the colour of the taller bar.
    /// </summary>
    private void DrawGraphLine(SKCanvas canvas, SKPoint[] points, List<SKColor> chartBarColors)
    {
        for (var i = 0; i < points.Length - 1; i++)
        {
            var p1 = points[i];
            var p2 = points[i + 1];

            if (p1.Y < 0 || p2.Y < 0) continue;

            //First horizontal line - Darker.
            var line1Color = chartBarColors[i % chartBarColors.Count];
            using (var linePaint = new SKPaint
            {
                Color = DarkenColor(line1Color, 0.8f),
                Style = SKPaintStyle.Stroke,
                StrokeWidth = 4
            })
            {
                canvas.DrawLine(p1.X, p1.Y, p2.X, p1.Y, linePaint);
            }

            //Seccond vertical line - Darker.
            var line2Color = p2.Y < p1.Y ? chartBarColors[(i + 1) % chartBarColors.Count] : chartBarColors[i % chartBarColors.Count];
            using (var linePaint = new SKPaint
            {
                Color = DarkenColor(line2Color, 0.8f),
                Style = SKPaintStyle.Stroke,
                StrokeWidth = 4
            })
            {
                canvas.DrawLine(p2.X, p1.Y, p2.X, p2.Y, linePaint);
            }
        }
    }

    /// <summary>
    /// Scales RGB and keeps alpha; with factor 0.8 a component of 200 becomes 160.
    /// </summary>
    public SKColor DarkenColor(SKColor color, float factor)
    {
        return new SKColor(
            (byte)(color.Red * factor),
            (byte)(color.Green * factor),
            (byte)(color.Blue * factor),
            color.Alpha
        );
    }

    /// <summary>
    /// Draws a vertical bar at the slider's inside X, from the chart bottom up to the series value
    /// there, and executes SelectedValuesCommand with the items found at that X.
    /// </summary>
    void DrawSlider(SKCanvas canvas, SKRect frame, SKRect chart)
    {
        if (!IsSliderVisible) return;

        //Not the best way to get the exact points relative to the chart - More like a good looking estimate
        var xValue = chart.GetInsideXValue(TouchedPoint.X);

        // Define start and end points for the horizontal gradient
        SKPoint startPoint = new SKPoint(0, 100);
        // The shader uses absolute canvas X: the disabled colour at X 0 blends into light gray by
        // X 60 (30% of 200). Clamp keeps everything right of X 60 light gray.
        SKPoint endPoint = new SKPoint(200, 100);

        // Define the gradient colors and positions
        SKColor borderColor = ApplicationExtension.DisabledColor(Microsoft.Maui.Controls.Application.Current).ToSKColor();

        SKColor[] colors = { borderColor, SKColors.LightGray };
        float[] colorPositions = { 0.0f, 0.3f };

        // Create the horizontal gradient shader
        SKShader gradientShader = SKShader.CreateLinearGradient(startPoint, endPoint, colors, colorPositions, SKShaderTileMode.Clamp);



        //Because the highest value point can be negative
        var realChartBottom = chart.Bottom;

        //Slider point always on the data value item point, extra points between, visible only covered by slider location[X] point
        var result = ChartEntries.GetChartValueItemFromX(xValue, frame, frame.GetItemWidth(MaxItems));

        // One Y per found item, interpolated between the item and the next one at the slider X.
        List<float> yList = result
            .Select(item => LineMode == LineMode.Straight
            ? ChartCalculator.CalculateYPositionForStraight(item.ChartValueItem, item.NextChartValueItem, xValue)
            : ChartCalculator.CalculateYPositionForSpline(item.ChartValueItem, item.NextChartValueItem, xValue).Y)
            .ToList();

        // The largest Y is the lowest value on screen, because canvas Y grows downward. With no
        // items the bar has zero length at the chart bottom.
        float resultValue = yList.Any() ? yList.Max() : chart.Bottom; // Default value if the list is empty

        //Draw a Line from the X/Y axis to the chart data point start
        using (var paint = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            Color = SKColors.Gray.WithAlpha(168),
            StrokeCap = SKStrokeCap.Square,
            Shader = gradientShader,
            StrokeWidth = SliderWidth
        })
        {
            if (!IsSpotChart)
            {
                canvas.DrawLine(xValue, realChartBottom, xValue, resultValue, paint);
            }
            else
            {
                canvas.DrawLine(xValue, realChartBottom, xValue, resultValue, paint);
            }
        }

        //Send the user action back

        SelectedValuesCommand?.Execute(new SelectedChartValueItemArgs
        {
            ChartValueItems = result?.Select(x => new SelectedValueItemParam(x.ChartValueItem, x.Parent)).ToList(),
            TouchedPoint = new SKPoint(xValue, TouchedPoint.Y)
        });
    }


    /// <summary>
    /// Straight mode draws three circles at the interpolated value: a radius 30 glow, a radius 20
    /// white ring and a radius 14 dot in the indicator colour for that value. Spline mode draws at
    /// the spline point, in the widget green or red colours.
    /// </summary>
    void DrawSliderPoints(IList<ChartValueItemParam>? valueItems, SKCanvas canvas, SKRect chart)
    {
        if (valueItems is null || !valueItems.Any()) return;

        var xValue = chart.GetInsideXValue(TouchedPoint.X);

        using var paint = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            StrokeWidth = SliderPointSize
        };

        foreach (var item in valueItems)
        {
            if (LineMode == LineMode.Straight)
            {
                var resultValue = ChartCalculator.CalculateYPositionForStraight(item.ChartValueItem, item.NextChartValueItem, xValue);
                SKPoint center = new SKPoint(xValue, resultValue);
                // The gradient spreads over radius 38 but the glow circle is radius 30, so its
                // edge stops at about 30/38 of the way toward alpha 32.
                float radius = 38f;

                Color color = ColorGraphHelper.GetIndicatorColor(ChartEntries?.ToList(), item.ChartValueItem.Value);
                SKColor startColor = new SKColor(
                (byte)(color.Red * 255),    // Red
                (byte)(color.Green * 255),  // Green
                (byte)(color.Blue * 255),    // Blue
                 (byte)(color.Alpha * 255)   // Alpha (center opacity)
                );
                SKColor endColor = new SKColor(startColor.Red, startColor.Green, startColor.Blue, 32);

                SKColor[] colors = { startColor, endColor };
                float[] colorPositions = { 0.0f, 1.0f };
                var shader = SKShader.CreateRadialGradient(
                    center,
                    radius,
                    colors,
                    colorPositions,
                    SKShaderTileMode.Clamp);

                paint.Shader = shader;
                canvas.DrawCircle(xValue, resultValue, 30, paint);
                // The shader must be cleared, or the white circle would be painted with the
                // gradient instead of the solid colour.
                paint.Shader = null;
                paint.Color = SKColors.White;
                canvas.DrawCircle(xValue, resultValue, 20, paint);

                Color colorForChart = ColorGraphHelper.GetIndicatorColor(ChartEntries?.ToList(), item.ChartValueItem.Value);
                var colorForChartSkColor = new SKColor(
                                            (byte)(colorForChart.Red * 255),    // Red
                                            (byte)(colorForChart.Green * 255),  // Green
                                            (byte)(colorForChart.Blue * 255),    // Blue
                                             (byte)(colorForChart.Alpha * 255)   // Alpha (center opacity)
                                            );
                paint.Color = colorForChartSkColor;
                canvas.DrawCircle(xValue, resultValue, 14, paint);
            }
            else if (LineMode == LineMode.Spline)
            {
                var resultValue = ChartCalculator.CalculateYPositionForSpline(item.ChartValueItem, item.NextChartValueItem, xValue);
                canvas.DrawCircle(resultValue.X, resultValue.Y, SliderPointSize, paint);

                if (IsSpotChart)
                {
                    paint.Color = ApplicationExtension.WidgetGreenColor(Microsoft.Maui.Controls.Application.Current).ToSKColor();
                }
                else
                {
                    paint.Color = SKColors.Red;
                }
                // Same radius as the circle above, so this colour covers it; a radius 15
                // widget-green circle follows on top.
                canvas.DrawCircle(resultValue.X, resultValue.Y, SliderPointSize, paint);

                paint.Color = ApplicationExtension.WidgetGreenColor(Microsoft.Maui.Controls.Application.Current).ToSKColor();
                canvas.DrawCircle(resultValue.X, resultValue.Y, 15, paint);
            }
        }
    }

    /// <summary>
    /// Marks the current local hour on the series with a white 2-pixel ring of radius 12 around a
    /// radius 10 dot in that hour's bar colour; the colour index wraps with modulo.
    /// </summary>
    void DrawCurrentHourCircle(SKCanvas canvas, SKRect frame, SKRect chart, List<SKColor> chartBarColors)
    {
        int currentHour = DateTime.Now.Hour;
        float xPos = CalculateXPositionForHour(currentHour, frame, chart);
        float yPos = CalculateYPositionForHour(currentHour);

        // Add index to check for out of bounds exceptions
        int colorIndex = currentHour % chartBarColors.Count;

        // Fetch the color from the chartBarColors list based on the current hour
        SKColor chartbarColor = chartBarColors[colorIndex];

        // Draw the stroke circle
        using (var strokePaint = new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            Color = SKColors.White, // White stroke
            StrokeWidth = 2,
            IsAntialias = true
        })
        {
            canvas.DrawCircle(xPos, yPos, 12, strokePaint); // Outer circle for the stroke
        }

        // Draw the filled circle with the color from the chartBarColors list
        using (var fillPaint = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            Color = chartbarColor,
            IsAntialias = true
        })
        {
            canvas.DrawCircle(xPos, yPos, 10, fillPaint); // Inner circle for the color
        }
    }

    /// <summary>
    /// Centre of hour slot h: chart.Left + h × itemWidth + itemWidth / 2. Example: left 40, width
    /// 20, hour 14 gives 40 + 280 + 10 = 330.
    /// </summary>
    private float CalculateXPositionForHour(int hour, SKRect frame, SKRect chart)
    {
        var itemWidth = frame.GetItemWidth(MaxItems);
        return chart.Left + (hour * itemWidth) + (itemWidth / 2);
    }

    /// <summary>
    /// Takes the first item in any series whose Date has this hour, whatever the day; with none it
    /// falls back to the cached chart bottom.
    /// </summary>
    private float CalculateYPositionForHour(int hour)
    {
        var item = ChartEntries.SelectMany(x => x.Items).FirstOrDefault(item => item.Date?.Hour == hour);
        if(item is null)
        {
            return chart.Bottom;
        }
        return item.Point.Y;
    }
}
