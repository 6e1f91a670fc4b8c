/*
 * Drives the home profile and energy advice view models after AppSession.LoginAsync, with each
 * test run on the UI thread. The profile test reads the stored profile and walks the questions
 * through an invalid and then valid answers. It sends them, reads the saved profile back and
 * restores the earlier one. The advice test accepts one tip so it moves from tab "0" to tab "1",
 * then accepts it again and confirms the popup to move it back.
 */
using ObveDex.Core.Interfaces.Services;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Tests;

/// <summary>The home profile and the energy advice against the backend stand-in: answers within their limits sent
/// and stored, and a tip marked done and not done again, seen under the tab of its status.</summary>
[Collection("Backend")]
public class AppHomeProfileAndAdviceTests
{
    [Fact]
    public Task The_home_profile_is_filled_in_within_its_limits_and_updated() => AppSession.OnUiThread(async () =>
    {
        var villa = await AppSession.LoginAsync();
        var insights = AppSession.Get<ISmartInsightsService>();
        var before = await insights.GetHomeProfileAsync(villa.Services);
        var profile = AppSession.Get<HomeProfileViewModel>();
        profile.OnAppearing();
        // OnAppearing loads in the background, so the test polls until the properties exist and
        // loading has ended.
        await AppSession.Until(() => profile.HomeProfile?.Properties != null && !profile.IsBusy);
        HomeProfileOptionItemViewModel Question(string key) => profile.HomeProfile.Properties.Single(x => x.Key == key);

        // A size of 5 lies below the 10 to 500 range, so sending yields exactly one message about
        // the size.
        Question("living_area").ValidateNumber.Value = "5";
        profile.SendHomeProfileCommand.Execute(profile.HomeProfile);
        Assert.Equal(["Ange en storlek mellan 10m² och 500m²"], profile.MissingValueList);

        Question("living_area").ValidateNumber.Value = "120";
        var house = Question("house_type");
        // Each step picks an answer, applies it with UpdateValueCommand and checks the sauna
        // extra. Choice 2 of house type hides it, a building period change keeps it hidden, and
        // choice 1 of house type shows it again.
        foreach (var (question, choice, saunaShown) in new[] { (house, 2, false), (Question("building_period"), 1, false), (house, 1, true) }) // an apartment has no sauna question, whenever it was built
        {
            question.SelectedPropertyItem = choice;
            question.UpdateValueCommand.Execute(question);
            Assert.Equal(saunaShown, profile.HomeProfile.Extras.Single(x => x.Key == "sauna").IsVisible);
        }
        // Option indices 0 and 1 come back as districtHeating and heatPump in the saved profile.
        Question("heating_type_primary").SelectedValuesMultiPicker = [0, 1];
        var sauna = profile.HomeProfile.Extras.Single(x => x.Key == "sauna");
        sauna.SelectedPropertyItem = 0; // Ja
        sauna.UpdateValueCommand.Execute(sauna);
        profile.SendHomeProfileCommand.Execute(profile.HomeProfile);
        (await AppSession.PopupAsync()).CancelCommand.Execute(null);
        await AppSession.Until(() => !profile.IsBusyLoadingUI);

        var saved = await insights.GetHomeProfileAsync(villa.Services);
        var sent = saved.Properties;
        // The profile read at the start is restored before any assertion, so a failing check still
        // leaves the stored profile as it was.
        await insights.UpdateHomeProfileAsync(villa.Services, before);
        Assert.Equal((120d, "townhouse"), (sent.Single(x => x.Key == "living_area").ValueNumber, sent.Single(x => x.Key == "house_type").ValueString));
        Assert.Equal(["induction", "yes", "yes"], saved.Cooking.Concat(saved.Extras).Select(x => x.ValueString)); // kept as chosen
        Assert.Equal(["districtHeating", "heatPump"], sent.Single(x => x.Key == "heating_type_primary").ValueStringMulti);
        // With every question answered, completion reaches 100.
        Assert.Equal(100, profile.HomeProfileCompletion);
    });

    [Fact]
    public Task An_energy_tip_marked_done_shows_under_done_and_back_under_to_do_when_not_done() => AppSession.OnUiThread(async () =>
    {
        await AppSession.LoginAsync();
        var advisor = AppSession.Get<EnergyAdvisorViewModel>();
        await advisor.LoadData();
        // Switches the filter to the given tab key ("0" to do, "1" done) and flattens that tab's
        // groups into one list of tips.
        List<EnergyAdvisorItemViewModel> Tab(string tab)
        {
            advisor.SetSelectedAdvicesCommand.Execute(tab);
            return advisor.FilteredEnergyAdvices.SelectMany(x => x.Advices).ToList();
        }

        var tip = Tab("0").First();
        advisor.AcceptEnergyAdviceCommand.Execute(tip);
        // Accepting saves in the background, so the test polls until the tip shows under tab "1".
        await AppSession.Until(() => Tab("1").Any(x => x.Id == tip.Id));
        Assert.DoesNotContain(Tab("0"), x => x.Id == tip.Id);

        // Accepting a tip that is already done opens a confirmation popup, and its accept command
        // moves the tip back.
        advisor.AcceptEnergyAdviceCommand.Execute(Tab("1").Single(x => x.Id == tip.Id));
        (await AppSession.PopupAsync()).AcceptCommand.Execute(null);
        await AppSession.Until(() => Tab("0").Any(x => x.Id == tip.Id));
    });
}
