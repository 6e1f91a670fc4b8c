/*
 * Builds each consumption-area page around its view model, with every service pointed at a backend
 * that always fails, and checks that the page's content loads. The remaining tests call view-model
 * rules directly. They cover how a home-profile question picks its input and stores an answer, how
 * a missing required answer stops sending, how the energy-advice tabs filter by status, and which
 * consumption point a period's value comes from. The constructor runs the platform setup before
 * every test, since xUnit creates a new instance per test.
 */
using System.Net;
using Microsoft.Maui.Controls;
using ObveDex.Core;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Enums;
using ObveDex.Core.Services;
using ObveDex.Maui;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Tests;

/// <summary>The consumption, graph, home-profile, energy-advice and spot-price pages: their XAML with their view models, and the rules those view models rest on.</summary>
public class AppConsumptionPagesTests
{
    /// <summary>
    /// Every request through this factory gets status 500 and an empty JSON body, so no page can
    /// load real data.
    /// </summary>
    static readonly IHttpClientFactory Offline = CorePlatformSetup.Backend((_, _) => (HttpStatusCode.InternalServerError, "{}"));

    // The graph's height is a share of the screen, which the phone's display gives.
    public AppConsumptionPagesTests() => AppPlatformSetup.Init();

    /// <summary>
    /// Each name maps to one arm of the switch below.
    /// </summary>
    public static TheoryData<string> Pages => new() { "Consumption", "Services", "GraphSettings", "MeasuredValue", "MoreAboutHourPrice", "HomeProfile", "EnergyAdvisor", "SpotPrice" };

    [Theory]
    [MemberData(nameof(Pages))]
    public void Each_page_loads_its_xaml_with_its_view_model(string page)
    {
        var consumption = new ConsumptionService(new ConsumptionElService(Offline), new ConsumptionFvService(Offline), new ProductionService(Offline));
        var logger = new LoggerService();
        // The consumption-related view models share the one ConsumptionService and LoggerService
        // built above. Any name not matched falls to the SpotPrice arm.
        ContentPage created = page switch
        {
            "Consumption" => new ConsumptionPage(new ConsumptionViewModel(new SmartInsightsService(Offline), consumption, new ConsumptionElService(Offline), new AgreementService(Offline), new HomePageService(logger, Offline))),
            "Services" => new ServicesPage(new ServicesViewModel(consumption, new SpotPricesService(logger, Offline), logger)),
            "GraphSettings" => new GraphSettingsPage(new GraphSettingsViewModel(consumption)),
            "MeasuredValue" => new MeasuredValuePage(new MeasuredValueViewModel(consumption)),
            "MoreAboutHourPrice" => new MoreAboutHourPricePage(new MoreAboutHourPricePageViewModel()),
            "HomeProfile" => new HomeProfilePage(new HomeProfileViewModel(new SmartInsightsService(Offline))),
            "EnergyAdvisor" => new EnergyAdvisorPage(new EnergyAdvisorViewModel(new SmartInsightsService(Offline))),
            _ => new SpotPricePage(new SpotPriceViewModel(new SpotPricesService(logger, Offline), new AgreementService(Offline))),
        };

        Assert.NotNull(created.Content);
    }

    /// <summary>
    /// Every option starts marked as missing input, with a range of 0 to 4 in steps of 1 unless
    /// given others. It has two possible values in the order house, then apartment, and an empty
    /// number validator.
    /// </summary>
    static HomeProfileOptionItemViewModel Option(SIDataType type, double min = 0, double max = 4, double step = 1) => new()
    {
        Name = "Fråga",
        DataType = type,
        IsMissingInput = true,
        Limits = new LimitsItemViewModel { Min = min, Max = max, Step = step },
        PossibleValues = [new PossibleValueItemViewModel { Name = "Villa", Value = "house" }, new PossibleValueItemViewModel { Name = "Lägenhet", Value = "apartment" }],
        ValidateNumber = new ValidatableObject<string>(),
    };

    [Fact]
    public void A_number_question_shows_a_picker_up_to_ten_steps_and_an_entry_above()
    {
        // A range of 0 to 4 in steps of 1 has four steps, so a picker shows the five values. A
        // range of 10 to 500 in steps of 5 has 98 steps, past ten, so an entry is shown instead.
        var picked = Option(SIDataType.Number, 0, 4);
        var typed = Option(SIDataType.Number, 10, 500, 5);

        Assert.True(picked.ShowLimit && !picked.ShowEntry);
        Assert.Equal([0d, 1, 2, 3, 4], picked.LimitValues);
        Assert.True(typed.ShowEntry && !typed.ShowLimit);
    }

    [Theory]
    [InlineData("double")]
    [InlineData("limit")]
    [InlineData("option")]
    [InlineData("none")]
    public void An_answer_is_stored_from_what_the_input_hands_over(string handedOver)
    {
        // What is handed to UpdateValueCommand decides the answer. A double is stored as the
        // number, and null stores nothing. The option itself stores its SelectedLimit for a number
        // question, or for a single choice the value at SelectedPropertyItem (index 1 gives
        // apartment).
        var option = Option(handedOver == "option" ? SIDataType.SingleSelect : SIDataType.Number);
        option.SelectedLimit = 3;
        option.SelectedPropertyItem = 1;

        option.UpdateValueCommand.Execute(handedOver switch { "double" => 2d, "none" => null, _ => option });

        Assert.Equal(handedOver switch { "double" => 2d, "limit" => 3d, _ => null }, option.ValueNumber);
        Assert.Equal(handedOver == "option" ? "apartment" : null, option.ValueString);
        // Handing over a double or nothing leaves IsMissingInput true; only handing over the
        // option itself clears it.
        Assert.Equal(handedOver is "double" or "none", option.IsMissingInput);
    }

    [Fact]
    public void A_single_choice_with_nothing_chosen_stores_no_answer()
    {
        var option = Option(SIDataType.SingleSelect);
        // Index -1 means nothing is chosen, so no value is stored and the input stays missing.
        option.SelectedPropertyItem = -1;

        option.UpdateValueCommand.Execute(option);

        Assert.Null(option.ValueString);
        Assert.True(option.IsMissingInput);
    }

    [Fact]
    public void Checking_options_of_a_multiple_choice_question_stores_their_values()
    {
        var option = Option(SIDataType.MultipleSelect);

        // The checked indices map to values in the order given, so [1, 0] gives apartment, then
        // house.
        option.SelectedValuesMultiPicker = [1, 0];

        Assert.Equal(["apartment", "house"], option.ValueStringMulti);
    }

    [Fact]
    public void A_home_profile_missing_a_required_answer_is_not_sent()
    {
        // IsMissingInput is preset to false while no value is stored. Sending is therefore
        // expected to check the stored value, not the flag: the answer is marked missing again and
        // its RequiredFieldText is listed.
        var viewModel = new HomeProfileViewModel(new SmartInsightsService(Offline));
        var required = Option(SIDataType.SingleSelect);
        required.IsRequired = true;
        required.IsMissingInput = false;
        required.RequiredFieldText = "Boendetyp";
        var profile = new HomeProfileItemViewModel { Properties = [required], Cooking = [], Appliances = [], CoolingEquipments = [], Extras = [] };

        viewModel.SendHomeProfileCommand.Execute(profile);

        Assert.True(viewModel.IsMissingInput);
        Assert.True(required.IsMissingInput);
        Assert.Equal(["Boendetyp"], viewModel.MissingValueList);
    }

    /// <summary>
    /// Tab 0 shows advice with no status, tab 1 implemented advice, and tab 2 both skipped and
    /// not-relevant advice, each in its group's order.
    /// </summary>
    [Theory]
    [InlineData("0", new[] { "Att göra" })]
    [InlineData("1", new[] { "Utfört" })]
    [InlineData("2", new[] { "Bortvalt", "Inaktuellt" })]
    public void The_energy_advice_tabs_show_the_tips_of_their_status(string tab, string[] shown)
    {
        var viewModel = new EnergyAdvisorViewModel(new SmartInsightsService(Offline));
        EnergyAdvisorItemViewModel Advice(string title, EnergyAdviceStatus status) => new() { Title = title, Status = status };
        viewModel.EnergyAdvices.Add(new EnergyAdviceGroup
        {
            Title = "Maj",
            Advices = [Advice("Att göra", EnergyAdviceStatus.None), Advice("Utfört", EnergyAdviceStatus.Implemented), Advice("Bortvalt", EnergyAdviceStatus.Skipped), Advice("Inaktuellt", EnergyAdviceStatus.NotRelevant)],
        });

        viewModel.SetSelectedAdvicesCommand.Execute(tab);

        Assert.Equal(shown, viewModel.FilteredEnergyAdvices.SelectMany(group => group.Advices).Select(advice => advice.Title));
        Assert.False(viewModel.ShowEmptyState);
    }

    /// <summary>
    /// The requested date is matched to a point at the period's resolution. Asking for a month
    /// finds that month's point, and asking for a day finds that day's point. A month with no point
    /// gives null.
    /// </summary>
    [Theory]
    [InlineData(PeriodType.Month, 2025, 3, 1, 300d)]
    [InlineData(PeriodType.Day, 2025, 3, 2, 20d)]
    [InlineData(PeriodType.Month, 2025, 5, 1, null)]
    public void The_consumption_of_a_period_is_the_point_that_holds_the_requested_date(PeriodType period, int year, int month, int day, double? expected)
    {
        var data = new ConsumptionData
        {
            RequestedPeriod = period,
            RequestedDate = new DateTime(year, month, day),
            Consumption =
            [
                new ConsumptionItem { Date = new DateTime(2025, period == PeriodType.Month ? 2 : 3, 1), Value = period == PeriodType.Month ? 200 : 10 },
                new ConsumptionItem { Date = new DateTime(2025, 3, period == PeriodType.Month ? 1 : 2), Value = period == PeriodType.Month ? 300 : 20 },
            ],
        };

        Assert.Equal(expected, data.ConsumptionValue);
    }
}
