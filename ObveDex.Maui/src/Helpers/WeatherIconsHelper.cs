/*
 * Maps a yr.no symbol code to an icon glyph string using a table of (code, glyph) pairs.
 */
namespace ObveDex.Maui.Helpers;

public class WeatherIconsHelper
{
    public static string GetIconFromYrNoSymbol(string symbolCode)
    {
        // The table is rebuilt on every call. Many codes share a glyph, and entries ending in an
        // underscore also serve as prefixes in the second pass.
        List<(string, string)> symbolCodesList = new List<(string, string)>()
        {
            ("clearsky_", "\uf185"),
            ("cloudy", "\uf744"),
            ("fair_", "\uf763"),
            ("fog", "\uf74e"),
            ("heavyrain", "\uf740"),
            ("heavyrainandthunder", "\uf740"),
            ("heavyrainshowers_", "\uf740"),
            ("heavyrainshowersandthunder_", "\uf740"),
            ("heavysleet", "\uf7cf"),
            ("heavysleetandthunder", "\uf7cf"),
            ("heavysleetshowers_", "\uf7cf"),
            ("heavysleetshowersandthunder_", "\uf7cf"),
            ("lightrain", "\uf738"),
            ("lightrainandthunder", "\uf738"),
            ("lightrainshowers_", "\uf738"),
            ("lightrainshowersandthunder_", "\uf738"),
            ("lightsleet", "\uf2dc"),
            ("lightsleetandthunder", "\uf2dc"),
            ("lightsleetshowers_", "\uf2dc"),
            ("lightsnow", "\uf2dc"),
            ("lightsnowandthunder", "\uf2dc"),
            ("lightsnowshowers_", "\uf2dc"),
            ("lightssleetshowersandthunder_", "\uf2dc"),
            ("lightsleetshowersandthunder_", "\uf2dc"),
            ("lightssnowshowersandthunder_", "\uf2dc"),
            ("partlycloudy_", "\uf746"),
            ("rain", "\uf73f"),
            ("rainandthunder", "\uf73f"),
            ("rainshowers_", "\uf73f"),
            ("rainshowersandthunder_", "\uf73f"),
            ("sleet", "\uf7cf"),
            ("sleetandthunder", "\uf7cf"),
            ("sleetshowers_", "\uf7cf"),
            ("sleetshowersandthunder_", "\uf7cf"),
            ("snow", "\uf7cf"),
            ("snowandthunder", "\uf7cf"),
            ("snowshowers_", "\uf7cf"),
            ("snowshowersandthunder_", "\uf7cf"),
        };

        // An exact match wins first, e.g. "fog" or "heavyrain".
        string productIconSymbol = symbolCodesList.Where(x => symbolCode.Equals(x.Item1)).Select(y => y.Item2).FirstOrDefault();

        if (!string.IsNullOrEmpty(productIconSymbol))
        {
            return productIconSymbol;
        }

        // Otherwise only underscore-ending entries act as prefixes, so "clearsky_day" matches
        // "clearsky_" and "partlycloudy_night" matches "partlycloudy_". Entries such as "rain"
        // never match by prefix. The first listed match is taken, and null is returned when
        // nothing matches.
        return symbolCodesList.Where(x => symbolCode.StartsWith(x.Item1) && x.Item1.EndsWith("_")).Select(y => y.Item2).FirstOrDefault();
    }
}
