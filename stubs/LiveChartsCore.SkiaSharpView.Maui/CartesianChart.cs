// Stands in for LiveChartsCore.SkiaSharpView.Maui's CartesianChart: holds the series, axes, paints and
// tooltip settings the app binds, and runs the pointer commands when the chart is pressed, moved over
// or released; no chart is drawn.
using System.Windows.Input;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.Measure;

namespace LiveChartsCore.SkiaSharpView.Maui;

public class CartesianChart : ContentView
{
    public static readonly BindableProperty SeriesProperty = Create<IEnumerable<ISeries>>(nameof(Series));
    public static readonly BindableProperty XAxesProperty = Create<IEnumerable<ICartesianAxis>>(nameof(XAxes));
    public static readonly BindableProperty YAxesProperty = Create<IEnumerable<ICartesianAxis>>(nameof(YAxes));
    public static readonly BindableProperty LegendTextPaintProperty = Create<object>(nameof(LegendTextPaint));
    public static readonly BindableProperty LegendBackgroundPaintProperty = Create<object>(nameof(LegendBackgroundPaint));
    public static readonly BindableProperty TooltipTextPaintProperty = Create<object>(nameof(TooltipTextPaint));
    public static readonly BindableProperty TooltipBackgroundPaintProperty = Create<object>(nameof(TooltipBackgroundPaint));
    public static readonly BindableProperty TooltipPositionProperty = Create<TooltipPosition>(nameof(TooltipPosition));
    public static readonly BindableProperty DrawMarginFrameProperty = Create<object>(nameof(DrawMarginFrame));
    public static readonly BindableProperty PointerPressedCommandProperty = Create<ICommand>(nameof(PointerPressedCommand));
    public static readonly BindableProperty PointerMoveCommandProperty = Create<ICommand>(nameof(PointerMoveCommand));
    public static readonly BindableProperty PointerReleasedCommandProperty = Create<ICommand>(nameof(PointerReleasedCommand));

    static BindableProperty Create<T>(string name) => BindableProperty.Create(name, typeof(T), typeof(CartesianChart));

    public IEnumerable<ISeries> Series { get => (IEnumerable<ISeries>)GetValue(SeriesProperty); set => SetValue(SeriesProperty, value); }
    public IEnumerable<ICartesianAxis> XAxes { get => (IEnumerable<ICartesianAxis>)GetValue(XAxesProperty); set => SetValue(XAxesProperty, value); }
    public IEnumerable<ICartesianAxis> YAxes { get => (IEnumerable<ICartesianAxis>)GetValue(YAxesProperty); set => SetValue(YAxesProperty, value); }
    public object LegendTextPaint { get => GetValue(LegendTextPaintProperty); set => SetValue(LegendTextPaintProperty, value); }
    public object LegendBackgroundPaint { get => GetValue(LegendBackgroundPaintProperty); set => SetValue(LegendBackgroundPaintProperty, value); }
    public object TooltipTextPaint { get => GetValue(TooltipTextPaintProperty); set => SetValue(TooltipTextPaintProperty, value); }
    public object TooltipBackgroundPaint { get => GetValue(TooltipBackgroundPaintProperty); set => SetValue(TooltipBackgroundPaintProperty, value); }
    public TooltipPosition TooltipPosition { get => (TooltipPosition)GetValue(TooltipPositionProperty); set => SetValue(TooltipPositionProperty, value); }
    public object DrawMarginFrame { get => GetValue(DrawMarginFrameProperty); set => SetValue(DrawMarginFrameProperty, value); }
    public ICommand PointerPressedCommand { get => (ICommand)GetValue(PointerPressedCommandProperty); set => SetValue(PointerPressedCommandProperty, value); }
    public ICommand PointerMoveCommand { get => (ICommand)GetValue(PointerMoveCommandProperty); set => SetValue(PointerMoveCommandProperty, value); }
    public ICommand PointerReleasedCommand { get => (ICommand)GetValue(PointerReleasedCommandProperty); set => SetValue(PointerReleasedCommandProperty, value); }

    // Called with each pointer event on the chart, as the platform view would.
    public void OnPointer(string action)
    {
        // Any action other than pressed or moved, including an unknown or null string, runs the
        // released command.
        var command = action switch { "pressed" => PointerPressedCommand, "moved" => PointerMoveCommand, _ => PointerReleasedCommand };
        // Commands are asked and run with a null parameter here, whereas LiveCharts passes pointer
        // event arguments. A command that is unset or refuses is skipped.
        if (command?.CanExecute(null) == true)
            command.Execute(null);
    }
}
