/*
 * The core's services, registered as the app registers them, against the backend stand-in started
 * by BackendFixture; every expected value follows from stubs/Backend/data.json.
 */
using System.Globalization;
using System.Text;
using ObveDex.Core;
using ObveDex.Core.Exceptions;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.AppItems.MapItems;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Tests;

/// <summary>
/// Tests in one xUnit collection run one after another, never in parallel, so they can share the
/// injected fixture and the stored login state.
/// </summary>
[Collection("Backend")]
public class BackendTests
{
    /// <summary>
    /// Resolves the core's services with Get&lt;T&gt;() and records the names of opened PDFs in
    /// OpenedPdfs.
    /// </summary>
    private readonly BackendFixture backend;

    /// <summary>
    /// xUnit constructs the class once per test, so the wait happens before every test.
    /// </summary>
    public BackendTests(BackendFixture backend)
    {
        AppPlatformSetup.WaitUntilQuiet(); // the loads that an app test of this collection set going share the app's database
        this.backend = backend;
    }

    /// <summary>
    /// SubscriptionNr of the villa's El service, used to pick out its monitor.
    /// </summary>
    private const string VillaEl = "735999100000012345";

    /// <summary>
    /// Asserts that the login succeeds, then returns that user's subscriptions; the default user
    /// has the villa and the cottage, "erik.j" has only the apartment.
    /// </summary>
    private async Task<List<SubscriptionItem>> LoginAsync(string username = "anna.lindqvist", string password = "Sommar2024")
    {
        Assert.True(await backend.Get<ILoginService>().LoginAsync(username, password));
        return await backend.Get<ISubscriptionService>().GetSubscriptionsAsync();
    }

    /// <summary>
    /// Single throws unless exactly one facility has this GroupId.
    /// </summary>
    private async Task<SubscriptionItem> VillaAsync() => (await LoginAsync()).Single(x => x.GroupId == "G100234-1");

    /// <summary>The QR flow: the order completes for the stored personal number, whose first user then logs in.</summary>
    private async Task BankIdLoginAsync()
    {
        var bankId = backend.Get<ILoginBankIdService>();
        var order = await bankId.AutostartAuthBankIdAsync();
        // Takes the first user of the completed order and logs in with that user's own order ref.
        var user = (await bankId.CompleteAuthBankIdAsync(order.BankIdAutoStartToken, order.BankIdOrderRef, order.ResponseDate))[0];
        Assert.True(await bankId.BankIdLoginAsync(user.UserId, user.BankIdOrderRef));
    }

    [Fact]
    public async Task LoginRenewsTheSessionAndLogoutEndsIt()
    {
        // Stores the villa user's monitors, logs in as a second user whose token renews, then logs
        // out: the token and the stored monitors are gone, and the old token, put back, no longer
        // renews.
        var monitors = backend.Get<IMonitorService>();
        await VillaAsync();
        await monitors.GetMonitorsAsync();
        Assert.NotEmpty(await monitors.LoadAllMonitorsAsync()); // the villa's monitor, stored
        var apartment = Assert.Single(await LoginAsync("erik.j", "Vinter2024"));
        Assert.Equal("Lägenhet Storgatan", apartment.Name);
        // Kept so it can be put back after logout.
        var token = await SecureRepository.Current.LoadAsync<string>("Token");
        Assert.True(await backend.Get<IRefreshDstService>().TryRenewAsync());

        Assert.True(await backend.Get<ILogoutService>().LogoutAsync());

        Assert.Null(await SecureRepository.Current.LoadAsync<string>("Token"));
        Assert.Empty(await monitors.LoadAllMonitorsAsync()); // the next user's list is synced afresh
        // With the logged-out token restored, renewal fails, so logout also ended it on the
        // backend.
        await SecureRepository.Current.SaveAsync("Token", token);
        Assert.False(await backend.Get<IRefreshDstService>().TryRenewAsync());
    }

    /// <summary>
    /// A wrong password yields the backend's message followed by the username hint; an empty
    /// username yields the general technical-error text.
    /// </summary>
    [Theory]
    [InlineData("anna.lindqvist", "fel", "Felaktigt användarnamn eller lösenord.\n\nAnvändarnamn är personnummer")]
    [InlineData("", "Sommar2024", "Ett tekniskt fel uppstod. Försök logga in igen.")]
    public async Task RefusedLoginsShowTheirMessage(string username, string password, string message)
    {
        var refused = await Assert.ThrowsAsync<LoginFailedException>(() => backend.Get<ILoginService>().LoginAsync(username, password));

        // StartsWith lets the message continue past the expected text.
        Assert.StartsWith(message, refused.Message);
    }

    [Fact]
    public async Task BankIdLoginCompletesOnTheSecondCheck()
    {
        var bankId = backend.Get<ILoginBankIdService>();
        var order = await bankId.AutostartAuthBankIdAsync();
        // The QR image comes back as base64 PNG; bytes 1 to 3 of the PNG signature spell "PNG".
        var qrCode = Convert.FromBase64String(await bankId.GenerateQrCodeAsync(order.BankIdAutoStartToken, order.BankIdOrderRef, order.ResponseDate));
        Assert.Equal("PNG", Encoding.ASCII.GetString(qrCode, 1, 3));

        // The first check is still pending (status 0); the second returns the users the personal
        // number may log in as, a person and a company.
        Assert.Equal(0, (await bankId.CheckAuthBankIdAsync(order.BankIdOrderRef)).LoginInStatus);
        var users = (await bankId.CheckAuthBankIdAsync(order.BankIdOrderRef)).Users;
        Assert.Equal(["Anna Lindqvist", "Lindqvist Konsult AB"], users.Select(user => user.UserFullname));
        var user = users[0];

        // Unlike BankIdLoginAsync, this passes the order ref of the autostart order.
        Assert.True(await bankId.BankIdLoginAsync(user.UserId, order.BankIdOrderRef));
        // Exactly one user is stored afterwards, marked as a BankID login.
        Assert.Equal(LoginMethod.BankId, Assert.Single(await DatabaseRepository.Current.LoadAllAsync<UserItem>()).LoginMethod);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task AnExpiredTokenLogsInAgainWithThePasswordButEndsABankIdSession(bool bankId)
    {
        if (bankId) await BankIdLoginAsync(); else await LoginAsync();
        // A token the backend refuses makes the next call meet an expired session.
        await SecureRepository.Current.SaveAsync("Token", "expired");

        // Started but not awaited, so each branch can observe its outcome.
        var sync = backend.Get<ISubscriptionService>().SyncSubscriptionAsync();

        // A password session logs in again and stores a new token; a BankID session throws
        // SessionExpiredException instead.
        if (bankId)
            await Assert.ThrowsAsync<SessionExpiredException>(() => sync);
        else
        {
            await sync;
            Assert.NotEqual("expired", await SecureRepository.Current.LoadAsync<string>("Token"));
        }
    }

    [Fact]
    public async Task SubscriptionsHoldTheFacilitiesAndWeatherIsFoundByPosition()
    {
        var facilities = await LoginAsync();

        // Order() makes the check independent of the order the backend returns.
        Assert.Equal(["G100234-1", "G100234-2"], facilities.Select(x => x.GroupId).Order());
        Assert.All(facilities, x => Assert.True(x.IsLocalNetArea));
        var villa = facilities.Single(x => x.GroupId == "G100234-1");
        // Sorted, so the expected list follows ServiceType's own ordering.
        Assert.Equal([ServiceType.El, ServiceType.Produktion, ServiceType.Fjarrvarme], villa.Services.Select(x => x.ServiceType).Order());
        var cottage = facilities.Single(x => x.GroupId == "G100234-2");
        // The cottage has a single service, and it is not hour-measured.
        Assert.False(Assert.Single(cottage.Services).IsHourMeasured);

        // The cottage has no coordinates: its zip code gives them, and the nearest station's weather follows.
        var weather = await backend.Get<IWeatherService>().GetCurrentWeatherYrNo(cottage);
        Assert.Equal((64.95, 21.2), (cottage.PostalLatitude, cottage.PostalLongitude));
        // Expected monthly temperatures, January first; InRange allows ±3 degrees, so January
        // accepts -14 to -8.
        double[] skelleftea = [-11, -10, -5, 1, 7, 13, 16, 14, 9, 3, -4, -8];
        Assert.InRange(weather.AirTemperature.Value, skelleftea[DateTime.Now.Month - 1] - 3, skelleftea[DateTime.Now.Month - 1] + 3);
    }

    /// <summary>
    /// The same day, 10 March last year, is asked for with three period lengths, and only entries
    /// dated in March are summed: the hour case sums one day's 24 values, the month case picks the
    /// single March entry of 12.
    /// </summary>
    [Theory]
    [InlineData(ServiceType.El, PeriodType.Hour, 24, 38.0)] // the hour profile spread over a March day of 38 kWh
    [InlineData(ServiceType.Fjarrvarme, PeriodType.Day, 31, 2170.0)] // 31 March days of 70 kWh
    [InlineData(ServiceType.Produktion, PeriodType.Month, 12, 434.0)] // March: 31 days of 14 kWh
    public async Task ConsumptionSumsTheDailyValuesOfThePeriod(ServiceType serviceType, PeriodType period, int count, double march)
    {
        var villa = await VillaAsync();

        // One requested service gives one result.
        var data = Assert.Single(await backend.Get<IConsumptionService>().GetServicesConsumptionsAsync(villa, period, new DateTime(DateTime.Today.Year - 1, 3, 10), [serviceType]));

        Assert.Equal(count, data.Consumption.Count);
        Assert.DoesNotContain(data.Consumption, x => x.MissingValue);
        // The final argument compares to one decimal place.
        Assert.Equal(march, data.Consumption.Where(x => x.Date.Month == 3).Sum(x => x.Value), 1);
    }

    [Fact]
    public async Task SpotPricesFollowTheAreaAndItsProfiles()
    {
        await LoginAsync();
        var spotPrices = backend.Get<ISpotPricesService>();

        // 10 March 2025 is a Monday.
        var hours = await spotPrices.GetNordPoolSpotPricesAsync("SE3", PeriodType.Hour, new DateTime(2025, 3, 10));
        // The backend returns 24 hours per day for the latest prices.
        var latest = await spotPrices.GetNordPoolSpotHourItemsAsync("SE1");

        Assert.Equal(24, hours.Count);
        // Index 8 is the 08–09 hour; 72 × 1.1 × 1.05 × 1.32 = 109.7712, shown rounded to 109.8.
        Assert.Equal(109.8, hours[8].Price); // 72 öre x March 1.1 x Monday 1.05 x 08-09 1.32
        Assert.Equal(DateTime.Now.Hour >= 13 ? 72 : 48, latest.Count); // yesterday, today and, from 13, tomorrow
    }

    [Fact]
    public async Task InvoicesHaveTheirStatusAndAPdf()
    {
        var villa = await VillaAsync();
        var invoices = backend.Get<IInvoiceService>();

        var list = await invoices.GetInvoicesAsync(villa.Services, 12, true);
        // The PDF is written under AppDataDirectory/files with the name that the backend records
        // last in OpenedPdfs.
        await invoices.GetPDFInvoiceAsync("5100467");

        // Expected in the order the service returns, not sorted by number.
        Assert.Equal(["5100588", "7200119", "5100467", "5100350", "5100342", "5100231"], list.Select(x => x.InvoiceNumber));
        Assert.Equal([InvoiceStatus.New, InvoiceStatus.PartlyPaid, InvoiceStatus.Expired, InvoiceStatus.Transferred, InvoiceStatus.Paid, InvoiceStatus.Paid], list.Select(x => x.Status));
        Assert.True(list.Single(x => x.InvoiceNumber == "5100350").IsCreditInvoice);
        // Latin1 maps each byte to one character, so the raw PDF text can be searched.
        var pdf = Encoding.Latin1.GetString(File.ReadAllBytes(Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, "files", backend.OpenedPdfs.Last())));
        Assert.StartsWith("%PDF-1.4", pdf);
        Assert.Contains("(OCR: 51004670)", pdf);
        await invoices.GetPDFInvoiceAsync("5100350");
        // The credit invoice's PDF shows a negative amount to pay.
        Assert.Contains("(Att betala: -212,25 kr)", Encoding.Latin1.GetString(File.ReadAllBytes(Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, "files", backend.OpenedPdfs.Last()))));
        // An unknown invoice number throws instead of returning an empty file.
        await Assert.ThrowsAsync<InvoiceNotFoundException>(() => invoices.GetPDFInvoiceAsync("999"));
    }

    [Fact]
    public async Task ASignedOfferBecomesTheNextAgreement()
    {
        var villa = await VillaAsync();
        var el = villa.Services.Single(x => x.ServiceType == ServiceType.El);
        var agreements = backend.Get<IAgreementService>();
        var sign = backend.Get<ISignService>();
        // current[0] is the hour-price agreement, the one that has the two add-on offers.
        var current = await agreements.GetAgreementsAsync(villa.Services, true);
        Assert.Equal(["Elavtal Timpris", "Elnät Säkring 20A", "Fjärrvärme Villa", "Mikroproduktion Överskottsel"], current.Select(x => x.Title));
        Assert.Equal(["Bra miljöval", "Prisskydd"], current[0].AddOnOffers.Select(x => x.FriendlyName));
        // Offer 8002 is the fixed-price El offer; it links exactly one add-on.
        var fixedPrice = (await backend.Get<IOfferService>().GetOffersAsync([el], SubscrType.EL)).Single(x => x.OfferId == 8002);
        var addOn = Assert.Single(fixedPrice.LinkedAddons);

        var order = await sign.SignBankIdAsync("Elavtal Fast pris 12 mån");
        // The sign order is pending on the first check and signed on the second.
        Assert.Equal(0, (await sign.CheckBankIdSignAsync(order.BankIdOrderRef)).SignedStatus);
        Assert.Equal(1, (await sign.CheckBankIdSignAsync(order.BankIdOrderRef)).SignedStatus);
        // Signs the offer from its first start date in place of current[0], choosing both the
        // offer's product and its add-on.
        var status = await sign.SignOfferAsync(el.SourceType, el.Utility, el.SubscriptionNr, new SignAgreementItem
        {
            AgreementDate = fixedPrice.StartDates[0], OfferId = fixedPrice.OfferId, CurrentAgreementId = current[0].AgreementId, SelectedProducts = [fixedPrice.ProductId, addOn.AddOnProductId]
        });

        Assert.Equal(1, status.StatusId);
        var after = await agreements.GetAgreementsAsync(villa.Services, true);
        var next = after.Single(x => x.Title == "Elavtal Fast pris 12 månader");
        Assert.True(next.IsFutureAgreement);
        // The current agreement now ends the day before the new one begins; a start of 1 May gives
        // an end of 30 April.
        Assert.Equal(next.AgreementBegin.AddDays(-1), after.Single(x => x.Title == "Elavtal Timpris").AgreementEnd);
        // The chosen add-on shows up as an agreement of its own.
        Assert.Contains(after, x => x.Title == "Tillägg Bra miljöval");
    }

    [Fact]
    public async Task OperatingInfoAndTheOutageMapComeFromTheOutages()
    {
        var info = await backend.Get<IOperatingInfoService>().GetAllOperatingInfoAsync();
        var map = await backend.Get<IMapService>().GetMapAsync();

        // Expected in the order returned, not by Id.
        Assert.Equal([32, 31, 33], info.Select(x => x.Id));
        // One outage of each status; the affected customers are 142 and 37 added together.
        Assert.Equal((1, 1, 1, 142 + 37), (map.AmountOfErrors, map.AmountOfMaintenance, map.AmountOfSolved, map.AffectedCustomers));
        Assert.Equal([PlacemarkStatus.Error, PlacemarkStatus.Maintenance, PlacemarkStatus.Solved], map.placemarks.Select(x => x.Status));
        // The maintenance placemark is a line of three points; the other two are single points.
        Assert.Equal([1, 3, 1], map.placemarks.Select(x => x.Points.Count));
        Assert.Equal(300, (await backend.Get<ISettingService>().GetUpdateIntervalAsync()).MapRefreshTime);
        // The first item's title, with the number of further items in parentheses.
        Assert.Equal("Planerat underhåll (+1)", await backend.Get<IServerDisturbanceService>().FirstTitleAndNumberOfItemsAsync("1.5.0"));
    }

    [Fact]
    public async Task FaultReportsOfferTheTreeOfEachPlaceAndTakeTheReport()
    {
        await LoginAsync();
        var options = backend.Get<IGetErrorReportService>();
        await options.SyncLannoZaNetErrorOptionsAsync();
        await options.SyncErrorOptionsOtherPlaceAsync();

        // The tree runs facility, then service, then option; option 13 under El asks the user to
        // call.
        var villa = (await options.GetErrorOptionsLannoZaNetAsync()).Options.Single(x => x.GroupId == "G100234-1");
        Assert.Equal(["El", "Fjärrvärme", "Produktion"], villa.Options.Select(x => x.Title).Order());
        Assert.Equal(ErrorReportType.Call, villa.Options.Single(x => x.Title == "El").Options.Single(x => x.Id == 13).ErrorReport.Type);
        Assert.Equal(3, (await options.GetErrorOptionsOtherPlaceNetAsync()).Options.Count);
        // Errorflow holds the titles chosen on the way down the tree.
        var sent = await backend.Get<ISendErrorReportService>().SendErrorReportAsync(new SendErrorReportItem
        {
            GroupId = "G100234-1", Description = "Ingen ström sedan klockan åtta", Errorflow = ["El", "Strömmen är borta"], Phone = "070-1234567"
        });
        Assert.True(sent.IsSuccess);
        // The status message repeats the phone number given.
        Assert.Contains("070-1234567", sent.StatusMessage);

        // Another grid owner's area: the tree ends in a web page, not a report.
        await LoginAsync("erik.j", "Vinter2024");
        // Outside areas have a sync and a read of their own.
        await options.SyncOutsideSkeNetErrorAsync();
        var apartment = Assert.Single((await options.GetErrorOptionsOutsideLannoZaNetAsync()).Options);
        Assert.Equal(ErrorReportType.Webpage, Assert.Single(Assert.Single(apartment.Options).Options).ErrorReport.Type);
    }

    [Fact]
    public async Task MonitorsAlertOnDaysOverTheLimitAndKeepNewLimits()
    {
        await LoginAsync();
        var monitors = backend.Get<IMonitorService>();

        // Picks the villa's El monitor by its subscription number.
        var villa = (await monitors.GetMonitorsAsync()).Single(x => x.SubscriptionNr == VillaEl);
        var alerts = await monitors.GetAllMonitorTriggedItemsAsync();
        villa.UpperLimit = 80;
        await monitors.SetMonitorAsync(villa);
        await monitors.SyncMonitorsAsync();

        Assert.Equal((501, true), (villa.SavedId, villa.CanHaveMonitor));
        Assert.Equal(7, alerts.Count); // every one of the last seven days is over 12 kWh
        Assert.All(alerts, x => Assert.True(x.Consumption > 12));
        // After the sync, the saved monitor 501 holds the new limit of 80.
        Assert.Equal(80, (await monitors.LoadMonitorAsync(501)).Single().UpperLimit);
        Assert.False((await monitors.GetMonitorsAsync()).Single(x => x.SubscriptionNr == "735999100000023456").CanHaveMonitor); // the cottage's meter is read monthly
        // Saving a monitor for the monthly-read meter throws instead of storing it.
        await Assert.ThrowsAsync<MonitorCannotBeSavedException>(() => monitors.SetMonitorAsync(new MonitorItem { SubscriptionNr = "735999100000023456", UpperLimit = 5, Active = true }));
    }

    [Fact]
    public async Task SmartControlConnectsDevicesAndCountsTheirSavings()
    {
        var villa = await VillaAsync();
        var smartControl = backend.Get<ISmartControlService>();
        Assert.Equal(["Tesla", "Volvo", "Easee", "NIBE"], (await smartControl.GetCompatibleManufacturersAsync()).Select(x => x.Name));
        // The villa's services are approved for smart control.
        Assert.Equal(SIConnectStatusType.Approved, await smartControl.GetServiceConnectStatusAsync(villa.Services));
        var car = Assert.Single(await smartControl.GetDevicesAsync(villa.Services));
        // The seven full days up to and including yesterday.
        var (from, to) = (DateTime.Today.AddDays(-7), DateTime.Today.AddDays(-1));
        Assert.True((await smartControl.GetDeviceCostAndSavingsAsync(car, from, to)).Savings > 0);

        // With optimization off, the same week shows no savings.
        car.OptimizationEnabled = false;
        Assert.True(await smartControl.SetDeviceSPOAsync(car));
        Assert.Equal(0, (await smartControl.GetDeviceCostAndSavingsAsync(car, from, to)).Savings);

        // Opens the onboarding link as a browser would; once it succeeds, the charger appears as a
        // second device.
        using (var browser = new HttpClient())
            (await browser.GetAsync(await smartControl.GetOnboardingLinkAsync(villa.Services, "easee"))).EnsureSuccessStatusCode();
        var charger = (await smartControl.GetDevicesAsync(villa.Services)).Single(x => x.DeviceId != car.DeviceId);
        Assert.Equal("Easee Easee Home", charger.Name);
        Assert.True(await smartControl.RemoveDeviceAsync(charger));

        var apartment = Assert.Single(await LoginAsync("erik.j", "Vinter2024"));
        // The apartment's services are refused with SmartControlErrorException.
        await Assert.ThrowsAsync<SmartControlErrorException>(() => smartControl.GetDevicesAsync(apartment.Services));
    }

    [Fact]
    public async Task SmartInsightsFollowTheHomeProfileAndTheReadings()
    {
        CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("en-GB"); // a phone whose short date puts the day first
        var villa = await VillaAsync();
        var insights = backend.Get<ISmartInsightsService>();
        var profile = await insights.GetHomeProfileAsync(villa.Services);
        Assert.Equal("house", profile.Properties.Single(x => x.Key == "house_type").ValueString);
        // Completion is a percentage: 9 answered of 12 gives 75.
        Assert.Equal(75, await insights.CompletionHomeProfileAsync(villa.Services)); // 9 of 12 answered

        profile.Extras.Single(x => x.Key == "sauna").ValueString = "yes";
        await insights.UpdateHomeProfileAsync(villa.Services, profile);
        // The first day of last month: on 17 May, AddDays(1 - 17) gives 1 May, and AddMonths(-1)
        // gives 1 April.
        var lastMonth = DateTime.Today.AddDays(1 - DateTime.Today.Day).AddMonths(-1);
        var categories = await insights.GetEnergyCategoriesAsync(villa.Services, lastMonth, lastMonth.AddMonths(1));
        var compare = await insights.GetCompareForecastSimilarHomeAsync(villa.Services, lastMonth, lastMonth.AddMonths(1));

        // Daily consumption for each month, January first.
        double[] dailyKwh = [48, 45, 38, 30, 22, 18, 17, 18, 23, 30, 38, 46];
        Assert.Contains("other", categories.Select(x => x.Category));
        // The category percentages add up to 100, checked to whole numbers.
        Assert.Equal(100, categories.Sum(x => x.Percentage), 0);
        // The month's kWh is daily kWh times its days; April gives 30 × 30 = 900.
        Assert.Equal(dailyKwh[lastMonth.Month - 1] * DateTime.DaysInMonth(lastMonth.Year, lastMonth.Month), categories.Sum(x => x.Value), 0);
        // Similar homes are 0.92 times the current value, checked to one decimal.
        Assert.Equal(compare.CurrentMonth.Current.Value.Value * 0.92, compare.CurrentMonth.SimilarHomes.Value.Value, 1);
        var advice = await insights.GetEnergyAdvisorAsync(villa.Services);
        Assert.Equal(["adv-1", "adv-2", "adv-3"], advice.Select(x => x.Id));
        // Marking advice as implemented also sets ActivatedAt.
        var implemented = await insights.UpdateEnergyAdviceAsync(villa.Services, "adv-1", EnergyAdviceStatus.Implemented);
        Assert.Equal(EnergyAdviceStatus.Implemented, implemented.Status);
        Assert.NotNull(implemented.ActivatedAt);
        // Withdrawing consent turns the connect status to NotApproved.
        Assert.True(await insights.SetServiceConsentviceAsync(villa.Services, false));
        Assert.Equal(SIConnectStatusType.NotApproved, await insights.GetServiceConnectStatusAsync(villa.Services));
    }

    [Fact]
    public async Task NotificationTopicsDependOnTheGridAreaAndDevicesRegister()
    {
        await LoginAsync("erik.j", "Vinter2024");
        var topics = backend.Get<IGetNotificationTopicsService>();

        // Topic names carry the device platform as a prefix; with false, iOS gets only the news
        // topic.
        Assert.Equal(["android_driftinfo", "android_bevakning", "android_nyheter"], await topics.RunAsync(DeviceType.Android, true));
        Assert.Equal(["ios_nyheter"], await topics.RunAsync(DeviceType.IOS, false));
        Assert.True((await topics.SendDeviceInfo("push-1", DeviceType.Android, "Pixel 8")).IsSaved);
        Assert.True(await topics.DeleteDeviceInfo("push-1"));
        // The second delete of the same push id returns false.
        Assert.False(await topics.DeleteDeviceInfo("push-1"));
    }
}
