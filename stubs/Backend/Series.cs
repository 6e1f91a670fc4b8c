// Stand-in backend: meter readings and spot prices for any date, made from the data file's daily values and daily profiles.
using System.Text.Json.Nodes;
using static Backend.Store;

namespace Backend;

public static class Series
{
    /// <summary>kWh read in the hour that starts at <paramref name="hour"/>; null before delivery started or before the hour has passed.</summary>
    public static double? Hour(JsonObject service, DateTime hour) => Hour(service, Profile(service), hour);

    static double[] Profile(JsonObject service) => service["HourProfile"]?.AsArray().Select(Num).ToArray() ?? Enumerable.Repeat(1.0, 24).ToArray();

    static double? Hour(JsonObject service, double[] profile, DateTime hour)
    {
        if (hour < Date(service["DeliveredFrom"]) || hour.AddHours(1) > Now) return null;
        return Num(service["DailyKwhByMonth"][hour.Month - 1]) * profile[hour.Hour] / profile.Sum();
    }

    /// <summary>The day's 24 hours summed; null until the whole day is read.</summary>
    public static double? Day(JsonObject service, DateTime day)
    {
        var profile = Profile(service);
        var hours = Enumerable.Range(0, 24).Select(h => Hour(service, profile, day.AddHours(h))).ToList();
        return hours.All(h => h.HasValue) ? hours.Sum() : null;
    }

    public static double? Month(JsonObject service, int year, int month, bool completeOnly = false)
    {
        var first = new DateTime(year, month, 1);
        if (completeOnly && first.AddMonths(1) > Now) return null;
        var days = Enumerable.Range(0, DateTime.DaysInMonth(year, month)).Select(d => Day(service, first.AddDays(d))).Where(d => d.HasValue).ToList();
        return days.Count > 0 ? days.Sum() : null;
    }

    public static double? Year(JsonObject service, int year, bool completeOnly = false)
    {
        var months = Enumerable.Range(1, 12).Select(m => Month(service, year, m, completeOnly)).Where(m => m.HasValue).ToList();
        return months.Count > 0 ? months.Sum() : null;
    }

    /// <summary>kWh from the start of <paramref name="from"/> to the end of <paramref name="to"/>, over the days read.</summary>
    public static double Between(JsonObject service, DateTime from, DateTime to) =>
        Enumerable.Range(0, Math.Max(0, (to.Date - from.Date).Days + 1)).Sum(d => Day(service, from.Date.AddDays(d)) ?? 0);

    /// <summary>Readings of one period as the ConsumptionEl/ConsumptionFv/Production routes answer them.</summary>
    public static IEnumerable<object> Readings(JsonObject service, string period, JsonObject request)
    {
        var hourMeasured = Flag(service["IsHourMeasured"]);
        // A meter read only once a month gives a month when it has closed; a daily-read one sums the days so far.
        var monthlyRead = !hourMeasured && !Flag(service["ShowDay"]);
        int Int(string key) => (int)Num(request[key]);
        var points = period switch
        {
            "hours" when hourMeasured => Enumerable.Range(0, 24).Select(h => Date(request["day"]).Date.AddHours(h)).Select(t => (t, Hour(service, t))),
            "days" when hourMeasured || Flag(service["ShowDay"]) => Enumerable.Range(1, DateTime.DaysInMonth(Int("year"), Int("month")))
                .Select(d => new DateTime(Int("year"), Int("month"), d)).Select(t => (t, Day(service, t))),
            "months" => Enumerable.Range(1, 12).Select(m => (new DateTime(Int("year"), m, 1), Month(service, Int("year"), m, monthlyRead))),
            "years" => Enumerable.Range(Date(service["DeliveredFrom"]).Year, Now.Year - Date(service["DeliveredFrom"]).Year + 1)
                .Select(y => (new DateTime(y, 1, 1), Year(service, y, monthlyRead))),
            _ => []
        };
        return points.Where(p => p.Item2.HasValue).Select(p => new
        {
            ReadingDate = p.Item1, Value = Math.Round(p.Item2.Value, 3), Unit = 1, MissingValue = false, MeterNumber = Str(service["MeterNumber"])
        }).ToList();
    }

    // Spot prices in öre/kWh: area level x month, weekday and hour factors; tomorrow's prices are published at DayAheadHour.

    public static double? Spot(JsonObject data, string area, DateTime hour)
    {
        var spot = data["SpotPrices"];
        var published = Now.Date.AddDays(Now.Hour >= Num(spot["DayAheadHour"]) ? 2 : 1);
        var level = spot["AreaLevels"][area ?? ""] ?? throw new ApiError(ApiError.NotValidOption, $"Unknown price area {area}");
        if (hour >= published) return null;
        return Math.Round(Num(level) * Num(spot["MonthFactors"][hour.Month - 1]) * Num(spot["WeekdayFactors"][(int)hour.DayOfWeek]) * Num(spot["HourFactors"][hour.Hour]), 2);
    }

    public static double? SpotDay(JsonObject data, string area, DateTime day)
    {
        var hours = Enumerable.Range(0, 24).Select(h => Spot(data, area, day.Date.AddHours(h))).ToList();
        return hours.All(h => h.HasValue) ? Math.Round(hours.Average().Value, 2) : null;
    }

    public static double? SpotMonth(JsonObject data, string area, int year, int month)
    {
        var days = Enumerable.Range(1, DateTime.DaysInMonth(year, month)).Select(d => SpotDay(data, area, new DateTime(year, month, d))).Where(d => d.HasValue).ToList();
        return days.Count > 0 ? Math.Round(days.Average().Value, 2) : null;
    }

    public static object SpotPoint(DateTime date, double? price) => new { Price = price, SpotDate = date, Status = 0, MissingValue = !price.HasValue };

    /// <summary>Cost in kr of a day's charging: in the four cheapest hours when optimized, else in the evening (17-21).</summary>
    public static (double Cost, double Savings) Charging(JsonObject data, string area, JsonObject device, DateTime from, DateTime to)
    {
        double cost = 0, savings = 0;
        var kwh = Num(device["DailyKwh"]);
        for (var day = from.Date; day <= to.Date && day < Now.Date; day = day.AddDays(1))
        {
            var prices = Enumerable.Range(0, 24).Select(h => Spot(data, area, day.AddHours(h)) ?? 0).ToList();
            var evening = prices.Skip(17).Take(4).Average();
            var cheapest = prices.OrderBy(p => p).Take(4).Average();
            var optimized = Flag(device["OptimizationEnabled"]);
            cost += kwh * (optimized ? cheapest : evening) / 100;
            savings += optimized ? kwh * (evening - cheapest) / 100 : 0;
        }
        return (Math.Round(cost, 2), Math.Round(savings, 2));
    }
}
