/*
 * Holds one chart point (value, label, Skia drawing position, optional date and display flags) and
 * checks whether its date is not in the future at the granularity of a period.
 */
using ObveDex.Core;
using ObveDex.Core.Models.Enums;

using SkiaSharp;

namespace ObveDex.Maui.Controls.Charts;

public class ChartValueItem
{
	#region Properties

	public float Value { get; set; }

	public string Label { get; set; }

	public SKPoint Point { get; set; }

	public double PointXForms => Point.X.ToForms();

	public object Tag { get; set; }

	public string HiddenValue { get; set; }

	public DateTime? Date { get; set; }

	public bool MissingValue { get; set; }

	public bool UseRoundValue { get; set; }

	public bool UseRoundValueDay { get; set; }

	/// <summary>
	/// Checks if Date property is valid and not a future date
	/// </summary>
	/// <param name="periodType"> PeriodType to check in respect to the Date property </param>
	public bool IsDateValid(PeriodType periodType)
	{
		if (Date == null) return true;

		switch (periodType)
		{
			case PeriodType.Hour:
				return Date.Value <= DateTime.Now;
			case PeriodType.Day:
				// Unlike Hour, this drops the time of day: a point dated today at 18:00 and checked
				// at 10:00 fails for Day but passes here.
				return new DateTime(Date.Value.Year, Date.Value.Month, Date.Value.Day) <= DateTime.Today;
			case PeriodType.Month:
				// Only year and month are compared, so any date in the current month passes.
				return new DateTime(Date.Value.Year, Date.Value.Month, 1) <=
				       new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
			case PeriodType.Year:
				return true;
			default:
				return true;
		}
	}

	#endregion
}
