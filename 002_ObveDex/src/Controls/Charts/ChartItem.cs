/*
 * Describes one chart series: its points in Items, plus stroke width, cap, point size, dashing and
 * visibility flags; points show by default since IsPointsVisible starts true.
 */
using System.Collections.Generic;
using SkiaSharp;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Controls.Charts
{
    public class ChartItem
    {
        public int Id { get; set; }
        public float LineWidth { get; set; }
        public float PointSize { get; set; }
        public SKStrokeCap StrokeCap { get; set; }
        public IList<ChartValueItem> Items { get; set; }
        public bool UseDashedEffect { get; set; }
        public bool IsVisible { get; set; }
        public bool IsPointsVisible { get; set; } = true;
    }
}
