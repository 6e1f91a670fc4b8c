// Stand-in backend: the data file held in memory (seeded from data.json), sessions, BankID orders and the lookups every route shares.
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Backend;

/// <summary>A refusal answered as HTTP 500 with an ErrorModel carrying the core's ErrorCodeType value.</summary>
public class ApiError(int code, string message) : Exception(message)
{
    public int Code { get; } = code;
    public const int Dst = 1, ObjectNotFound = 10, InvoiceNotFound = 11, NotValidOption = 20, SignPersonnrNotValidOnCustomer = 30,
        Cancelled = 44, SmartControlError = 601, SmartControlSubscriptionNotValid = 602, SmartInsightsSubscriptionNotValid = 701,
        SmartInsightsHomeProfileIncomplete = 702;
}

public record Session(JsonObject Customer, bool BankId)
{
    public DateTime Expires { get; set; }
}

public class Order
{
    public string Ref = Guid.NewGuid().ToString(), AutoStartToken = Guid.NewGuid().ToString(), PersonalNumber;
    public DateTime Created = Store.Now;
    public int Checks;
    public bool Complete, Cancelled;
}

public class Store
{
    public static readonly CultureInfo Sv = CultureInfo.GetCultureInfo("sv-SE");
    public static DateTime Now => DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified);

    public JsonObject Data { get; }
    public Dictionary<string, Session> Sessions { get; } = new();
    public Dictionary<string, Order> Orders { get; } = new();
    public Dictionary<string, (JsonObject Customer, string Manufacturer, string SubscriptionNr)> Onboardings { get; } = new();
    public List<JsonObject> ErrorReports { get; } = new();
    public Dictionary<string, HashSet<string>> PushDevices { get; } = new();
    private int nextId = 1000;

    public Store(string path)
    {
        Data = JsonNode.Parse(File.ReadAllText(path)).AsObject();
        ResolveRelativeDates(Data);
    }

    public int NextId() => ++nextId;

    /// <summary>Dates written relative to now ("-2h", "+1d", "-4M") become dates when the data is loaded, so "now" always has data.</summary>
    static void ResolveRelativeDates(JsonNode node)
    {
        if (node is JsonObject o)
            foreach (var key in o.Select(p => p.Key).ToList()) Resolve(o[key], v => o[key] = v);
        else if (node is JsonArray a)
            for (int i = 0; i < a.Count; i++) { var index = i; Resolve(a[i], v => a[index] = v); }

        static void Resolve(JsonNode child, Action<JsonNode> set)
        {
            if (child is JsonValue v && v.TryGetValue(out string s) && Regex.Match(s, @"^([+-]?\d+)([hdM])$") is { Success: true } m)
            {
                var n = int.Parse(m.Groups[1].Value);
                var hour = Now.Date.AddHours(Now.Hour);
                var date = m.Groups[2].Value switch { "h" => hour.AddHours(n), "d" => Now.Date.AddDays(n), _ => Now.Date.AddDays(1 - Now.Day).AddMonths(n) };
                set(Iso(date));
            }
            else ResolveRelativeDates(child);
        }
    }

    public static string Iso(DateTime date) => date.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
    public static string Str(JsonNode node) => node is JsonValue v ? v.ToString() : null;
    public static double Num(JsonNode node) => node == null ? 0 : double.Parse(node.ToString(), CultureInfo.InvariantCulture);
    public static bool Flag(JsonNode node) => node != null && bool.Parse(node.ToString());
    public static DateTime Date(JsonNode node) => DateTime.Parse(Str(node)[..Math.Min(19, Str(node).Length)], CultureInfo.InvariantCulture);
    public static IEnumerable<JsonObject> Objects(JsonNode node) => node?.AsArray().Select(n => n.AsObject()) ?? [];
    public static T Clone<T>(T node) where T : JsonNode => (T)node?.DeepClone();

    // Customers and their facilities

    public IEnumerable<JsonObject> Customers => Objects(Data["Customers"]);

    public JsonObject Login(string username, string password) => Customers.FirstOrDefault(c =>
        (string.Equals(Str(c["Username"]), username, StringComparison.OrdinalIgnoreCase) || Str(c["PersonalNumber"]) == username?.Replace("-", ""))
        && (Str(c["Password"]) == password || Str(c["CustomerNumber"]) == password));

    public string NewSession(JsonObject customer, bool bankId)
    {
        var token = Convert.ToHexString(Guid.NewGuid().ToByteArray()).ToLowerInvariant();
        Sessions[token] = new Session(customer, bankId) { Expires = Now.AddMinutes(Num(Data["TokenMinutes"])) };
        return token;
    }

    public Session Session(string token) =>
        token != null && Sessions.TryGetValue(token, out var s) && s.Expires > Now ? s : throw new ApiError(ApiError.Dst, "The token is unknown or has expired");

    public static IEnumerable<JsonObject> Facilities(JsonObject customer) => Objects(customer["Facilities"]);

    public static IEnumerable<(JsonObject Facility, JsonObject Service)> Services(JsonObject customer) =>
        Facilities(customer).SelectMany(f => Objects(f["Services"]).Select(s => (f, s)));

    public static (JsonObject Facility, JsonObject Service) Service(JsonObject customer, string subscriptionNr) =>
        Services(customer).FirstOrDefault(x => Str(x.Service["SubscriptionNr"]) == subscriptionNr) is { Service: not null } found
            ? found : throw new ApiError(ApiError.ObjectNotFound, $"Subscription {subscriptionNr} is not the customer's");

    public static JsonObject Setting(JsonObject customer, string group, string key) => customer[group]?[key]?.AsObject();

    // Prices are stored without VAT; the app shows them with VAT, formatted the Swedish way.

    public static string Format(double value) => value.ToString("N2", Sv);

    public static JsonArray Articles(JsonNode articles) => new(Objects(articles).Select(a =>
    {
        var article = Clone(a);
        var price = Num(a["Price"]);
        article["VatPrice"] = Math.Round(price * 1.25, 2);
        article["PriceFormatted"] = Format(price);
        article["VatPriceFormatted"] = Format(price * 1.25);
        return (JsonNode)article;
    }).ToArray());

    /// <summary>Fills in the computed cost fields shared by agreements and offers.</summary>
    public static void CostTotals(JsonObject target)
    {
        foreach (var list in new[] { "VariableCosts", "MonthlyCosts", "ComparePrices", "Articles" })
            target[list] = Articles(target[list]);
        foreach (var kind in new[] { "Variable", "Monthly" })
        {
            var costs = Objects(target[kind + "Costs"]).ToList();
            target[kind + "VatCostTotalWithDiscountFormatted"] = Format(costs.Sum(c => Num(c["VatPrice"])));
            target[kind + "CostEntity"] = costs.Select(c => Str(c["Entity"])).FirstOrDefault() ?? (kind == "Variable" ? "öre/kWh" : "kr/mån");
        }
    }
}
