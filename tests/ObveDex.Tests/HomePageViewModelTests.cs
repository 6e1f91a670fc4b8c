/*
 * Tests the home page view model, built with AppServiceFake services and FakeSubscriptions holding
 * the given facilities. One theory feeds monthly and daily chart series straight into
 * SetConsumptionValues and checks the figures for el, production and heating. The other theory
 * runs a widget's OpenPageCommand inside an AppTestShell and compares the route it reaches.
 */
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Enums;
using ObveDex.Maui.Controls.Charts;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Tests;

/// <summary>The home page: which month's use its widgets show, and where a tapped widget leads.</summary>
public class HomePageViewModelTests
{
    static HomePageViewModel ViewModel(params SubscriptionItem[] facilities) =>
        new(AppServiceFake<IOperatingInfoService>.Create(), AppServiceFake<IWeatherService>.Create(), AppServiceFake<ISpotPricesService>.Create(),
            AppServiceFake<IConsumptionService>.Create(), AppServiceFake<IInvoiceService>.Create(), AppServiceFake<IAgreementService>.Create(),
            AppServiceFake<ISmartControlService>.Create(), AppServiceFake<IServerDisturbanceService>.Create(), AppServiceFake<ISmartInsightsService>.Create(),
            AppServiceFake<IHomePageService>.Create(), AppServiceFake<IAppSettingsService>.Create(), AppServiceFake<IConsumptionElService>.Create())
        { SubscriptionService = new FakeSubscriptions(facilities) };

    /// <summary>A year of monthly points: this month's value, or (null) no month read at all.</summary>
    static ChartItem Months(float? thisMonth) => new()
    {
        Items = Enumerable.Range(1, 12).Select(month => new ChartValueItem
        {
            Date = new DateTime(DateTime.Today.Year, month, 1),
            Value = month == DateTime.Today.Month ? thisMonth ?? 0 : 10,
            MissingValue = thisMonth == null || month > DateTime.Today.Month
        }).ToList()
    };

    /// <summary>
    /// Daily points counted back from today, so Days(5, 6) gives 5 today and 6 yesterday. In the
    /// second case these add up to this month's 11.
    /// </summary>
    static ChartItem Days(params float[] values) => new()
    {
        Items = values.Select((value, day) => new ChartValueItem { Date = DateTime.Today.AddDays(-day), Value = value }).ToList()
    };

    /// <summary>
    /// With a month read, each series shows this month's value. With no month read, the days are
    /// summed. With neither, the result is -1 and the text Ingen data.
    /// </summary>
    [Theory]
    [InlineData(true, true, 100f, new float[0], 100, 20, 300, "")] // one series per service, in the services' order: El, Produktion, Fjärrvärme
    [InlineData(false, false, null, new[] { 5f, 6f }, 11, 0, 0, "")] // no month read yet: this month's days
    [InlineData(false, false, null, new float[0], -1, 0, 0, "Ingen data")] // nothing read: no data
    public void The_use_widgets_show_this_months_use(bool production, bool heating, float? elMonth, float[] elDays, int el, int produced, int heated, string elText)
    {
        AppPlatformSetup.Init();
        var viewModel = ViewModel();
        viewModel.HasElConsumption = true;
        viewModel.HasElProduction = production;
        viewModel.HasFjarrvarme = heating;
        var months = new List<ChartItem> { Months(elMonth) };
        var days = new List<ChartItem> { Days(elDays) };
        // Series are added in the order El, production, heating, and the view model is expected to
        // read them by position.
        if (production) { months.Add(Months(20)); days.Add(Days()); }
        if (heating) { months.Add(Months(300)); days.Add(Days()); }

        // The second argument gets one series for each month list, with every month marked
        // missing.
        viewModel.SetConsumptionValues(months, months.Select(_ => Months(null)).ToList(), days);

        Assert.Equal((el, produced, heated), (viewModel.ElConsumption, viewModel.ElProduction, viewModel.Fjarrvarme));
        // The text is checked only in the case that expects one.
        Assert.Equal(elText, elText == "" ? "" : viewModel.ConsumptionString);
    }

    [Theory]
    [InlineData(PageName.SpotPricePage, true, "//HomeInternal/HomePage/Spotprices")]
    [InlineData(PageName.InvoicesPage, true, "//HomeInternal/InvoicesPage")]
    [InlineData(PageName.InvoicesPage, false, "//HomeExternal/InvoicesPageExternal")]
    [InlineData(PageName.ConsumptionPage, false, "//HomeExternal/ConsumptionPageExternal")]
    [InlineData(PageName.ServicesPageFjarrvarme, true, "//HomeInternal/ConsumptionPage/ServicesPage")]
    [InlineData(PageName.SmartControlPage, true, "//HomeInternal/HomePage/SmartControlPage")]
    public async Task A_widget_opens_the_page_of_its_kind(PageName page, bool localNetArea, string location)
    {
        using var shell = new AppTestShell();
        // IsLocalNetArea picks the internal or the external shell branch; for example, invoices
        // lead to InvoicesPage or to InvoicesPageExternal.
        var viewModel = ViewModel(new SubscriptionItem { GroupId = "G1", IsLocalNetArea = localNetArea });
        // Starting on that branch's home page gives the route from which the widget's page is
        // reached.
        await shell.Shell.GoToAsync(localNetArea ? "//HomeInternal/HomePage" : "//HomeExternal/HomePageExternal");
        var widget = new WidgetItemViewModel { Id = "widget", PageName = page, Object = new DeviceItemViewModel() };

        Assert.Equal(location, await shell.LocationAfter(() => viewModel.OpenPageCommand.Execute(widget)));
    }
}
