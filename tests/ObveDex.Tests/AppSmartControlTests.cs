/*
 * Drives the smart-control view models with faked services and checks their arithmetic and the
 * calls they send. One test covers the cost and savings figures, one maps the device status to the
 * settings sent, and one covers how the list of compatible manufacturers is split. Each test
 * builds its view model directly with AppServiceFake instances, so nothing reaches a backend.
 */
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems.SmartControlItems;
using ObveDex.Core.Models.Enums;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Tests;

/// <summary>Smart control of a charging car: costs and savings, the status choice, and the manufacturers one can connect.</summary>
public class AppSmartControlTests
{
    /// <summary>
    /// A charging car with the given status value and a minimum charge of 40, enough for the view
    /// model to build its requests.
    /// </summary>
    static DeviceItemViewModel Car(int status) => new()
    {
        DeviceId = "car-1",
        ProductType = ProductType.Car,
        Status = new StatusItemViewModel { Value = status },
        Settings = new SettingsItemViewModel { MinimumCharge = new ChargeItemViewModel { Value = 40 } },
    };

    /// <summary>
    /// Worked case: cost 30 and savings 10 give 40 without smart control and 10 / 40 = 25 percent
    /// saved; zero and zero count as empty.
    /// </summary>
    [Theory]
    [InlineData(30.0, 10.0, 40.0, false)]
    [InlineData(0.0, 0.0, 0.0, true)]
    public async Task The_cost_without_smart_control_is_the_cost_plus_the_savings(double cost, double savings, double without, bool empty)
    {
        AppPlatformSetup.Init();
        // Every call to the fake returns the same cost-and-savings item, whatever method is asked.
        var vm = new SmartControlViewModel(AppServiceFake<ISmartControlService>.Create((_, _) => new DeviceCostAndSavingsItem { Cost = cost, Savings = savings }), null)
        {
            CurrentDevice = Car(0),
        };

        await vm.GetDeviceCostAndSavings(false);

        Assert.Equal((cost, without, empty), (vm.DeviceCostWithSmartControl, vm.DeviceCostWithoutSmartControl, vm.CostAndSavingsIsEmpty));
        Assert.Equal(empty ? "0" : "25", vm.PercentageSaved); // a day without cost saves nothing, not NaN
    }

    [Theory]
    [InlineData(0, true, false)]
    [InlineData(1, false, true)]
    [InlineData(2, false, false)]
    public void The_status_choice_sets_spot_price_optimisation_and_the_skip_for_today(int status, bool optimized, bool skipToday)
    {
        AppPlatformSetup.Init();
        // All smart-control calls answer true, so both saves succeed; the home-page service fake
        // only records.
        var vm = new SmartControlViewModel(AppServiceFake<ISmartControlService>.Create((_, _) => true, out var service), AppServiceFake<IHomePageService>.Create())
        {
            CurrentDevice = Car(status),
        };

        vm.SetDeviceSPOCommand.Execute(vm);

        // Order matters: the device settings are saved before the spot-price optimisation call.
        Assert.Equal([nameof(ISmartControlService.SetDeviceSettingsAsync), nameof(ISmartControlService.SetDeviceSPOAsync)], service.Calls.Select(c => c.Method));
        var sent = (DeviceItem)service.Calls[1].Args[0];
        // Status 0 turns optimisation on, status 1 sets a skip-until date for today, and status 2
        // does neither.
        Assert.Equal((optimized, skipToday), (sent.OptimizationEnabled, sent.Settings.SkipSpoUntil != null));
    }

    [Fact]
    public async Task Manufacturers_are_split_into_cars_and_chargers_with_the_last_of_each_marked()
    {
        AppPlatformSetup.Init();
        // The null entry in the answer must be skipped by the load rather than break the split.
        var vm = new AddDeviceViewModel(AppServiceFake<ISmartControlService>.Create((_, _) => new List<CompatibleManufacturerItem>
        {
            new() { ManufacturerId = "tesla", Name = "Tesla", ProductType = ProductType.Car, Models = [new() { Name = "Model 3" }] },
            new() { ManufacturerId = "volvo", Name = "Volvo", ProductType = ProductType.Car },
            null,
            new() { ManufacturerId = "easee", Name = "Easee", ProductType = ProductType.Charger },
        }));

        await vm.LoadCompatibleManufacturersData();

        // IsLastItem is true only on the final entry of each group, so Volvo, not Tesla, is marked
        // among cars.
        Assert.Equal([("Tesla", false), ("Volvo", true)], vm.CompatibleElectricCarManufacturers.Select(x => (x.Name, x.IsLastItem)));
        Assert.Equal([("Easee", true)], vm.CompatibleChargerManufacturers.Select(x => (x.Name, x.IsLastItem)));
        Assert.Equal(["Model 3"], vm.CompatibleElectricCarManufacturers[0].Models.Select(x => x.Name));
    }
}
