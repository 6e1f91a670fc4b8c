/*
 * Base of the Skia charts: the bindable settings, the frame and chart rectangles, the value scale,
 * the x position of each item slot, the axis labels and the slider state that LineChart draws with.
 * Item i of a series fills the slot that starts at chart.Left + i * item width; a missing value
 * gets y = -1, which the drawing code skips.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using ObveDex.Core;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

namespace ObveDex.Maui.Controls.Charts;

public abstract class BaseChart : SKCanvasView
{
    const float LabelTextSize = 28f;

    public static readonly BindableProperty ChartEntriesProperty = BindableProperty.Create(nameof(ChartEntries), typeof(ObservableCollection<ChartItem>), typeof(BaseChart), null, propertyChanged: Redraw);
    public static readonly BindableProperty SelectedValuesCommandProperty = BindableProperty.Create(nameof(SelectedValuesCommand), typeof(ICommand), typeof(BaseChart));
    public static readonly BindableProperty SelectedTagProperty = BindableProperty.Create(nameof(SelectedTag), typeof(string), typeof(BaseChart), null, propertyChanged: Redraw);
    public static readonly BindableProperty HasBackgroundProperty = BindableProperty.Create(nameof(HasBackground), typeof(bool), typeof(BaseChart), false, propertyChanged: Redraw);
    public static readonly BindableProperty ChartBackgroundColorProperty = BindableProperty.Create(nameof(ChartBackgroundColor), typeof(Color), typeof(BaseChart), Colors.WhiteSmoke, propertyChanged: Redraw);
    public static readonly BindableProperty IsSliderVisibleProperty = BindableProperty.Create(nameof(IsSliderVisible), typeof(bool), typeof(BaseChart), true, propertyChanged: Redraw);
    public static readonly BindableProperty SliderWidthProperty = BindableProperty.Create(nameof(SliderWidth), typeof(float), typeof(BaseChart), 6f, propertyChanged: Redraw);
    public static readonly BindableProperty SliderPointSizeProperty = BindableProperty.Create(nameof(SliderPointSize), typeof(float), typeof(BaseChart), 10f, propertyChanged: Redraw);
    public static readonly BindableProperty FrameWidthProperty = BindableProperty.Create(nameof(FrameWidth), typeof(float), typeof(BaseChart), 2f, propertyChanged: Redraw);
    public static readonly BindableProperty StrokeDashFirstProperty = BindableProperty.Create(nameof(StrokeDashFirst), typeof(float), typeof(BaseChart), 10f, propertyChanged: Redraw);
    public static readonly BindableProperty StrokeDashSecondProperty = BindableProperty.Create(nameof(StrokeDashSecond), typeof(float), typeof(BaseChart), 10f, propertyChanged: Redraw);
    public static readonly BindableProperty StrokeDashPhaseProperty = BindableProperty.Create(nameof(StrokeDashPhase), typeof(float), typeof(BaseChart), 0f, propertyChanged: Redraw);

    public ObservableCollection<ChartItem> ChartEntries { get => (ObservableCollection<ChartItem>)GetValue(ChartEntriesProperty); set => SetValue(ChartEntriesProperty, value); }
    public ICommand SelectedValuesCommand { get => (ICommand)GetValue(SelectedValuesCommandProperty); set => SetValue(SelectedValuesCommandProperty, value); }
    public string SelectedTag { get => (string)GetValue(SelectedTagProperty); set => SetValue(SelectedTagProperty, value); }
    public bool HasBackground { get => (bool)GetValue(HasBackgroundProperty); set => SetValue(HasBackgroundProperty, value); }
    public Color ChartBackgroundColor { get => (Color)GetValue(ChartBackgroundColorProperty); set => SetValue(ChartBackgroundColorProperty, value); }
    public bool IsSliderVisible { get => (bool)GetValue(IsSliderVisibleProperty); set => SetValue(IsSliderVisibleProperty, value); }
    public float SliderWidth { get => (float)GetValue(SliderWidthProperty); set => SetValue(SliderWidthProperty, value); }
    public float SliderPointSize { get => (float)GetValue(SliderPointSizeProperty); set => SetValue(SliderPointSizeProperty, value); }
    public float FrameWidth { get => (float)GetValue(FrameWidthProperty); set => SetValue(FrameWidthProperty, value); }
    public float StrokeDashFirst { get => (float)GetValue(StrokeDashFirstProperty); set => SetValue(StrokeDashFirstProperty, value); }
    public float StrokeDashSecond { get => (float)GetValue(StrokeDashSecondProperty); set => SetValue(StrokeDashSecondProperty, value); }
    public float StrokeDashPhase { get => (float)GetValue(StrokeDashPhaseProperty); set => SetValue(StrokeDashPhaseProperty, value); }

    /// <summary>Where the slider stands, in canvas pixels.</summary>
    public SKPoint TouchedPoint { get; set; }

    /// <summary>False until the first paint with entries has placed the slider.</summary>
    public bool IsInitialized { get; set; }

    /// <summary>The item under the slider at the last paint.</summary>
    public ChartValueItem CurrentChartItem { get; private set; }

    /// <summary>The tag of each item slot with the x where the slot starts.</summary>
    public List<Tuple<object, float>> ChartValueItemsXPoints { get; private set; } = new();

    /// <summary>The number of slots: the item count of the longest visible series.</summary>
    public int MaxItems => ChartEntries?.Where(x => x.IsVisible).Select(x => x.Items?.Count ?? 0).DefaultIfEmpty(0).Max() ?? 0;

    static void Redraw(BindableObject bindable, object oldValue, object newValue) => ((BaseChart)bindable).InvalidateSurface();

    /// <summary>The drawing area: the canvas less room for the value labels on the left and the item labels below.</summary>
    protected SKRect CreateFrame(SKImageInfo info) => new(LabelTextSize * 3, LabelTextSize, info.Width - LabelTextSize / 2, info.Height - LabelTextSize * 2);

    /// <summary>The plot area: the frame less a tenth of its height on top, so the highest value stays below the edge.</summary>
    protected SKRect CreateChart(SKRect frame) => new(frame.Left, frame.Top + frame.Height / 10, frame.Right, frame.Bottom);

    /// <summary>The lowest and highest value of the visible series; the scale always holds zero.</summary>
    protected (float Min, float Max) GetValueRange()
    {
        var values = ChartEntries?.Where(x => x.IsVisible).SelectMany(x => x.Items).Where(x => !x.MissingValue).Select(x => x.Value).ToList() ?? new List<float>();
        var min = Math.Min(0, values.DefaultIfEmpty(0).Min());
        var max = Math.Max(0, values.DefaultIfEmpty(0).Max());
        return (min, max > min ? max : min + 1);
    }

    protected SKPoint[] CalculatePoints(IList<ChartValueItem> items, SKRect frame, SKRect chart)
    {
        var itemWidth = frame.GetItemWidth(MaxItems);
        var (min, max) = GetValueRange();
        var points = new List<SKPoint>();
        for (var i = 0; i < items.Count; i++)
        {
            var x = chart.Left + i * itemWidth;
            items[i].Point = items[i].MissingValue ? new SKPoint(x, -1) : new SKPoint(x, chart.Bottom - (items[i].Value - min) / (max - min) * chart.Height);
            points.Add(items[i].Point);
        }

        // A closing point at the end of the last slot, so the last item's column is drawn too.
        if (points.Count > 0)
        {
            points.Add(new SKPoint(points[^1].X + itemWidth, points[^1].Y));
        }

        return points.ToArray();
    }

    protected void CalculateChartValuesXPoints(SKRect chart)
    {
        var itemWidth = chart.GetItemWidth(MaxItems);
        var longest = ChartEntries.Where(x => x.IsVisible).OrderByDescending(x => x.Items.Count).FirstOrDefault();
        ChartValueItemsXPoints = longest?.Items.Select((item, i) => Tuple.Create(item.Tag ?? item.Label, chart.Left + i * itemWidth)).ToList() ?? new();
    }

    protected void DrawFrame(SKCanvas canvas, SKRect frame)
    {
        using var paint = new SKPaint { IsAntialias = true, Style = SKPaintStyle.Stroke, StrokeWidth = FrameWidth, Color = SKColors.Gray };
        canvas.DrawLine(frame.Left, frame.Bottom, frame.Right, frame.Bottom, paint);
    }

    /// <summary>Thin lines across the plot at a quarter, half and three quarters of the frame's height.</summary>
    protected void DrawInnerFrame(SKCanvas canvas, SKRect frame)
    {
        using var paint = new SKPaint { IsAntialias = true, Style = SKPaintStyle.Stroke, StrokeWidth = 1, Color = SKColors.LightGray };
        for (var i = 1; i < 4; i++)
        {
            var y = frame.Top + frame.Height * i / 4;
            canvas.DrawLine(frame.Left, y, frame.Right, y, paint);
        }
    }

    /// <summary>The lowest, middle and highest value of the scale, left of the frame.</summary>
    protected void DrawVerticalLabels(SKCanvas canvas, SKRect frame, SKRect chart, bool isSpotChart)
    {
        var (min, max) = GetValueRange();
        using var paint = LabelPaint(SKColors.Gray);
        foreach (var value in new[] { min, (min + max) / 2, max })
        {
            var y = chart.Bottom - (value - min) / (max - min) * chart.Height;
            var text = value.ToReadableString(isSpotChart ? 0 : 1);
            canvas.DrawText(text, frame.Left - paint.MeasureText(text) - LabelTextSize / 4, y + LabelTextSize / 3, paint);
        }
    }

    /// <summary>The item labels under the frame; past twelve slots only every sixth, so they stay apart.</summary>
    protected void DrawHorizontalLabels(SKCanvas canvas, SKRect frame, SKRect chart, bool isSpotChart)
    {
        var longest = ChartEntries.Where(x => x.IsVisible).OrderByDescending(x => x.Items.Count).FirstOrDefault();
        if (longest is null) return;

        var itemWidth = frame.GetItemWidth(MaxItems);
        var step = longest.Items.Count > 12 ? 6 : 1;
        using var paint = LabelPaint(SKColors.Gray);
        for (var i = 0; i < longest.Items.Count; i += step)
        {
            var label = longest.Items[i].Label ?? string.Empty;
            canvas.DrawText(label, chart.Left + i * itemWidth + (itemWidth - paint.MeasureText(label)) / 2, frame.Bottom + LabelTextSize * 1.5f, paint);
        }
    }

    /// <summary>The label of the item under the slider, in black under its slot; it becomes CurrentChartItem.</summary>
    protected void DrawHorizontalLabel(ChartValueItem chartValueItem, SKCanvas canvas, SKRect frame, SKRect chart, bool isSpotChart)
    {
        CurrentChartItem = chartValueItem;
        if (chartValueItem?.Label is null) return;

        using var paint = LabelPaint(SKColors.Black);
        paint.FakeBoldText = true;
        var x = chartValueItem.Point.X + (frame.GetItemWidth(MaxItems) - paint.MeasureText(chartValueItem.Label)) / 2;
        canvas.DrawText(chartValueItem.Label, Math.Max(frame.Left, x), frame.Bottom + LabelTextSize * 1.5f, paint);
    }

    static SKPaint LabelPaint(SKColor color) => new() { IsAntialias = true, Color = color, TextSize = LabelTextSize, Typeface = FontTypeService.GetSKSansRegularFontFamily() };
}
