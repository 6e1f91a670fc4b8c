/*
 * Checks the DateTime extensions that build chart labels, tags and period comparisons from one
 * fixed moment, and the Swedish short month names and ordinal endings.
 */
using ObveDex.Core.Models.Enums;
using ObveDex.Maui;

namespace ObveDex.Tests;

/// <summary>Chart labels, tags and period steps, by the resolution of the chart's points.</summary>
public class AppDateTimeExtensionsTests
{
    /// <summary>
    /// The moment has minutes, so the labels and tags show which parts keep them.
    /// </summary>
    static readonly DateTime Moment = new(2024, 1, 5, 14, 35, 0);

    /// <summary>
    /// No label shows the 35 minutes: the Hour label gives the hour with zero minutes, and
    /// SimpleHour gives only the hour number.
    /// </summary>
    [Theory]
    [InlineData(PeriodType.Hour, "14:00")]
    [InlineData(PeriodType.SimpleHour, "14")]
    [InlineData(PeriodType.Day, "5 jan")]
    [InlineData(PeriodType.Month, "jan")]
    [InlineData(PeriodType.Year, "2024")]
    public void GetLabelName_labels_a_point_by_its_resolution(PeriodType period, string label) =>
        Assert.Equal(label, Moment.GetLabelName(period));

    /// <summary>
    /// The year, month and day tags are zero-padded and the hour tag keeps the minutes. Joined with
    /// dashes, they form a string that sorts in time order.
    /// </summary>
    [Fact]
    public void GetTag_parts_join_to_a_sortable_hour_tag() =>
        Assert.Equal("2024-01-05-14:35", $"{Moment.GetTag(PeriodType.Year)}-{Moment.GetTag(PeriodType.Month)}-{Moment.GetTag(PeriodType.Day)}-{Moment.GetTag(PeriodType.Hour)}");

    /// <summary>
    /// The period names the resolution of the points, and the comparison steps by the span those
    /// points fill. For hourly points only a later day counts, for daily points only a later month,
    /// and for monthly points only a later year.
    /// </summary>
    [Theory]
    [InlineData(PeriodType.Hour, "2024-01-05 23:00", "2024-01-05 08:00", false)]
    [InlineData(PeriodType.Hour, "2024-01-06 00:00", "2024-01-05 23:00", true)]
    [InlineData(PeriodType.Day, "2024-01-31", "2024-01-01", false)]
    [InlineData(PeriodType.Day, "2024-02-01", "2024-01-31", true)]
    [InlineData(PeriodType.Month, "2024-12-31", "2024-01-01", false)]
    [InlineData(PeriodType.Month, "2025-01-01", "2024-12-31", true)]
    [InlineData(PeriodType.Year, "2020-01-01", "2024-01-01", true)]
    public void IsBeforeThen_steps_by_the_period_the_points_fill(PeriodType period, string date, string other, bool later) =>
        Assert.Equal(later, DateTime.Parse(date).IsBeforeThen(DateTime.Parse(other), period));

    /// <summary>
    /// Names of up to four letters are kept whole and capitalised, while a longer name is cut to
    /// three letters, as January shows.
    /// </summary>
    [Theory]
    [InlineData(1, "Jan")]
    [InlineData(5, "Maj")]
    [InlineData(6, "Juni")]
    public void GetShortMonthName_keeps_four_letter_names(int month, string name) =>
        Assert.Equal(name, new DateTime(2024, month, 1).GetShortMonthName());

    /// <summary>
    /// Days ending in 1 or 2 take :a, except 11 and 12, which take :e like every other day.
    /// </summary>
    [Theory]
    [InlineData(1, ":a")]
    [InlineData(22, ":a")]
    [InlineData(11, ":e")]
    [InlineData(12, ":e")]
    [InlineData(23, ":e")]
    public void GetEndingForDay_gives_the_swedish_ordinal(int day, string ending) =>
        Assert.Equal(ending, new DateTime(2024, 1, day).GetEndingForDay());
}
