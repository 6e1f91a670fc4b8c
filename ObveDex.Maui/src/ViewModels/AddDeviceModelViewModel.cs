/*
 * The models of the manufacturer chosen on AddDevicePage (query parameter "manufacturerItem"), with
 * the onboarding that AddDeviceViewModel's DeviceOnboardingCommand starts for that manufacturer.
 */
using System.Windows.Input;

namespace ObveDex.Maui.ViewModels;

[QueryProperty(nameof(ManufacturerItem), "manufacturerItem")]
public class AddDeviceModelViewModel : BaseViewModel
{
    private readonly AddDeviceViewModel _addDeviceViewModel;
    private CompatibleManufacturerItemViewModel _manufacturerItem;

    public AddDeviceModelViewModel(AddDeviceViewModel addDeviceViewModel)
    {
        _addDeviceViewModel = addDeviceViewModel;
    }

    public CompatibleManufacturerItemViewModel ManufacturerItem
    {
        get => _manufacturerItem;
        set => SetProperty(ref _manufacturerItem, value);
    }

    public ICommand DeviceOnboardingCommand => _addDeviceViewModel.DeviceOnboardingCommand;
}
