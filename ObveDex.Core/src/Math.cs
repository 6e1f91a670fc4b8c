/*
 * Formats and rounds numbers for display in Swedish style, and filters lists in place. The
 * readable-string helpers format with sv-SE, which gives a space-like group separator and a
 * decimal comma, and they drop the decimals of whole numbers. The rounding helpers go through
 * decimal so that halves round away from zero on the printed digits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ObveDex.Core
{
    public static class DoubleExtensions
    {
        /// <summary>
        /// A whole value ignores decPlaces unless alwaysShowDecimals is set. For example, 1234.0
        /// gives "1 234", while 1234.5 with the default of 2 gives "1 234,50".
        /// </summary>
        public static string ToReadableString(this double value, int decPlaces = 2, bool alwaysShowDecimals = false)
        {
            if (!alwaysShowDecimals && value % 1 == 0)
            {
                return value.ToString("n0", CultureInfo.GetCultureInfo("sv-SE"));
            }
            
            if (decPlaces == 0)
            {
                // Rounding is done explicitly, half away from zero, before n0 formatting, so 2.5
                // gives "3".
                value = Math.Round(value, 0, MidpointRounding.AwayFromZero);
                return value.ToString("n0", CultureInfo.GetCultureInfo("sv-SE"));
            }

            return value.ToString("n" + decPlaces, CultureInfo.GetCultureInfo("sv-SE"));
        }

        public static double ToRounded(this double value, int decimals = 0)
        {
            // The value goes through its text into decimal so the digits shown are what gets
            // rounded. As a double, 2.675 lies just below 2.675 and would round to 2.67, but as a
            // decimal it gives 2.68. Text that decimal cannot parse, such as NaN, yields 0.
            return decimal.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.CurrentCulture, out var result) ? (double)Math.Round(result, decimals, MidpointRounding.AwayFromZero) : (double)decimal.Zero;
        }
    }

    public static class FloatExtensions
    {
        public static string ToReadableString(this float value, int decPlaces = 2, bool alwaysShowDecimals = false)
        {
            if (!alwaysShowDecimals && value % 1 == 0)
            {
                return value.ToString("n0", CultureInfo.GetCultureInfo("sv-SE"));
            }

            if (decPlaces == 0)
            {
                var result = Math.Round((double)value, 0, MidpointRounding.AwayFromZero);
                return result.ToString("n0", CultureInfo.GetCultureInfo("sv-SE"));
            }
            
            return value.ToString("n" + decPlaces, CultureInfo.GetCultureInfo("sv-SE"));
        }

        public static string ToRoundedString(this float value, int decimals = 0)
        {
            // Uses the same decimal route but returns text in the current culture, and "0" when
            // parsing fails.
            return decimal.TryParse(value.ToString(), out var result) ? Math.Round(result, decimals, MidpointRounding.AwayFromZero).ToString() : "0";
        }
            
        public static float ToRounded(this float value, int decimals = 0)
        {
            return decimal.TryParse(value.ToString(), out var result) ? (float)Math.Round(result, decimals, MidpointRounding.AwayFromZero) : (float)decimal.Zero;
        }
    }

    public static class StringExtensions
    {
        public static string ToReadableString(this string value)
        {
            // Parses with the current culture, rounds half away from zero to a whole number and
            // formats with sv-SE grouping. Text that is not a number comes back unchanged.
            if (double.TryParse(value, out double dVal))
            {
                dVal = Math.Round(dVal, 0, MidpointRounding.AwayFromZero);
                if (dVal % 1 == 0)
                {
                    return dVal.ToString("n0", CultureInfo.GetCultureInfo("sv-SE"));
                }
                else
                {
                    return dVal.ToString("n", CultureInfo.GetCultureInfo("sv-SE"));
                }
            }
            return value;
        }

    }

    public static class IListExtensions
	{
		/// <summary>
		/// Collects every failing item first and removes them afterwards, because removing while
		/// enumerating source would invalidate the loop. For example, [1,2,3,4] keeping evens
		/// removes 1 and 3, leaving [2,4].
		/// </summary>
		public static void KeepWhere<T>(this IList<T> source, Func<T, bool> predicate)
		{
            // Validate the argument
            if (source == null)
            {
                return;
            }

			// Get the items that match the predicate
            var itemsToKeep = source.Where(predicate);

            // Create a list of the items not in the IEnumerable 
            var itemsToRemove = new List<T>();

            foreach (var item in source)
            {
                // itemsToKeep is deferred, so each Contains reruns the predicate over source.
                // Because Contains compares by equality, an item equal to any passing item is kept
                // even if it fails the predicate itself.
                if (!itemsToKeep.Contains(item))
                {
                    itemsToRemove.Add(item);
                }
            }

            // Remove the items
            foreach (var item in itemsToRemove)
            {
                source.Remove(item);
            }
		}
	}
}
