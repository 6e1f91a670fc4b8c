/*
 * Walks two smart-control journeys through the shell of the shared logged-in app. The first
 * withdraws consent and opens the add-device flow, accepting the terms. It then follows the
 * charger maker's onboarding link with a plain HttpClient and navigates to the confirmation page
 * as the deep link would, expecting the new charger among the facility's devices. The second opens
 * the Tesla widget from the home page, changes its pickers and time, checks what the service
 * stored, loads a past day's cost and removes the device.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Maui;
using ObveDex.Maui.Controls.CustomPopups;
using ObveDex.Maui.ViewModels;
using Phone;

namespace ObveDex.Tests;

/// <summary>Job: smart control: consent and connect a device through its maker's onboarding; control a connected car.</summary>
[Collection("Logged-in app")]
public class SmartControlJobTests(LoggedInApp app)
{
    /// <summary>
    /// The app's main page is the shell, and every navigation and current-page lookup goes through
    /// it.
    /// </summary>
    static Shell Shell => (Shell)AppPlatformSetup.MainPage;

    [Fact]
    public void After_consent_a_charger_is_connected_through_the_onboarding_link_and_the_return_confirms_it()
    {
        var villa = app.Get<ISubscriptionService>().CurrentSubscription;
        // Consent is withdrawn first, and the call must report success, so the flow below starts
        // from a facility without consent.
        Assert.True(Task.Run(() => app.Get<ISmartControlService>().SetServiceConsentviceAsync(villa.Services, false)).Result);
        app.Run(async () => await Shell.GoToAsync("SmartControlInfoPage"));
        // Each page's view model is read from its BindingContext after navigation; the same
        // pattern is used for the pages below.
        var info = (SmartControlInfoViewModel)Shell.CurrentPage.BindingContext;
        app.Run(() => info.OpenAddDeviceCommand.Execute(null));
        app.Answer<StandardPopup>(true); // the terms

        var add = (AddDeviceViewModel)Shell.CurrentPage.BindingContext;
        Assert.Equal(["Tesla", "Volvo"], add.CompatibleElectricCarManufacturers.Select(x => x.Name));
        Assert.Equal(["Easee"], add.CompatibleChargerManufacturers.Select(x => x.Name));
        // The captured output is expected to read "[browser] opens <url>"; removing the prefix and
        // trimming leaves only the link.
        var link = app.Printed(() => add.DeviceOnboardingCommand.Execute(add.CompatibleChargerManufacturers[0])).Replace("[browser] opens ", "").Trim();
        // %3a%2f%2f is the URL encoding of "://", so the link must carry the app's callback scheme
        // back to the app.
        Assert.EndsWith("&callback=com.lannozas%3a%2f%2f", link);
        using (var browser = new HttpClient())
            browser.GetAsync(link).Result.EnsureSuccessStatusCode(); // the person signs in at the maker

        // The deep link back, as MainActivity.HandleCallbackIntent takes it.
        app.Run(async () =>
        {
            // Popping to the root first puts the confirmation page on a fresh stack; the last line
            // of the test pops again so the next test starts at the root.
            await Shell.Navigation.PopToRootAsync();
            await Shell.GoToAsync("DeviceConfirmationPage");
        });

        Assert.IsType<DeviceConfirmationPage>(Shell.CurrentPage);
        Assert.Contains("Easee Easee Home", Task.Run(() => app.Get<ISmartControlService>().GetDevicesAsync(villa.Services)).Result.Select(x => x.Name));
        app.Run(async () => await Shell.Navigation.PopToRootAsync());
    }

    [Fact]
    public void A_car_gets_its_minimum_charge_charge_by_time_and_price_optimisation_shows_its_savings_and_is_disconnected()
    {
        var villa = app.Get<ISubscriptionService>().CurrentSubscription;
        var home = app.Get<HomePageViewModel>();
        app.Run(home.OnInitialize);
        // The widget Id is the device id with "widget" appended, matching dev-tesla-1 below.
        var widget = home.Widgets.Single(x => x.Id == "dev-tesla-1widget");
        Assert.Equal(("64", "Tesla Model 3"), (widget.Value, widget.Text));
        app.Run(() => home.OpenPageCommand.Execute(widget));
        var control = (SmartControlViewModel)Shell.CurrentPage.BindingContext;
        // The result of the wait is not asserted, so a timeout lets the test go on rather than
        // fail here.
        SpinWait.SpinUntil(() => control.PercentageSaved != null, PhonePlatform.Settle); // the page's own first cost load, a second after it shows

        // The pickers show the car's status and minimum charge; what is chosen on them and the time picker is saved.
        var controls = Shell.CurrentPage.GetVisualTreeDescendants();
        // An unselected picker gives null, which makes the comparison fail instead of throwing.
        Assert.Equal(["Aktiv", "40%"], controls.OfType<Picker>().Select(picker => picker.SelectedIndex < 0 ? null : picker.Items[picker.SelectedIndex]));
        // Zip pairs the pickers in visual-tree order with the new choices: status becomes Inaktiv
        // and the minimum charge becomes 50%.
        foreach (var (picker, choice) in controls.OfType<Picker>().Zip(["Inaktiv", "50%"]))
            app.Run(() => picker.SelectedIndex = picker.Items.IndexOf(choice));
        app.Run(() => controls.OfType<TimePicker>().Single().Time = new TimeSpan(6, 30, 0));
        var saved = Task.Run(() => app.Get<ISmartControlService>().GetDevicesAsync(villa.Services)).Result.Single(x => x.DeviceId == "dev-tesla-1");
        // Inaktiv is stored as OptimizationEnabled false, 50% as MinimumCharge 50, and 06:30 as
        // hour 6 and minute 30.
        Assert.Equal((50, 6, 30, false), (saved.Settings.MinimumCharge, saved.Settings.ChargeUntilHour, saved.Settings.ChargeUntilMinute, saved.OptimizationEnabled));

        app.Run(() => controls.OfType<DatePicker>().Single().Date = DateTime.Today.AddDays(-3)); // the day's cost loads a second later
        Assert.True(SpinWait.SpinUntil(() => !control.CostAndSavingsIsEmpty, PhonePlatform.Settle));
        // Equal costs with and without smart control mean a saving of "0".
        Assert.Equal((control.DeviceCostWithSmartControl, "0"), (control.DeviceCostWithoutSmartControl, control.PercentageSaved));

        app.Run(() => control.RemoveDeviceCommand.Execute(control));
        app.Answer<StandardPopup>(true);

        Assert.DoesNotContain("dev-tesla-1", Task.Run(() => app.Get<ISmartControlService>().GetDevicesAsync(villa.Services)).Result.Select(x => x.DeviceId));
        // After the removal the shell must have left the smart control page.
        Assert.IsNotType<SmartControlPage>(Shell.CurrentPage);
    }
}
