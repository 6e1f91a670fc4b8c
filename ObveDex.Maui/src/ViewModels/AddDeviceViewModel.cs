/*
 * Builds the lists behind the add-device screen and starts onboarding for a chosen manufacturer.
 * On appearing, the view model fetches compatible manufacturers from the smart control service and
 * copies each one into an item view model. It fills one full list and two filtered lists, for cars
 * and chargers. It then marks the last entry of each list so the view can treat it differently.
 * Tapping a manufacturer opens its onboarding link in a browser, with a platform callback
 * appended, or navigates to the model page. A busy flag and a command flag stop overlapping loads
 * and overlapping navigations.
 */
using System.Collections.ObjectModel;
using System.Web;
using System.Windows.Input;
using MvvmHelpers;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems.SmartControlItems;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Maui.ViewModels;

public class AddDeviceViewModel : BaseViewModel
{
    /// <summary>
    /// The three lists hold the same item instances, taken from one loaded result, except for the
    /// final car and charger entries, which are replaced with copies after each load.
    /// </summary>
    public ObservableRangeCollection<CompatibleManufacturerItemViewModel> CompatibleManufacturers { get; } = new();
    public ObservableRangeCollection<CompatibleManufacturerItemViewModel> CompatibleElectricCarManufacturers { get; } = new();
    public ObservableRangeCollection<CompatibleManufacturerItemViewModel> CompatibleChargerManufacturers { get; } = new();

    private readonly ISmartControlService _smartControlService;

    public AddDeviceViewModel(ISmartControlService smartControlService)
    {
        _smartControlService = smartControlService;
    }

    /// <summary>
    /// The method is async void, so its caller cannot observe a failure; the catch here is the only
    /// place a load exception is handled.
    /// </summary>
    public override async void OnAppearing()
    {
        try
        {
            base.OnAppearing();
            await LoadCompatibleManufacturersData();
        }
        catch (Exception ex)
        {
            ShowExceptionDialog(ex, true);
        }
    }

    /// <summary>
    /// If a load is already in progress, a second call returns at once instead of loading twice.
    /// IsBusy is cleared in the finally block, so a failed load does not leave later loads blocked.
    /// </summary>
    public async Task LoadCompatibleManufacturersData()
    {
        if (IsBusy) 
        {
            return;
        }

        try
        {
            IsBusy = true;
            var manufacturers = await LoadCompatibleManufacturersAsync();

            // A null or empty result leaves all three lists, and their last-item flags, exactly as
            // they were.
            if (manufacturers?.Any() is true)
            {
                CompatibleManufacturers.ReplaceRange(manufacturers);
                // Items whose product type is neither Car nor Charger appear only in the full
                // list.
                CompatibleElectricCarManufacturers.ReplaceRange(manufacturers
                    .Where(x => x.ProductType.Equals(ProductType.Car))
                );
                CompatibleChargerManufacturers.ReplaceRange(manufacturers
                    .Where(x => x.ProductType.Equals(ProductType.Charger))
                );

                // Last Item
                var lastItem = CompatibleManufacturers?.Last();
                // This instance is also an entry in one of the filtered lists when its type is Car
                // or Charger, so the flag shows there too.
                lastItem.IsLastItem = true;
                var lastCarItem = CompatibleElectricCarManufacturers?.LastOrDefault();
                if (lastCarItem != null)
                {
                    // The last car entry is replaced with a flagged copy so the flag does not land
                    // on the shared instance in the full list. Example: loading A(Car),
                    // B(Charger), C(Car) flags C in the full list, gives the car list [A, C′] and
                    // the charger list [B′], and leaves B unflagged in the full list. The copy
                    // shares the original's Models collection.
                    var copyOfLastCarItem = new CompatibleManufacturerItemViewModel
                    {
                        ManufacturerId = lastCarItem.ManufacturerId,
                        Name = lastCarItem.Name,
                        ProductType = lastCarItem.ProductType,
                        LogoUrl = lastCarItem.LogoUrl,
                        Aggregator = lastCarItem.Aggregator,
                        IsLastItem = true,
                        ManufacturerState = lastCarItem.ManufacturerState,
                        Models = lastCarItem.Models
                    };
                    // Assigning through the indexer replaces the entry in place, so the collection
                    // raises a replace notification for that position.
                    CompatibleElectricCarManufacturers[CompatibleElectricCarManufacturers.IndexOf(lastCarItem)] = copyOfLastCarItem;
                }

                var lastChargerItem = CompatibleChargerManufacturers?.LastOrDefault();
                if (lastChargerItem != null)
                {
                    var copyOfLastChargerItem = new CompatibleManufacturerItemViewModel()
                    {
                        ManufacturerId = lastChargerItem.ManufacturerId,
                        Name = lastChargerItem.Name,
                        ProductType = lastChargerItem.ProductType,
                        LogoUrl = lastChargerItem.LogoUrl,
                        Aggregator = lastChargerItem.Aggregator,
                        IsLastItem = true,
                        ManufacturerState = lastChargerItem.ManufacturerState,
                        Models = lastChargerItem.Models
                    };
                    CompatibleChargerManufacturers[CompatibleChargerManufacturers.IndexOf(lastChargerItem)] = copyOfLastChargerItem;
                }

                // These notify that the collection properties themselves changed, in addition to
                // the change events the collections raise.
                OnPropertyChanged(nameof(CompatibleManufacturers));
                OnPropertyChanged(nameof(CompatibleElectricCarManufacturers));
                OnPropertyChanged(nameof(CompatibleChargerManufacturers));
            }
        }
        catch (Exception ex)
        {
            ShowExceptionDialog(ex, true);
        }
        finally
        {
            IsBusy = false;
        }
    }
    
    /// <summary>
    /// Returns null when the service returns null; otherwise it returns one new item view model per
    /// non-null manufacturer, each with IsLastItem false.
    /// </summary>
    private async Task<IList<CompatibleManufacturerItemViewModel>> LoadCompatibleManufacturersAsync()
    {
        var manufacturers = await _smartControlService.GetCompatibleManufacturersAsync();
        // The core lists a manufacturer of a product type it does not know as null.
        return manufacturers?.Where(manufacturer => manufacturer != null).Select(manufacturer =>
        {
            var copy = new CompatibleManufacturerItemViewModel
            {
                ManufacturerId = manufacturer.ManufacturerId,
                Name = manufacturer.Name,
                ProductType = manufacturer.ProductType,
                LogoUrl = manufacturer.LogoUrl,
                Aggregator = manufacturer.Aggregator,
                ManufacturerState = manufacturer.ManufacturerState,
                IsLastItem = false,
                
            };
            // A null or empty model list becomes an empty collection, so consumers never see null
            // Models. Otherwise each model is copied into a new item with IsLastItem false.
            copy.Models = manufacturer.Models?.Any() != true
                ? new ObservableCollection<CompatibleModelItemViewModel>()
                : new ObservableCollection<CompatibleModelItemViewModel>(manufacturer.Models.Select(model =>
                    new CompatibleModelItemViewModel()
                    {
                        Name = model.Name,
                        ProductType = model.ProductType,
                        OptimizationEnabled = model.OptimizationEnabled,
                        OdometerAvailable = model.OdometerAvailable,
                        IsLastItem = false,
                        ChargingStatusAvailable = model.ChargingStatusAvailable,
                        BatteryStateAvailable = model.BatteryStateAvailable
                    }));
            return copy;
        }).ToList();
    }

    /// <summary>
    /// Asks the service for the link using the current subscription's services. Any exception shows
    /// a dialog and yields null, so callers only need to check for null or blank.
    /// </summary>
    public async Task<string> GetOnboardingLink(string manufacturerId)
    {
        try
        {
            var onboardingLink = await ExecuteRequestWithTryCatch(
                () => _smartControlService.GetOnboardingLinkAsync(SubscriptionService.CurrentSubscription.Services,
                    manufacturerId), true);

            if (!string.IsNullOrWhiteSpace(onboardingLink))
            {
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    // The callback is appended with "&", so the returned link is expected to
                    // already contain a query string. The scheme is URL-encoded as a parameter
                    // value.
                    onboardingLink += $"&callback={HttpUtility.UrlEncode("com.lannozas://")}";
                }
                else if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    onboardingLink += $"&callback={HttpUtility.UrlEncode("se.lannoza.lannoza://")}";
                }
            }

            // On platforms other than Android and iOS, and for a null or blank link, the value is
            // returned unchanged.
            return onboardingLink;
        }
        catch (Exception ex)
        {
            ShowExceptionDialog(ex, true);
            return null;
        }
    }

    private ICommand deviceOnboardingCommand;

    /// <summary>
    /// The command is created on first access and cached in the field. A parameter that is not a
    /// manufacturer item is ignored, and nothing opens when no link comes back.
    /// </summary>
    public ICommand DeviceOnboardingCommand => deviceOnboardingCommand ?? (deviceOnboardingCommand = new Command<object>(async (param) =>
    {
        if (!(param is CompatibleManufacturerItemViewModel item)) return;
        var onboardingLink = await GetOnboardingLink(item.ManufacturerId);
        if (!string.IsNullOrWhiteSpace(onboardingLink))
        {
            // On iOS the link opens in the external browser; all other platforms use the
            // system-preferred launch mode.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                await Microsoft.Maui.ApplicationModel.Browser.Default.OpenAsync(onboardingLink, BrowserLaunchMode.External);
            }
            else
            {
                await Microsoft.Maui.ApplicationModel.Browser.Default.OpenAsync(onboardingLink, BrowserLaunchMode.SystemPreferred);
            }
        }
    }));

    private ICommand deviceSelectedCommand;

    /// <summary>
    /// The flag drops taps that arrive while a navigation is still running. The finally block
    /// clears it even if navigation throws.
    /// </summary>
    public ICommand DeviceSelectedCommand => deviceSelectedCommand ?? (deviceSelectedCommand = new Command<object>(async (param) =>
    {
        if (!(param is CompatibleManufacturerItemViewModel item)) return;
        if (IsCommandExecuting)
        {
            return;
        }
        
        IsCommandExecuting = true;
        try
        {
            // The target page receives the tapped item under the "manufacturerItem" key, so that
            // key must match what the page reads.
            var navParam = new Dictionary<string, object>() {{"manufacturerItem", item}};
            await Shell.Current.GoToAsync(nameof(AddDeviceModelPage), navParam);
        }
        finally
        {
            IsCommandExecuting = false;
        }
    }));
    
    private bool _isCommandExecuting = false;
    
    /// <summary>
    /// Only the selection command sets this; SetProperty raises a change notification so the view
    /// can bind to it.
    /// </summary>
    public bool IsCommandExecuting
    {
        get => _isCommandExecuting;
        private set => SetProperty(ref _isCommandExecuting, value);
    }
}
