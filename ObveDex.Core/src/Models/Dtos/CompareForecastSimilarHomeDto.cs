/*
 * Holds a consumption comparison: a current-month block set against the previous month and similar
 * homes, a list of earlier months with their comparison percentages, and a forecast list. Every
 * member is a settable nullable property with no logic or defaults, so callers must check each one
 * for null before use.
 */
using System;
using System.Collections.Generic;

namespace ObveDex.Core.Models.Dtos
{
   public class CompareForecastSimilarHomeDto
    {
        public ConsumptionCurrentMonthCompareValueDto? CurrentMonth { get; set; }
        public List<ConsumptionCompareValueDto>? PrevMonths { get; set; }
        public List<ConsumptionValueDto>? Forecast { get; set; }
        public string? Resolution { get; set; }
    }

    public class ConsumptionCompareValueDto
    {
        public double? Value { get; set; }
        public DateTime From { get; set; }
        public double? CompPrevMonthPerc { get; set; }
        public double? CompPrevYearPerc { get; set; }
    }

    public class ConsumptionCurrentMonthCompareValueDto
    {
        public ConsumptionValueDto? Current { get; set; }
        public ConsumptionValueDto? Previous { get; set; }
        public ConsumptionValueDto? SimilarHomes { get; set; }

        public double? CompPrevMonthPerc { get; set; }
        public double? CompSimilarHomesPerc { get; set; }
        public string? SimilarHomesFilter { get; set; }
    }

    public class ConsumptionValueDto
    {
        public double? Value { get; set; }
        public DateTime From { get; set; }
        /// <summary>
        /// Nullable, unlike From, so a value can carry a start time with no end time.
        /// </summary>
        public DateTime? To { get; set; }
    }
}
