/*
 * Holds one chart point: its value, label, canvas position and optional date, and tells whether
 * that date has been reached for a period type.
 */
using System;
using SkiaSharp;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Controls.Charts
{
    public class ChartValueItem
    {
        public float Value { get; set; }
        public string Label { get; set; }
        public SKPoint Point { get; set; }
        public object Tag { get; set; }
        public string HiddenValue { get; set; }
        public DateTime? Date { get; set; }
        public bool MissingValue { get; set; }
        public bool UseRoundValue { get; set; }

        public double PointXForms
        {
            get => Point.X.ToForms();
        }

        /// <summary>
        /// A missing date counts as valid. Daily compares the full timestamp with now, Weekly drops
        /// the time of day, Monthly compares only year and month, and Yearly or any other type
        /// always passes.
        /// </summary>
        public bool IsDateValid(PeriodType periodType)
        {
            if (!Date.HasValue)
                return true;

            switch (periodType)
            {
                case PeriodType.Daily:
                    return Date.Value <= DateTime.Now;
                case PeriodType.Weekly:
                    return new DateTime(Date.Value.Year, Date.Value.Month, Date.Value.Day) <= DateTime.Today;
                case PeriodType.Monthly:
                    return new DateTime(Date.Value.Year, Date.Value.Month, 1) <= new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                case PeriodType.Yearly:
                    return true;
            }

            return true;
        }
    }
}
