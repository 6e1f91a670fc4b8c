using LiveChartsCore.Defaults;
using LiveChartsCore;
using SkiaSharp;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.SKCharts;

namespace ObveDex.Maui.Helpers
{
    internal static partial class GraphHelper
    {
        private const double MissingDataCheckValue = 1e-07;
    }
}
