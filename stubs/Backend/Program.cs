// Stand-in for the company's app-services backend (and its outage map and BankID): an ASP.NET Core minimal API on 127.0.0.1 that answers every route the core services call, computed from data.json and the request.
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Backend;
using static Backend.Store;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();
var store = new Store(Path.Combine(AppContext.BaseDirectory, "data.json"));
var data = store.Data;
var json = new JsonSerializerOptions { PropertyNamingPolicy = null, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

app.Use(async (context, next) =>
{
    try { await next(context); }
    catch (ApiError e)
    {
        context.Response.StatusCode = 500;
        await context.Response.WriteAsJsonAsync(new { StatusCode = 500, e.Message, ErrorCode = e.Code, InnerErrorMessage = e.Message, InnerExceptionMessage = "" }, json);
    }
});

async Task<JsonObject> Body(HttpRequest http)
{
    var text = await new StreamReader(http.Body).ReadToEndAsync();
    return string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text, new JsonNodeOptions { PropertyNameCaseInsensitive = true }).AsObject();
}

// Every POST route reads a JSON body whose names the core sends in varying case; answers use the DTO names.
void Post(string route, Func<JsonObject, HttpRequest, object> handler) => app.MapPost(route, async (HttpRequest http) =>
{
    var body = await Body(http);
    object result;
    lock (store) result = handler(body, http);
    return result as IResult ?? Results.Json(result, json);
});

// The token travels as Token, token, dataSourceToken or dst; after a silent login the core adds the new one as Dst.
Session Auth(JsonObject r) => store.Session(Str(r["Dst"]) ?? Str(r["Token"]) ?? Str(r["dataSourceToken"]));
JsonObject Customer(JsonObject r) => Auth(r).Customer;
(JsonObject Facility, JsonObject Service) OwnService(JsonObject r, string key = "subscriptionNr") => Service(Customer(r), Str(r[key]));
IEnumerable<string> Numbers(JsonNode services) => Objects(services).Select(s => Str(s["SubscriptionNr"]));
object Saved(bool saved, int id = 0, string message = null) => new { IsSaved = saved, SavedId = id, Message = message };

object User(JsonObject c, bool bankId) => new
{
    Dst = store.NewSession(c, bankId), ErrNumber = 0, ErrDescription = (string)null, Email = Str(c["Email"]), UserFullname = Str(c["UserFullname"]),
    UserId = (int)Num(c["UserId"]), LoginBankID = bankId, ShowSmartControl = Flag(c["ShowSmartControl"]), ShowSmartInsights = Flag(c["ShowSmartInsights"]),
    SmartControlConsentviceType = (int)Num(c["SmartControlConsentviceType"]), SmartInsightsConsentviceType = (int)Num(c["SmartInsightsConsentviceType"])
};

// Login, session and BankID (login and signing)

Post("/Login", (r, _) =>
{
    if (string.IsNullOrWhiteSpace(Str(r["username"]))) return new { ErrNumber = 3, ErrDescription = "Användarnamn saknas." };
    var customer = store.Login(Str(r["username"]), Str(r["password"]));
    return customer == null ? new { ErrNumber = 2, ErrDescription = "Felaktigt användarnamn eller lösenord." } : User(customer, false);
});
Post("/Login/logout", (r, _) => store.Sessions.Remove(Str(r["dst"]) ?? "") ? 1 : 0);
Post("/Login/refreshdst", (r, _) =>
{
    if (!store.Sessions.TryGetValue(Str(r["Token"]) ?? "", out var session) || session.Expires <= Now) return false;
    session.Expires = Now.AddMinutes(Num(data["TokenMinutes"]));
    return true;
});

Order NewOrder(string personalNumber)
{
    var order = new Order { PersonalNumber = personalNumber };
    store.Orders[order.Ref] = order;
    return order;
}
Order FindOrder(JsonObject r) => store.Orders.GetValueOrDefault(Str(r["bankIdOrderRef"]) ?? "");
object StartInfo(Order o) => new { ErrCode = (string)null, ErrCodeDescription = (string)null, BankIdAutoStartToken = o.AutoStartToken, BankIdOrderRef = o.Ref, ResponseDate = Iso(o.Created) };
// The person identifies on the first check after the order starts (or within three seconds of a completion call, time to
// scan the code shown on another device).
bool Progress(Order o) => o.Complete |= !o.Cancelled && ++o.Checks > 1;
List<object> Users(Order o) => store.Customers.Where(c => Str(c["PersonalNumber"]) == o.PersonalNumber)
    .Select(c => (object)new { UserId = (int)Num(c["UserId"]), UserFullname = Str(c["UserFullname"]), UserName = Str(c["Username"]), BankIdOrderRef = o.Ref }).ToList();
async Task<object> Completion(JsonObject r, Func<Order, object> answer)
{
    Order order;
    lock (store) order = FindOrder(r) ?? throw new ApiError(ApiError.ObjectNotFound, "Unknown BankID order");
    await Task.Delay(3000);
    lock (store)
    {
        if (order.Cancelled) throw new ApiError(ApiError.Cancelled, "The BankID order was cancelled");
        order.Complete = true;
        return answer(order);
    }
}

Post("/Login/autostartauthbankidv3", (_, _) => StartInfo(NewOrder(Str(data["BankId"]["PersonalNumber"]))));
// BankID's collect stays pending until the person identifies in the app. Here, by contrast, an
// order turns COMPLETE on its second check, or once a completion call has waited three seconds,
// without anyone identifying. A cancelled order answers CANCELLED first, even if it had already
// completed.
Post("/Login/checkauthbankidv3", (r, _) => FindOrder(r) is not { } o ? new { ErrCode = "INVALID_PARAMETERS" }
    : o.Cancelled ? new { ProgressStatusCode = "CANCELLED", LoginInStatus = 0 }
    : Progress(o) ? new { ProgressStatusCode = "COMPLETE", LoginInStatus = 1, Users = Users(o) }
    : new { ProgressStatusCode = "PENDING", LoginInStatus = 0 });
app.MapPost("/Login/completeauthbankidv3", async (HttpRequest http) => Results.Json(await Completion(await Body(http), Users), json));
Post("/login/generateqrcode", (r, _) => FindOrder(r) is { } o ? Documents.QrCode(o) : throw new ApiError(ApiError.ObjectNotFound, "Unknown BankID order"));
Post("/Login/loginbankid", (r, _) =>
{
    var order = FindOrder(r);
    var customer = store.Customers.FirstOrDefault(c => Num(c["UserId"]) == Num(r["userId"]) && Str(c["PersonalNumber"]) == order?.PersonalNumber);
    return order is { Complete: true, Cancelled: false } && customer != null ? User(customer, true) : new { ErrNumber = 1, ErrDescription = "BankID-legitimeringen är inte klar." };
});
Post("/Login/cancelbankid", (r, _) => FindOrder(r) is { } o && (o.Cancelled = true));

Post("/sign/autostartsignwithbankidv3", (r, _) => StartInfo(NewOrder(Str(Customer(r)["PersonalNumber"]))));
Post("/sign/checkbankidsignv3", (r, _) =>
{
    var customer = Customer(r);
    if (FindOrder(r) is not { } o) return new { ErrCode = "INVALID_PARAMETERS" };
    if (o.PersonalNumber != Str(customer["PersonalNumber"])) throw new ApiError(ApiError.SignPersonnrNotValidOnCustomer, "Signed by another person");
    return o.Cancelled ? new { OrderRef = o.Ref, SignedStatus = 0, ProgressStatusCode = "CANCELLED" }
        : Progress(o) ? new { OrderRef = o.Ref, SignedStatus = 1, ProgressStatusCode = "COMPLETE" }
        : new { OrderRef = o.Ref, SignedStatus = 0, ProgressStatusCode = "PENDING" };
});
Post("/sign/generatesignqrcode", (r, _) => FindOrder(r) is { } o ? Documents.QrCode(o) : throw new ApiError(ApiError.ObjectNotFound, "Unknown BankID order"));
app.MapPost("/sign/completesignwithbankidv3", async (HttpRequest http) =>
{
    var r = await Body(http);
    lock (store) Auth(r);
    return Results.Json(await Completion(r, o => new { OrderRef = o.Ref, SignedStatus = 1, ProgressStatusCode = "COMPLETE" }), json);
});

// Subscriptions

Post("/Subscription/all", (r, _) =>
{
    var customer = Customer(r);
    var groupId = Str(r["GroupId"]);
    return Facilities(customer).Where(f => string.IsNullOrEmpty(groupId) || Str(f["GroupId"]) == groupId).Select(f =>
    {
        var dto = Clone(f);
        dto["Services"] = new JsonArray((Flag(r["IncludeServices"]) ? Objects(f["Services"]) : []).Select(s => JsonSerializer.SerializeToNode(new
        {
            CustomerId = Str(customer["CustomerNumber"]), GroupId = Str(f["GroupId"]), SubscriptionNr = Str(s["SubscriptionNr"]), IsHourMeasured = Flag(s["IsHourMeasured"]),
            ShowDay = Flag(s["ShowDay"]), Utility = (int)Num(s["Utility"]), DeliveredFrom = Date(s["DeliveredFrom"]), SubscriptionType = (int)Num(s["SubscriptionType"]),
            Source = (int)Num(s["Source"]), YearConsumption1 = (int)Num(s["YearConsumption1"])
        }, json)).ToArray());
        return dto;
    }).ToList();
});

// Agreements, offers and signing

JsonObject Offer(int id) => Objects(data["Offers"]).FirstOrDefault(o => Num(o["OfferId"]) == id);

JsonObject OfferDto(JsonObject offer, JsonObject facility, JsonObject service)
{
    var dto = Clone(offer);
    CostTotals(dto);
    var startDates = (dto["StartDates"] ?? new JsonArray(Iso(Now.Date.AddDays(1)))).AsArray().Select(Date).ToList();
    var start = startDates.First();
    dto["StartDate"] = Iso(start);
    dto["EndDate"] = Iso(Num(offer["ProductLength"]) > 0 ? start.AddMonths((int)Num(offer["ProductLength"])).AddDays(-1) : new DateTime(2099, 12, 31));
    dto["IsFurtherMore"] = Num(offer["ProductLength"]) <= 0;
    dto["ValidFrom"] = Iso(Now.Date);
    dto["ValidTo"] = Iso(Now.Date.AddDays(30));
    // The monthly estimate: the facility's yearly use at the variable price (plus the area's spot price for hour pricing) and the monthly fees.
    var spot = Str(offer["PriceTypeName"]) == "Timpris" ? Series.SpotMonth(data, Str(facility?["ElAreaCode"]) ?? "SE3", Now.Year, Now.Month) ?? 0 : 0;
    var perKwh = Objects(dto["VariableCosts"]).Concat(Objects(dto["Articles"])).Where(a => Str(a["Entity"]) == "öre/kWh").Sum(a => Num(a["VatPrice"])) + spot * 1.25;
    var monthly = Objects(dto["MonthlyCosts"]).Concat(Objects(dto["Articles"])).Where(a => Str(a["Entity"]) == "kr/mån").Sum(a => Num(a["VatPrice"]));
    var estimate = Math.Round(Num(service?["YearConsumption1"]) / 12 * perKwh / 100 + monthly);
    dto["EstimatedMonthlyVatCostTotalWithDiscount"] = estimate;
    dto["EstimatedMonthlyVatCostTotalWithDiscountFormatted"] = estimate.ToString("N0", Sv);
    dto["EstimatedMonthlyEntity"] = "kr/mån";
    dto["LinkedAddOns"] = new JsonArray((dto["LinkedAddOnIds"]?.AsArray().Select(id => Offer((int)Num(id))) ?? []).Select(a => (JsonNode)new JsonObject
    {
        ["AddOnProductId"] = (int)Num(a["ProductId"]), ["AddOnProductName"] = Str(a["ProductName"]), ["AddOnProductFriendlyName"] = Str(a["FriendlyName"]),
        ["Mandatory"] = Flag(a["Mandatory"]), ["Preselected"] = Flag(a["Preselected"]), ["AddonProduct"] = OfferDto(a, facility, service)
    }).ToArray());
    return dto;
}

Post("/Agreement/allv2", (r, _) =>
{
    var customer = Customer(r);
    var numbers = Numbers(r["services"]).ToHashSet();
    return Objects(customer["Agreements"]).Where(a => numbers.Contains(Str(a["SubscriptionNr"]))).OrderBy(a => Num(a["Sort"])).Select(a =>
    {
        var (facility, service) = Service(customer, Str(a["SubscriptionNr"]));
        var dto = Clone(a);
        CostTotals(dto);
        dto["ArticleInfoItems"] = new JsonArray(Objects(a["ArticleInfoItems"]).Select(i =>
        {
            var item = Clone(i);
            item["ArticleVatValue"] = Math.Round(Num(i["ArticleValue"]) * 1.25, 2);
            item["ArticleVatValueFormatted"] = Format(Num(i["ArticleValue"]) * 1.25);
            return (JsonNode)item;
        }).ToArray());
        dto["IsFutureAgreement"] = Date(a["AgreementBegin"]) > Now;
        dto["IsFurtherMore"] = Date(a["AgreementEnd"]).Year >= 2099;
        dto["AddOnOffers"] = new JsonArray((a["AddOnOfferIds"]?.AsArray().Select(id => Offer((int)Num(id))) ?? []).Select(o => (JsonNode)OfferDto(o, facility, service)).ToArray());
        return dto;
    }).ToList();
});

Post("/OfferProduct/allv3", (r, _) =>
{
    var customer = Customer(r);
    var type = (int)Num(r["subscriptionType"]);
    var service = Objects(r["services"]).FirstOrDefault(s => Num(s["SubscriptionType"]) == type) ?? Objects(r["services"]).FirstOrDefault();
    var (facility, own) = service == null ? (null, null) : Service(customer, Str(service["SubscriptionNr"]));
    return Objects(data["Offers"]).Where(o => Num(o["SubscriptionType"]) == type && !Flag(o["AddOn"])).Select(o => OfferDto(o, facility, own)).ToList();
});

// Signing an offer stores a new agreement that starts on the chosen date (ending the current one the day before), one for each chosen add-on.
object Sign(JsonObject r, bool addOn)
{
    var customer = Customer(r);
    var (_, service) = OwnService(r);
    var sign = r["signAgreement"].AsObject();
    var offer = Offer((int)Num(sign["OfferId"]));
    var date = Date(sign["AgreementDate"]).Date;
    if (offer == null || Flag(offer["AddOn"]) != addOn || Num(offer["SubscriptionType"]) != Num(service["SubscriptionType"]))
        return new { StatusId = 2, ErrorInfo = "Erbjudandet gäller inte ditt abonnemang.", Reason = "OfferNotValid" };
    if (offer["StartDates"] is JsonArray startDates && startDates.All(d => Date(d).Date != date))
        return new { StatusId = 3, ErrorInfo = "Startdatumet kan inte väljas.", Reason = "StartDateNotValid" };
    var agreements = customer["Agreements"].AsArray();
    var current = Objects(agreements).FirstOrDefault(a => Str(a["AgreementId"]) == Str(sign["CurrentAgreementId"]));
    var chosen = sign["SelectedProducts"]?.AsArray().Select(Num).ToHashSet() ?? [];
    var addOns = Objects(data["Offers"]).Where(o => Flag(o["AddOn"]) && chosen.Contains(Num(o["ProductId"])) && o != offer).ToList();
    foreach (var product in addOn ? new[] { offer } : addOns.Prepend(offer))
    {
        var length = (int)Num(product["ProductLength"]);
        agreements.Add(new JsonObject
        {
            ["SubscriptionNr"] = Str(service["SubscriptionNr"]), ["AgreementId"] = $"S-{store.NextId()}", ["Title"] = Str(product["ProductName"]),
            ["Produkt"] = Str(product["FriendlyName"]), ["AgreementType"] = Flag(product["AddOn"]) ? "Tillägg" : Str(product["ProductGroupName"]),
            ["AgreementBegin"] = Iso(date), ["AgreementEnd"] = Iso(length > 0 ? date.AddMonths(length).AddDays(-1) : new DateTime(2099, 12, 31)), ["AgrLengthMonth"] = length,
            ["DeliveryTypeName"] = length > 0 ? "Tidsbestämt" : "Tillsvidare",
            ["Utility"] = (int)Num(service["Utility"]), ["SubscriptionType"] = (int)Num(service["SubscriptionType"]),
            ["AgreementIconType"] = Num(service["SubscriptionType"]) == 7 ? 5 : 1, ["Sort"] = Flag(product["AddOn"]) ? 5 : 1, ["CanRenewAgreement"] = !Flag(product["AddOn"]),
            ["VariableCosts"] = Clone(product["VariableCosts"] ?? product["Articles"]), ["MonthlyCosts"] = Clone(product["MonthlyCosts"]),
            ["AddOnOfferIds"] = Flag(product["AddOn"]) ? null : new JsonArray((product["LinkedAddOnIds"]?.AsArray().Select(Num) ?? [])
                .Where(id => addOns.All(a => Num(a["OfferId"]) != id)).Select(id => (JsonNode)id).ToArray())
        });
    }
    if (addOn && current?["AddOnOfferIds"] is JsonArray offered)
        current["AddOnOfferIds"] = new JsonArray(offered.Select(Num).Where(id => id != Num(offer["OfferId"])).Select(id => (JsonNode)id).ToArray());
    else if (!addOn && current != null && Date(current["AgreementEnd"]) > date)
        current["AgreementEnd"] = Iso(date.AddDays(-1));
    return new { StatusId = 1, ErrorInfo = (string)null, Reason = (string)null };
}
Post("/OfferProduct/signofferv2", (r, _) => Sign(r, false));
Post("/OfferProduct/signaddonoffer", (r, _) => Sign(r, true));

// Invoices

object InvoiceDto(JsonObject invoice, JsonObject service)
{
    var date = Date(invoice["InvoiceDate"]);
    var amount = Num(invoice["Amount"]);
    var balance = Num(invoice["Balance"]);
    var expiry = date.AddDays(30);
    var status = amount < 0 ? (balance == 0 ? 0 : 4) : balance == 0 ? 0 : expiry < Now.Date ? 1 : balance < amount ? 3 : 2;
    return new
    {
        InvoiceNumber = Str(invoice["InvoiceNumber"]), SubscriptionNr = Str(invoice["SubscriptionNr"]), Ocr = Str(invoice["Ocr"]), Payment = Str(invoice["Payment"]),
        Amount = amount, Balance = balance, InvoiceDate = date, ExpiryDate = expiry, PayDate = balance == 0 && amount > 0 ? expiry.AddDays(-3) : (DateTime?)null,
        PdfExists = true, IsCreditInvoice = amount < 0, Source = (int)Num(service["Source"]), Status = status,
        SubscriptionType = (int)Num(service["SubscriptionType"]), Utility = (int)Num(service["Utility"])
    };
}
List<object> Invoices(JsonObject customer, IEnumerable<string> numbers, double months) => Objects(customer["Invoices"])
    .Where(i => numbers.Contains(Str(i["SubscriptionNr"])) && Date(i["InvoiceDate"]) >= Now.Date.AddMonths(-(int)months))
    .OrderByDescending(i => Date(i["InvoiceDate"])).Select(i => InvoiceDto(i, Service(customer, Str(i["SubscriptionNr"])).Service)).ToList();

Post("/Invoice/all", (r, _) => Invoices(Customer(r), Numbers(r["ServiceItems"]).ToList(), Num(r["Months"])));
Post("/Invoice/byaddress", (r, _) =>
{
    var customer = Customer(r);
    var facilities = Facilities(customer).Where(f => string.Equals(Str(f["SubscriptionAddress"])?.Trim(), Str(r["Address"])?.Trim(), StringComparison.OrdinalIgnoreCase));
    return Invoices(customer, facilities.SelectMany(f => Numbers(f["Services"])).ToList(), Num(r["Months"]));
});
Post("/invoice/pdf", (r, _) =>
{
    var customer = Customer(r);
    var invoice = Objects(customer["Invoices"]).FirstOrDefault(i => Str(i["InvoiceNumber"]) == Str(r["InvoiceNo"]))
        ?? throw new ApiError(ApiError.InvoiceNotFound, $"Invoice {Str(r["InvoiceNo"])} not found");
    var (facility, service) = Service(customer, Str(invoice["SubscriptionNr"]));
    var date = Date(invoice["InvoiceDate"]);
    var period = date.AddMonths(-1);
    var used = Series.Month(service, period.Year, period.Month);
    return Results.File(Documents.Pdf(
    [
        $"Faktura {Str(invoice["InvoiceNumber"])}", "", Str(customer["UserFullname"]), Str(facility["SubscriptionAddress"]),
        $"{Str(facility["SubscriptionZipCode"])} {Str(facility["SubscriptionCity"])}", "", $"Kundnummer: {Str(customer["CustomerNumber"])}",
        $"Anläggning: {Str(invoice["SubscriptionNr"])}", $"Fakturadatum: {date:yyyy-MM-dd}", $"Förfallodatum: {date.AddDays(30):yyyy-MM-dd}",
        $"Förbrukning {period.ToString("MMMM yyyy", Sv)}: {(used ?? 0).ToString("N0", Sv)} kWh", "",
        $"Att betala: {Format(Num(invoice["Amount"]))} kr", $"Kvar att betala: {Format(Num(invoice["Balance"]))} kr",
        $"OCR: {Str(invoice["Ocr"])}", $"Betalsätt: {Str(invoice["Payment"])}"
    ]), "application/pdf");
});

// Consumption, production and spot prices

foreach (var period in new[] { "hours", "days", "months", "years" })
{
    Post($"/ConsumptionEl/{period}", (r, _) => Series.Readings(OwnService(r).Service, period, r));
    Post($"/ConsumptionFv/{period}", (r, _) => Series.Readings(OwnService(r).Service, period, r));
    Post($"/Production/{period}", (r, _) => Series.Readings(OwnService(r).Service, period, r));
}

Post("/consumptionel/comparehourvariable", (r, _) =>
{
    var customer = Customer(r);
    var el = Objects(r["services"]).Where(s => Num(s["SubscriptionType"]) == 1).Select(s => Service(customer, Str(s["SubscriptionNr"])).Service).FirstOrDefault();
    var area = Str(r["elAreaCode"]);
    double kwh = 0, hourPrice = 0, variablePrice = 0;
    var monthAverages = new Dictionary<(int, int), double?>();
    for (var day = Date(r["startDate"]).Date; el != null && Flag(el["IsHourMeasured"]) && day <= Date(r["endDate"]).Date; day = day.AddDays(1))
        for (var hour = day; hour < day.AddDays(1); hour = hour.AddHours(1))
            if (Series.Hour(el, hour) is { } used && Series.Spot(data, area, hour) is { } price)
            {
                kwh += used;
                hourPrice += used * price / 100;
                if (!monthAverages.TryGetValue((hour.Year, hour.Month), out var average))
                    monthAverages[(hour.Year, hour.Month)] = average = Series.SpotMonth(data, area, hour.Year, hour.Month);
                variablePrice += used * (average ?? price) / 100;
            }
    return kwh == 0 ? new { IsSatisfied = false } : new
    {
        IsSatisfied = true, Compare = (int?)Math.Round((variablePrice - hourPrice) / variablePrice * 100), HourPrice = (int?)Math.Round(hourPrice), VariablePrice = (int?)Math.Round(variablePrice)
    };
});

Post("/spotprices/nordpool", (r, _) =>
{
    Auth(r);
    var from = Date(r["Date"]).Date;
    var hours = Enumerable.Range(0, 72).Select(h => from.AddHours(h)).Select(h => (h, Prices: new[] { "SE1", "SE2", "SE3", "SE4" }.Select(a => Series.Spot(data, a, h)).ToList()))
        .Where(x => x.Prices.All(p => p.HasValue));
    return new[] { new { priceAtDate = Date(r["Date"]), areaStates = hours.Select(x => new
    {
        Price1 = x.Prices[0], Price2 = x.Prices[1], Price3 = x.Prices[2], Price4 = x.Prices[3], SpotDate = x.h, Status = 0
    }).ToList() } };
});
Post("/spotprices/hours", (r, _) => { Auth(r); var day = Date(r["Day"]).Date; return Enumerable.Range(0, 24).Select(h => Series.SpotPoint(day.AddHours(h), Series.Spot(data, Str(r["ElAreaCode"]), day.AddHours(h)))).ToList(); });
Post("/spotprices/days", (r, _) =>
{
    Auth(r);
    var first = new DateTime((int)Num(r["Year"]), (int)Num(r["Month"]), 1);
    return Enumerable.Range(0, DateTime.DaysInMonth(first.Year, first.Month)).Select(d => Series.SpotPoint(first.AddDays(d), Series.SpotDay(data, Str(r["ElAreaCode"]), first.AddDays(d)))).ToList();
});
Post("/spotprices/months", (r, _) =>
{
    Auth(r);
    var year = (int)Num(r["Year"]);
    return Enumerable.Range(1, 12).Select(m => Series.SpotPoint(new DateTime(year, m, 1), Series.SpotMonth(data, Str(r["ElAreaCode"]), year, m))).ToList();
});

// Monitors: daily limits on a grid-area electricity meter; an alert for each of the last seven days outside the limits.

Post("/monitor/getall", (r, _) => Customer(r)["Monitors"]);
Post("/monitor/get", (r, _) => Objects(Customer(r)["Monitors"]).Where(m => Num(m["SavedId"]) == Num(r["savedId"])).ToList());
Post("/monitor/set", (r, _) =>
{
    var customer = Customer(r);
    var found = Services(customer).FirstOrDefault(x => Str(x.Service["SubscriptionNr"]) == Str(r["SubscriptionNr"]));
    if (found.Service == null) return Saved(false, message: "Anläggningen finns inte.");
    if (!Flag(found.Facility["IsLocalNetArea"]) || Num(found.Service["SubscriptionType"]) != 1 || !(Flag(found.Service["IsHourMeasured"]) || Flag(found.Service["ShowDay"])))
        return Saved(false, message: "Bevakning kan inte ställas in för den här anläggningen.");
    if (r["LowerLimit"] is JsonValue && r["UpperLimit"] is JsonValue && Num(r["LowerLimit"]) > Num(r["UpperLimit"]))
        return Saved(false, message: "Den undre gränsen är högre än den övre.");
    var monitors = customer["Monitors"].AsArray();
    var id = (int)Num(r["SavedId"]) > 0 ? (int)Num(r["SavedId"]) : store.NextId();
    var existing = Objects(monitors).FirstOrDefault(m => Num(m["SavedId"]) == id);
    if (existing != null) monitors.Remove(existing);
    monitors.Add(new JsonObject
    {
        ["SavedId"] = id, ["SubscriptionNr"] = Str(r["SubscriptionNr"]), ["Name"] = Str(r["Name"]) ?? Str(found.Facility["Name"]),
        ["LowerLimit"] = Clone(r["LowerLimit"]), ["UpperLimit"] = Clone(r["UpperLimit"]), ["Active"] = Flag(r["Active"])
    });
    return Saved(true, id);
});
Post("/monitor/getalltrigged", (r, _) =>
{
    var customer = Customer(r);
    return Objects(customer["Monitors"]).Where(m => Flag(m["Active"])).SelectMany(m =>
    {
        var (facility, service) = Service(customer, Str(m["SubscriptionNr"]));
        return Enumerable.Range(1, 7).Select(d => Now.Date.AddDays(-d)).Select(day => (day, value: Series.Day(service, day)))
            .Where(x => x.value is { } v && (m["LowerLimit"] is JsonValue && v < Num(m["LowerLimit"]) || m["UpperLimit"] is JsonValue && v > Num(m["UpperLimit"])))
            .Select(x => new
            {
                SubscriptionNr = Str(m["SubscriptionNr"]), LowerLimit = m["LowerLimit"] is JsonValue ? (int?)Num(m["LowerLimit"]) : null,
                UpperLimit = m["UpperLimit"] is JsonValue ? (int?)Num(m["UpperLimit"]) : null, Active = true, SubscriptionName = Str(facility["Name"]),
                Consumption = (double?)Math.Round(x.value.Value, 1), CategoryId = 1, Description = "Dygnsförbrukning utanför gränserna",
                ReadingDate = x.day, NotificationDate = x.day.AddDays(1).AddHours(7),
                NotificationMessage = $"{Str(facility["Name"])}: förbrukningen {x.day:d MMM} var {x.value.Value.ToString("N1", Sv)} kWh, utanför din bevakning."
            });
    }).OrderByDescending(a => a.NotificationDate).ToList();
});

// Weather by position

Post("/weather/geometry", (r, _) =>
{
    var zip = Str(r["subscriptionId"]) ?? "";
    var facility = Facilities(Customer(r)).FirstOrDefault(f => Str(f["SubscriptionZipCode"]) == zip && f["PostalLatitude"] != null);
    if (facility != null) return new { Latitude = Num(facility["PostalLatitude"]), Longitude = Num(facility["PostalLongitude"]) };
    var place = Objects(data["ZipPositions"]).Where(p => zip.StartsWith(Str(p["Zip"]))).MaxBy(p => Str(p["Zip"]).Length)
        ?? throw new ApiError(ApiError.ObjectNotFound, $"No position for {zip}");
    return new { Latitude = Num(place["Latitude"]), Longitude = Num(place["Longitude"]) };
});
Post("/weather/currentweatheryrno", (r, _) =>
{
    Auth(r);
    // yr.no serves real forecasts, while this stub invents the weather. It picks the station
    // nearest by squared degree difference and takes that station's mean temperature for the
    // month. It adds a daily swing of three degrees that peaks at 15:00 (cos 0 gives +3) and
    // bottoms at 03:00 (−3). Before 06:00 and from 21:00, it turns the month's day symbol into its
    // night form.
    var station = Objects(data["Weather"]).MinBy(w => Math.Pow(Num(w["Latitude"]) - Num(r["latitude"]), 2) + Math.Pow(Num(w["Longitude"]) - Num(r["longitude"]), 2));
    var now = Now;
    var symbol = Str(station["Symbols"][now.Month - 1]);
    return new
    {
        AirTemperature = (double?)Math.Round(Num(station["MonthTemps"][now.Month - 1]) + 3 * Math.Cos((now.Hour - 15) * Math.PI / 12), 1),
        SymbolCode = now.Hour is < 6 or >= 21 ? symbol.Replace("_day", "_night") : symbol
    };
});

// Smart control

JsonObject SmartControlCustomer(JsonObject r) =>
    Customer(r) is var c && Flag(c["ShowSmartControl"]) ? c : throw new ApiError(ApiError.SmartControlSubscriptionNotValid, "Smart control is not offered to this customer");
JsonObject Device(JsonObject customer, JsonObject r) => Objects(customer["Devices"]).FirstOrDefault(d => Str(d["Id"]) == Str(r["deviceId"]))
    ?? throw new ApiError(ApiError.SmartControlError, $"Unknown device {Str(r["deviceId"])}");
string Area(JsonObject customer, JsonObject device) => Str(Service(customer, Str(device["SubscriptionNr"])).Facility["ElAreaCode"]);

Post("/SmartControl/ejwt", (r, http) =>
{
    var customer = SmartControlCustomer(r);
    var expires = DateTimeOffset.UtcNow.AddHours(1);
    var claims = Convert.ToBase64String(JsonSerializer.SerializeToUtf8Bytes(new { sub = Str(customer["CustomerNumber"]), exp = expires.ToUnixTimeSeconds() }));
    return new { Token = $"{Convert.ToBase64String("{\"alg\":\"none\"}"u8.ToArray())}.{claims}.", ExpiresAt = expires.ToUnixTimeSeconds(), GetUrl = $"{http.Scheme}://{http.Host}/smartcontrol/web?jwt=" };
});
app.MapGet("/smartcontrol/web", () => Results.Content("<html><body><h1>Smart styrning</h1></body></html>", "text/html"));
Post("/smartcontrol/manufacturers", (r, _) => { SmartControlCustomer(r); return data["Manufacturers"]; });
Post("/smartcontrol/onboardinglink", (r, http) =>
{
    var customer = SmartControlCustomer(r);
    Service(customer, Str(r["subscriptionno"]));
    var code = Guid.NewGuid().ToString("N");
    store.Onboardings[code] = (customer, Str(r["manufacturerId"]), Str(r["subscriptionno"]));
    return $"{http.Scheme}://{http.Host}/smartcontrol/onboard?code={code}";
});
// Opening the onboarding link connects the manufacturer's first model to the subscription.
app.MapGet("/smartcontrol/onboard", (string code) =>
{
    lock (store)
    {
        if (!store.Onboardings.Remove(code, out var onboarding)) return Results.NotFound();
        var maker = Objects(data["Manufacturers"]).First(m => Str(m["ID"]) == onboarding.Manufacturer);
        var model = Objects(maker["Models"]).First();
        onboarding.Customer["Devices"].AsArray().Add(new JsonObject
        {
            ["Id"] = $"dev-{store.NextId()}", ["SubscriptionNr"] = onboarding.SubscriptionNr, ["Name"] = $"{Str(maker["Label"])} {Str(model["Model"])}",
            ["Manufacturer"] = Str(maker["ID"]), ["LogoURL"] = Str(maker["LogoURL"]), ["ProductType"] = (int)Num(maker["Type"]), ["Integration"] = Str(maker["Aggregator"]),
            ["Connected"] = true, ["OptimizationSupported"] = Flag(model["Spo"]), ["OptimizationEnabled"] = false, ["DailyKwh"] = 6,
            ["Measurements"] = new JsonObject(), ["Settings"] = new JsonObject(), ["Insights"] = new JsonObject()
        });
        return Results.Content($"<html><body><h1>{Str(maker["Label"])} är ansluten</h1></body></html>", "text/html");
    }
});
Post("/smartcontrol/devicesv3", (r, _) =>
{
    var customer = SmartControlCustomer(r);
    Service(customer, Str(r["subscriptionno"]));
    var month = new DateTime(Now.Year, Now.Month, 1);
    return Objects(customer["Devices"]).Where(d => Str(d["SubscriptionNr"]) == Str(r["subscriptionno"])).Select(d =>
    {
        var dto = Clone(d);
        var (cost, savings) = Series.Charging(data, Area(customer, d), d, month, Now.Date);
        dto["Insights"]["MonthlyCost"] = cost;
        dto["Insights"]["MonthlySavings"] = savings;
        return dto;
    }).ToList();
});
Post("/smartcontrol/setdevicesettingsv3", (r, _) =>
{
    var device = Device(SmartControlCustomer(r), r);
    device["Settings"] = Clone(r["deviceSettings"]);
    return true;
});
Post("/smartcontrol/setdevicespo", (r, _) =>
{
    var device = Device(SmartControlCustomer(r), r);
    if (!Flag(device["OptimizationSupported"])) return false;
    device["OptimizationEnabled"] = Flag(r["optimizationEnabled"]);
    return true;
});
Post("/smartcontrol/devicecostandsavings", (r, _) =>
{
    var customer = SmartControlCustomer(r);
    var device = Device(customer, r);
    var (cost, savings) = Series.Charging(data, Area(customer, device), device, Date(r["fromDate"]), Date(r["toDate"]));
    return new { Cost = (double?)cost, Savings = (double?)savings };
});
Post("/smartcontrol/removedevice", (r, _) =>
{
    var customer = SmartControlCustomer(r);
    var device = Objects(customer["Devices"]).FirstOrDefault(d => Str(d["Id"]) == Str(r["deviceId"]));
    return device != null && customer["Devices"].AsArray().Remove(device);
});

// Consent per electricity subscription, for smart control and smart insights alike: NoService 0, NotApproved 1, ApprovedNoData 2, Approved 3.
int ConnectStatus(JsonObject r, string group)
{
    var customer = Customer(r);
    var found = Services(customer).FirstOrDefault(x => Str(x.Service["SubscriptionNr"]) == Str(r["subscriptionNr"]) && Num(x.Service["SubscriptionType"]) == 1);
    if (found.Service == null || !Flag(customer["Show" + group])) return 0;
    if (!Flag(customer["Consents"][group][Str(r["subscriptionNr"])])) return 1;
    return Flag(found.Service["IsHourMeasured"]) ? 3 : 2;
}
object SetConsent(JsonObject r, string group)
{
    var customer = Customer(r);
    var (_, service) = OwnService(r);
    if (Num(service["SubscriptionType"]) != 1) return Saved(false, message: "Samtycke gäller bara elabonnemang.");
    customer["Consents"][group][Str(r["subscriptionNr"])] = Flag(r["consentviceApproved"]);
    return Saved(true);
}
Post("/smartcontrol/serviceconnectstatus", (r, _) => ConnectStatus(r, "SmartControl"));
Post("/smartcontrol/setserviceconsentvice", (r, _) => SetConsent(r, "SmartControl"));
Post("/smartinsights/serviceconnectstatus", (r, _) => ConnectStatus(r, "SmartInsights"));
Post("/smartinsights/setserviceconsentvice", (r, _) => SetConsent(r, "SmartInsights"));

// Smart insights: the home profile's options with the customer's answers, and what follows from them and the readings.

(JsonObject Customer, JsonObject Service, JsonObject Answers) Insights(JsonObject r)
{
    var customer = Customer(r);
    var found = Services(customer).FirstOrDefault(x => Str(x.Service["SubscriptionNr"]) == Str(r["SubscriptionNr"]) && Num(x.Service["SubscriptionType"]) == 1);
    if (!Flag(customer["ShowSmartInsights"]) || found.Service == null)
        throw new ApiError(ApiError.SmartInsightsSubscriptionNotValid, "Smart insights is not offered for this subscription");
    var profiles = customer["HomeProfiles"].AsObject();
    if (profiles[Str(r["SubscriptionNr"])] is not JsonObject answers) profiles[Str(r["SubscriptionNr"])] = answers = new JsonObject();
    return (customer, found.Service, answers);
}
string[] Sections = ["Properties", "Cooking", "Appliances", "FridgesAndFreezers", "Extras"];
IEnumerable<JsonObject> Options() => Sections.SelectMany(s => Objects(data["HomeProfile"][s]));
JsonObject HomeProfile(JsonObject answers)
{
    var profile = new JsonObject();
    foreach (var section in Sections)
        profile[section] = new JsonArray(Objects(data["HomeProfile"][section]).Select(o =>
        {
            var option = Clone(o);
            var answer = answers[Str(o["Key"])];
            option[Num(o["DataType"]) switch { 2 => "ValueStringMulti", 3 => "ValueNumber", _ => "ValueString" }] = Clone(answer);
            return (JsonNode)option;
        }).ToArray());
    return profile;
}
int ProfileCompletion(JsonObject answers) => (int)Math.Round(100.0 * Options().Count(o => answers[Str(o["Key"])] != null) / Options().Count());
JsonObject CompleteAnswers(JsonObject r)
{
    var (_, _, answers) = Insights(r);
    return Options().Where(o => Flag(o["IsRequired"])).All(o => answers[Str(o["Key"])] != null)
        ? answers : throw new ApiError(ApiError.SmartInsightsHomeProfileIncomplete, "The home profile lacks required answers");
}
// FromDate/ToDate come as yyyy-MM-dd; other short date forms are read as well.
DateTime ShortDate(JsonNode node) => new[] { CultureInfo.InvariantCulture, CultureInfo.GetCultureInfo("en-GB"), Sv, CultureInfo.CurrentCulture }
    .Select(c => DateTime.TryParse(Str(node), c, DateTimeStyles.None, out var d) ? d : (DateTime?)null).First(d => d.HasValue).Value.Date;

Post("/smartinsights/homeprofile", (r, _) => HomeProfile(Insights(r).Answers));
Post("/smartinsights/completionhomeprofile", (r, _) => ProfileCompletion(Insights(r).Answers));
Post("/smartinsights/updatehomeprofile", (r, _) =>
{
    var (_, _, answers) = Insights(r);
    foreach (var option in Sections.SelectMany(s => Objects(r["HomeProfile"]?[s])))
    {
        var value = option[Num(option["DataType"]) switch { 2 => "ValueStringMulti", 3 => "ValueNumber", _ => "ValueString" }];
        if (value == null) answers.Remove(Str(option["Key"]));
        else answers[Str(option["Key"])] = Clone(value);
    }
    return HomeProfile(answers);
});
Post("/smartinsights/energyusagecategories", (r, _) =>
{
    var answers = CompleteAnswers(r);
    var (from, to) = (ShortDate(r["FromDate"]), ShortDate(r["ToDate"]));
    var total = Series.Between(Insights(r).Service, from, to.AddDays(-1));
    var categories = Objects(data["EnergyCategories"]).Where(c => c["Key"] == null || Str(answers[Str(c["Key"])]) == Str(c["Value"])).ToList();
    var shares = categories.Sum(c => Num(c["Share"]));
    return new
    {
        Accuracy = ProfileCompletion(answers) == 100 ? "High" : "Medium", TotalValue = Math.Round(total, 1), From = $"{from:yyyy-MM-dd}", To = $"{to:yyyy-MM-dd}", Unit = "kWh",
        Breakdown = categories.Select(c => new { Category = Str(c["Category"]), Value = Math.Round(total * Num(c["Share"]) / shares, 1), Percentage = Math.Round(100 * Num(c["Share"]) / shares, 1) }).ToList()
    };
});
Post("/smartinsights/compforecastsimilarhomes", (r, _) =>
{
    var answers = CompleteAnswers(r);
    var service = Insights(r).Service;
    var (from, to) = (ShortDate(r["FromDate"]), ShortDate(r["ToDate"]));
    double? Percent(double? value, double? other) => value.HasValue && other is > 0 ? Math.Round((value.Value - other.Value) / other.Value * 100, 1) : null;
    // The period runs up to ToDate, which it does not include.
    var current = Series.Between(service, from, to.AddDays(-1));
    var previous = Series.Between(service, from.AddMonths(-1), to.AddMonths(-1).AddDays(-1));
    var similar = Math.Round(current * Num(data["SimilarHomesFactor"]), 1);
    var housing = Objects(data["HomeProfile"]["Properties"][0]["PossibleValues"]).FirstOrDefault(v => Str(v["Value"]) == Str(answers["house_type"]));
    var monthStart = new DateTime(from.Year, from.Month, 1);
    double? MonthValue(DateTime m) => Series.Month(service, m.Year, m.Month);
    int DaysRead(DateTime m) => Enumerable.Range(0, DateTime.DaysInMonth(m.Year, m.Month)).Count(d => Series.Day(service, m.AddDays(d)) != null);
    // A month still being read is compared with the same days of the other month.
    double? Compared(DateTime m, DateTime other) => DaysRead(m) is var read && read == DateTime.DaysInMonth(m.Year, m.Month) ? MonthValue(other)
        : read > 0 ? Series.Between(service, other, other.AddDays(read - 1)) : null;
    return new
    {
        CurrentMonth = new
        {
            Current = new { Value = (double?)Math.Round(current, 1), From = from, To = (DateTime?)to },
            Previous = new { Value = (double?)Math.Round(previous, 1), From = from.AddMonths(-1), To = (DateTime?)to.AddMonths(-1) },
            SimilarHomes = new { Value = (double?)similar, From = from, To = (DateTime?)to },
            CompPrevMonthPerc = Percent(current, previous), CompSimilarHomesPerc = Percent(current, similar),
            SimilarHomesFilter = $"{Str(housing?["Name"])}, {Num(answers["living_area"])} m², {Num(answers["persons"])} personer"
        },
        PrevMonths = Enumerable.Range(0, 13).Select(i => monthStart.AddMonths(-i)).Select(m => new
        {
            Value = MonthValue(m), From = m, CompPrevMonthPerc = Percent(MonthValue(m), Compared(m, m.AddMonths(-1))), CompPrevYearPerc = Percent(MonthValue(m), Compared(m, m.AddYears(-1)))
        }).ToList(),
        // The month's forecast: what is read so far and the month's daily kWh for each day left.
        Forecast = (monthStart.AddMonths(1) > Now ? new[] { monthStart } : []).Select(m => new
        {
            Value = (double?)Math.Round((MonthValue(m) ?? 0) + Num(service["DailyKwhByMonth"][m.Month - 1]) * (DateTime.DaysInMonth(m.Year, m.Month) - DaysRead(m))),
            From = m, To = (DateTime?)m.AddMonths(1)
        }).ToList(),
        Resolution = "Month"
    };
});

JsonObject Advice(JsonObject customer, string subscriptionNr, JsonObject advice)
{
    var dto = Clone(advice);
    if (customer["AdviceStatus"]?[subscriptionNr]?[Str(advice["Id"])] is JsonObject status)
        foreach (var field in status) dto[field.Key] = Clone(field.Value);
    dto["Status"] ??= 0;
    return dto;
}
Post("/smartinsights/energyadvisor", (r, _) =>
{
    // A customer without smart insights has no advice.
    if (!Flag(Customer(r)["ShowSmartInsights"])) return new { Advices = new List<JsonObject>() };
    var (customer, _, _) = Insights(r);
    return new { Advices = Objects(data["EnergyAdvice"]).OrderByDescending(a => Num(a["Relevance"])).Select(a => Advice(customer, Str(r["SubscriptionNr"]), a)).ToList() };
});
Post("/smartinsights/updateenergyadvice", (r, _) =>
{
    var (customer, _, _) = Insights(r);
    var advice = Objects(data["EnergyAdvice"]).FirstOrDefault(a => Str(a["Id"]) == Str(r["AdviceId"])) ?? throw new ApiError(ApiError.ObjectNotFound, "Unknown advice");
    var statuses = (customer["AdviceStatus"] ??= new JsonObject()).AsObject();
    var forSubscription = (statuses[Str(r["SubscriptionNr"])] ??= new JsonObject()).AsObject();
    var status = (int)Num(r["AdviceStatus"]);
    forSubscription[Str(advice["Id"])] = new JsonObject
    {
        ["Status"] = status, ["UpdatedStatusAt"] = Iso(Now), ["ActivatedAt"] = status == 3 ? Iso(Now) : null
    };
    return Advice(customer, Str(r["SubscriptionNr"]), advice);
});

// Push notifications

Post("/notification/topics", (r, _) =>
{
    Auth(r);
    var device = ((int)Num(r["DeviceType"]) switch { 1 => "android", 2 => "ios", _ => "unknown" });
    return data["NotificationTopics"][Flag(r["IsInternal"]) ? "Internal" : "External"].AsArray().Select(t => $"{device}_{Str(t)}").ToList();
});
Post("/notification/senddeviceinfo", (r, _) =>
{
    var customer = Str(Customer(r)["CustomerNumber"]);
    if (string.IsNullOrEmpty(Str(r["DeviceToken"]))) return Saved(false, message: "Enhetens token saknas.");
    (store.PushDevices.TryGetValue(customer, out var devices) ? devices : store.PushDevices[customer] = []).Add(Str(r["DeviceToken"]));
    return Saved(true);
});
Post("/notification/deletedeviceinfo", (r, _) =>
    store.PushDevices.TryGetValue(Str(Customer(r)["CustomerNumber"]), out var devices) && devices.Remove(Str(r["DeviceToken"]) ?? ""));

// Fault reports: option trees by service (another grid owner's area gets the tree that can't be reported here), and sent reports.

Post("/Failure/errormyplacefa6", (r, _) =>
{
    var customer = Customer(r);
    string[] names = ["El", "Produktion", "Fjarrvarme"];
    return Objects(r["ServiceItems"]).Select(s =>
    {
        var (facility, _) = Service(customer, Str(s["SubscriptionNr"]));
        return Flag(facility["IsLocalNetArea"]) ? names[(int)Num(s["ServiceType"])] : "OtherNet";
    }).Distinct().Select(key => Clone(data["ErrorOptions"][key])).ToList();
});
Post("/Failure/errorotherplacefa6", (r, _) => { Auth(r); return data["ErrorOptions"]["OtherPlace"]; });
Post("/Failure/sendmail", (r, _) =>
{
    Auth(r);
    if (string.IsNullOrWhiteSpace(Str(r["Description"])))
        return new { StatusId = 0, StatusHeaderMessage = "Anmälan skickades inte", StatusMessage = "Beskriv felet och försök igen.", ErrorInfo = "Description missing" };
    var report = Clone(r);
    report["CaseNumber"] = $"FA{store.NextId()}";
    report.Remove("Dst");
    store.ErrorReports.Add(report);
    return new
    {
        StatusId = 1, StatusHeaderMessage = "Tack för din anmälan",
        StatusMessage = $"Ditt ärende har nummer {Str(report["CaseNumber"])}. Vi hör av oss på {Str(r["Phone"]) ?? Str(r["Mail"]) ?? "telefon"} om vi behöver veta mer.", ErrorInfo = (string)null
    };
});

// Operating information, its map and the app's service messages (GET, no token)

app.MapGet("/operatinginfo", () =>
{
    lock (store) return Results.Json(Objects(data["Outages"]).OrderByDescending(o => Date(o["Start"])).Select(o => new
    {
        Id = (int)Num(o["Id"]), Title = Str(o["Title"]), Comments = Str(o["Comments"]),
        Created = Date(o["Created"]).ToUniversalTime(), DisturbanceStart = Date(o["Start"]).ToUniversalTime(), DisturbanceEnd = Date(o["End"]).ToUniversalTime(),
        DisturbanceFinished = $"{Date(o["End"]):yyyy-MM-dd} klockan {Date(o["End"]):HH:mm}"
    }).ToList(), json);
});
app.MapGet("/setting/operatinginfo", () => Results.Json(data["OperatingInfoSetting"], json));
app.MapGet("/outages/XMLimport/geoms.xml", () => { lock (store) return Results.Content(Documents.Kml(Objects(data["Outages"])), "application/xml"); });
app.MapGet("/serverdisturbances", (string appver) =>
{
    var version = Version.TryParse(appver, out var v) ? v : new Version(0, 0);
    return Results.Json(Objects(data["ServerDisturbances"])
        .Where(d => d["AppVersionBelow"] == null || version < Version.Parse(Str(d["AppVersionBelow"])))
        .Select(d => new { Title = Str(d["Title"]), Description = Str(d["Description"]), ShowFrom = Date(d["ShowFrom"]), ShowTo = Date(d["ShowTo"]) }).ToList(), json);
});

app.Run();
