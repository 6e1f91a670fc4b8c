/*
 * Formats dates into the app's labels and compares dates at the granularity of a chart period.
 * Month names come from resource strings and feed both the short-name and label methods, while day
 * names are fixed text. The label, number-label and tag methods each switch on PeriodType to pick
 * a format, and IsBeforeThen truncates both dates to that period before comparing them.
 */
using ObveDex.Core.Models.Enums;

namespace ObveDex.Maui;

public static class DateTimeExtensions
{
    public static string GetMonthName(this DateTime dateTime)
    {
        // A DateTime month is always 1 to 12, so the default branch is only a fallback.
        switch (dateTime.Month)
        {
            case 1:
                return Resources.Strings.Date_January;
            case 2:
                return Resources.Strings.Date_February;
            case 3:
                return Resources.Strings.Date_March;
            case 4:
                return Resources.Strings.Date_April;
            case 5:
                return Resources.Strings.Date_May;
            case 6:
                return Resources.Strings.Date_June;
            case 7:
                return Resources.Strings.Date_July;
            case 8:
                return Resources.Strings.Date_August;
            case 9:
                return Resources.Strings.Date_September;
            case 10:
                return Resources.Strings.Date_October;
            case 11:
                return Resources.Strings.Date_November;
            case 12:
                return Resources.Strings.Date_December;
            default:
                return Resources.Strings.Date_January;
        }
    }

    public static string GetShortMonthName(this DateTime dateTime)
    {
        var month = dateTime.GetMonthName();

        // Names of exactly four characters are kept whole, longer ones are cut to three, and names
        // of three or fewer pass through; a seven-letter name becomes its first three letters,
        // while a four-letter one stays as it is.
        if (month.Length != 4 &&
            month.Length > 3)
        {
            return month.Substring(0, 3);
        } 
        else
        {
            return month;
        }
    }

    public static string GetDayName(this DateTime dateTime)
    {
        // Day names are hard-coded text, so they do not follow the resource strings used for month
        // names.
        switch (dateTime.DayOfWeek)
        {
            case DayOfWeek.Monday:
                return "Måndag";
            case DayOfWeek.Tuesday:
                return "Tisdag";
            case DayOfWeek.Wednesday:
                return "Onsdag";
            case DayOfWeek.Thursday:
                return "Torsdag";
            case DayOfWeek.Friday:
                return "Fredag";
            case DayOfWeek.Saturday:
                return "Lördag";
            case DayOfWeek.Sunday:
                return "Söndag";
            default:
                return "";
        }
    }

    public static string GetEndingForDay(this DateTime dateTime)
    {
        // Picks the ordinal suffix: days ending in 1 or 2 get ":a" except 11 and 12, so 1 and 22
        // give ":a" while 12 and 15 give ":e".
        if ((dateTime.Day.ToString().EndsWith("1") || dateTime.Day.ToString().EndsWith("2")) 
            && dateTime.Day != 11 && dateTime.Day != 12)
            return ":a";
        else return ":e";
    }

    public static string GetLabelName(this DateTime dateTime, PeriodType periodType)
    {
        switch (periodType)
        {
            case PeriodType.Hour:
                // Hour truncates to the hour, so 14:35 becomes "14:00", while SimpleHour gives just "14".
                return dateTime.ToString("HH") + ":00";

            case PeriodType.SimpleHour:
                return dateTime.ToString("HH");

            case PeriodType.Day:
                // Day periods label by day number, so the 5th gives "5 " followed by the
                // lowercased short month name.
                return dateTime.Day + " " + dateTime.GetShortMonthName().ToLower();

            case PeriodType.Month:
                return dateTime.GetShortMonthName().ToLower();

            case PeriodType.Year:
                return dateTime.ToString("yyyy");

            default:
                return string.Empty;
        }
    } 

    public static string GetNumberLabelName(this DateTime dateTime, PeriodType periodType)
    {
        switch (periodType)
        {
            case PeriodType.Hour:
                return dateTime.ToString("HH") + ":00";

            case PeriodType.Day:
                // Day gives day, month and year as two-, two- and four-digit numbers joined by
                // hyphens, while Month keeps the short month's casing and appends the year.
                return dateTime.ToString("dd-MM-yyyy");

            case PeriodType.Month:
                return dateTime.GetShortMonthName() + " " + dateTime.ToString("yyyy");

            case PeriodType.Year:
                return dateTime.ToString("yyyy");

            default:
                return string.Empty;
        }
    }

    public static string GetTag(this DateTime dateTime, PeriodType periodType)
    {
        // Each tag is one zero-padded component for its period: time of day, day of month, month
        // number or year.
        switch (periodType)
        {
            case PeriodType.Hour:
                return dateTime.ToString("HH:mm");

            case PeriodType.Day:
                return dateTime.ToString("dd");

            case PeriodType.Month:
                return dateTime.ToString("MM");

            case PeriodType.Year:
                return dateTime.ToString("yyyy");

            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Returns true when dateTime's truncated period start is later than dateToCompare's, and also
    /// when they are equal if checkSameDate is set; Year and unknown periods return true without
    /// comparing.
    /// </summary>
    public static bool IsBeforeThen(this DateTime dateTime, DateTime dateToCompare, PeriodType periodType, bool checkSameDate = false)
    {
        DateTime date1;
        DateTime date2;

        switch (periodType)
        {
            case PeriodType.Hour:
                date1 = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day);
                date2 = new DateTime(dateToCompare.Year, dateToCompare.Month, dateToCompare.Day);
                break;

            case PeriodType.Day:
                // Both dates move to the first of their month, so the 15th and the 2nd of the same
                // month compare equal, which gives false unless checkSameDate is set.
                date1 = new DateTime(dateTime.Year, dateTime.Month, 1);
                date2 = new DateTime(dateToCompare.Year, dateToCompare.Month, 1);
                break;

            case PeriodType.Month:
                // Month compares whole years only, so any two months of one year count as the
                // same period.
                date1 = new DateTime(dateTime.Year, 1, 1);
                date2 = new DateTime(dateToCompare.Year, 1, 1);
                break;

            case PeriodType.Year:
                return true;

            default:
                return true;
        }

        if (checkSameDate)
        {
            return date1 >= date2;
        } 
        else
        {
            return date1 > date2;
        }
    }
}
