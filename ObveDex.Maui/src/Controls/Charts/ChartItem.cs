/*
 * Describes one chart series: its points in Items, plus stroke width, cap, point size, dashing,
 * line and fill colours and visibility flags; points show by default since IsPointsVisible starts
 * true. A summary item carries one value with its label, unit and the value of each service.
 */
using System.Collections.Generic;
using SkiaSharp;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Maui.Controls.Charts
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
        public Color Color { get; set; } = Colors.Black;
        public Color FillColor { get; set; } = Colors.Transparent;
        public string Label { get; set; }
        public float Value { get; set; }
        public Dictionary<ServiceType, float> ByServiceType { get; set; }
        public string ValueUnit { get; set; }
    }
}
