/*
 * Tests EditHomePageViewModel against WidgetSettings, an in-memory home page service, with
 * facility G1 current. The first theory sets the facility flags and the smart insights status,
 * runs OnAppearing, and compares the active and inactive widget lists by id, including which
 * widget carries each puff. The toggle test runs ToggleWidgetCommand twice on one widget and
 * checks the saved hidden list, the facility and the toggle state after each run.
 */
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.AppItems.SmartControlItems;
using ObveDex.Core.Models.Enums;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Tests;

/// <summary>Choosing the home page's widgets: which the facility can show, and hiding or showing one.</summary>
public class EditHomePageViewModelTests
{
    /// <summary>
    /// Hidden holds the hidden widget ids. SetWidgetSettings replaces the list and records the
    /// facility, and GetWidgetSettings hands out a copy, so the view model changes Hidden only by
    /// saving.
    /// </summary>
    class WidgetSettings(params string[] hidden) : IHomePageService
    {
        public List<string> Hidden { get; } = [.. hidden];
        public string SavedFor { get; private set; }
        public Task SetWidgetSettings(List<string> settings, string facilityId) { Hidden.Clear(); Hidden.AddRange(settings); SavedFor = facilityId; return Task.CompletedTask; }
        public Task SetWidgetOrderSettings(List<string> settings, string facilityId) => Task.CompletedTask;
        public Task<List<string>> GetWidgetSettings(string facilityId) => Task.FromResult(Hidden.ToList());
        public Task<List<string>> GetWidgetOrderSettings(string facilityId) => Task.FromResult<List<string>>(null);
        public void UpdateHomePageData() { }
        public event EventHandler<bool> WidgetSettingsChanged;
        public bool ShowForecastDate { get; set; }
        public void UpdateAllData() { }
        public event EventHandler<DeviceItem> AllDataChanged;
    }

    /// <summary>
    /// Each view model gets facility G1, and the toggle test expects its saves to be made for that
    /// facility.
    /// </summary>
    static EditHomePageViewModel ViewModel(WidgetSettings settings) =>
        new(settings, AppServiceFake<ISmartInsightsService>.Create()) { SubscriptionService = new FakeSubscriptions(new SubscriptionItem { GroupId = "G1" }) };

    /// <summary>
    /// Joins the ids, using the title for a widget that has no id. A null list gives an empty
    /// string, which the cases use to mean no widgets.
    /// </summary>
    static string Ids(List<EditWidgetItemViewModel> widgets) => string.Join(",", widgets?.Select(x => x.Id ?? x.TextTitle) ?? []);

    /// <summary>
    /// Fjärrvärme is active only with heating. The smart insights widgets are active only when the
    /// status is Approved and the profile completion is 50; Approved with 10 still leaves them
    /// inactive.
    /// </summary>
    [Theory]
    [InlineData(false, SIConnectStatusType.NotApproved, 50, "spotpricewidget,invoiceswidget,consumptionwidget", "", "fjarrvarmewidget", "similarhomeswidget,previousmonthswidget,forecastwidget")]
    [InlineData(true, SIConnectStatusType.Approved, 50, "spotpricewidget,invoiceswidget,consumptionwidget,fjarrvarmewidget", "similarhomeswidget,previousmonthswidget,forecastwidget", "", "")]
    [InlineData(false, SIConnectStatusType.Approved, 10, "spotpricewidget,invoiceswidget,consumptionwidget", "", "fjarrvarmewidget", "similarhomeswidget,previousmonthswidget,forecastwidget")]
    public void The_facility_and_smart_insights_decide_which_widgets_can_be_shown(bool heating, SIConnectStatusType status, int profileCompletion,
        string activeCommon, string activeInsights, string inactiveCommon, string inactiveInsights)
    {
        AppPlatformSetup.Init();
        var viewModel = ViewModel(new WidgetSettings());
        viewModel.HasElConsumption = true;
        viewModel.HasFjarrvarme = heating;
        viewModel.SmartInsightsStatus = status;
        viewModel.HomeProfileCompletion = profileCompletion;

        // The flags are set before OnAppearing, which the test expects to build the lists from
        // them.
        viewModel.OnAppearing();

        Assert.Equal((activeCommon, activeInsights), (Ids(viewModel.ActiveWidgetsCommon), Ids(viewModel.ActiveWidgetsHelkoll)));
        Assert.Equal((inactiveCommon, inactiveInsights), (Ids(viewModel.InactiveWidgetsCommon), Ids(viewModel.InactiveWidgetsHelkoll)));
        // The last inactive insights widget must carry the smart insights puff exactly when there
        // are inactive insights widgets.
        Assert.Equal(inactiveInsights != "", viewModel.InactiveWidgetsHelkoll?.LastOrDefault()?.ShowPuffSmartInsights == true);
        Assert.True(viewModel.ActiveWidgetsCommon.Last().ShowPuffHourAgreement);
        Assert.True(viewModel.InactiveWidgetsSmartControl.Last().ShowPuffSmartControl);
    }

    [Fact]
    public void Toggling_a_widget_hides_it_and_toggling_it_again_shows_it()
    {
        AppPlatformSetup.Init();
        var settings = new WidgetSettings("invoiceswidget");
        var viewModel = ViewModel(settings);
        viewModel.OnAppearing();
        var spotPrice = viewModel.ActiveWidgetsCommon.Single(x => x.Id == "spotpricewidget");
        // Because invoiceswidget starts out hidden, it must show as not toggled.
        Assert.False(viewModel.ActiveWidgetsCommon.Single(x => x.Id == "invoiceswidget").IsToggled);

        viewModel.ToggleWidgetCommand.Execute(spotPrice);
        // Hiding the widget appends its id after the one already hidden and saves the list for G1.
        // Showing it again removes only that id.
        Assert.Equal(["invoiceswidget", "spotpricewidget"], settings.Hidden);
        Assert.Equal(("G1", false), (settings.SavedFor, spotPrice.IsToggled));

        viewModel.ToggleWidgetCommand.Execute(spotPrice);
        Assert.Equal(["invoiceswidget"], settings.Hidden);
        Assert.True(spotPrice.IsToggled);
        Assert.True(viewModel.SettingsChanged);
    }
}
