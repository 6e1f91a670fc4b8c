/*
 * Exercises choosing a facility after a password login: from the settings header's action sheet,
 * by fetching weather for a listed facility that has no coordinates, and on a SubscriptionService
 * built afresh as at a new start. The constructor calls AppJobs.Start and Dispose calls Settle.
 * Each test therefore begins with alerts closed, no leftover CurrentSubscriptionChanged handlers
 * and the background login finished.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using ObveDex.Core;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Services;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Tests;

/// <summary>Choosing the facility: from the list after login and from the header picker on the tabs.</summary>
[Collection("Backend")]
public class AppFacilityTests : IDisposable
{
    public AppFacilityTests(BackendFixture backend) => AppJobs.Start();

    public void Dispose() => AppJobs.Settle();

    [Fact]
    public async Task A_facility_picked_in_the_header_is_current_and_shown_in_the_header()
    {
        await AppJobs.Get<ILoginService>().LoginAsync("anna.lindqvist", "Sommar2024");
        var facilities = AppJobs.Get<ISubscriptionService>();
        facilities.SetCurrentSubscription((await facilities.GetSubscriptionsAsync())[0]);
        var settings = AppJobs.Get<SettingsViewModel>();
        var changed = new List<string>();
        // Records the property names that change, so the SubscriptionName refresh can be checked
        // after the press.
        settings.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

        settings.SubscriptionSelectedCommand.Execute(null);
        var sheet = await AppJobs.Sheet();
        // The sheet lists both facilities in order, then the cancel button.
        Assert.Equal(["Villa Björkvägen", "Sommarstuga Kusten", "Avbryt"], sheet.Buttons);
        sheet.Press("Sommarstuga Kusten");

        Assert.Equal("Sommarstuga Kusten", facilities.CurrentSubscription.Name);
        Assert.Contains(nameof(BaseViewModel.SubscriptionName), changed); // the account tab's header shows it too
    }

    [Fact]
    public async Task A_facility_chosen_from_the_list_without_coordinates_gets_its_weather()
    {
        await AppJobs.Get<ILoginService>().LoginAsync("anna.lindqvist", "Sommar2024");
        var list = AppJobs.Get<SubscriptionsViewModel>();
        list.OnAppearing();
        await AppJobs.Until(() => list.Subscriptions.Count == 2);
        var cottage = list.Subscriptions.Single(row => row.Name == "Sommarstuga Kusten");

        var weather = await AppJobs.Get<IWeatherService>().GetCurrentWeatherYrNo(cottage);

        Assert.NotNull(weather);
        // The weather fetch stores postal-code coordinates on the facility's database row, which
        // is read back by its GroupId.
        Assert.NotNull((await DatabaseRepository.Current.LoadAsync<SubscriptionItem>(cottage.GroupId)).PostalLatitude);
    }

    [Fact]
    public async Task After_a_start_on_the_stored_login_the_header_picker_offers_the_facilities()
    {
        await AppJobs.Get<ILoginService>().LoginAsync("anna.lindqvist", "Sommar2024");
        // ActivatorUtilities builds a new SubscriptionService with its dependencies taken from the
        // app's container, apart from the registered instance, as on a new start.
        var started = ActivatorUtilities.CreateInstance<SubscriptionService>(IPlatformApplication.Current.Services);

        await started.GetSubscriptionsAsync();

        Assert.True(new SettingsViewModel { SubscriptionService = started }.CanChangeSubscription);
    }
}
