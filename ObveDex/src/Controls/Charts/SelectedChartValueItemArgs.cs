/*
 * Carries the touched canvas point and the value items selected there, each paired with its
 * series.
 */
using System.Collections.Generic;
using SkiaSharp;

namespace ObveDex.Controls.Charts
{
    public class SelectedChartValueItemArgs
    {
        public SKPoint TouchedPoint { get; set; }
        public IList<SelectedValueItemParam> ChartValueItems { get; set; }
    }
}
