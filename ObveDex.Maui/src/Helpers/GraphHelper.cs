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

        // A triangle marker path in the 24-unit box of LiveCharts' SVGPoints, which has none.
        private const string TriangleSvg = "M12 2L22 22H2Z";
    }
}
