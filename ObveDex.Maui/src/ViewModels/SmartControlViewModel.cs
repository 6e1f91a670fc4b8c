/*
 * Shows a device's smart control state, fetches one day's cost with and without smart control, and
 * sends settings, SPO and removal requests for the device. Shell navigation sets CurrentDevice
 * before OnAppearing runs. OnAppearing copies the device's status, minimum charge and charge-until
 * into private-set properties, and SetDeviceSettingsCommand later uses those copies as a baseline
 * to skip unchanged saves. Cost fetches run through one shared debouncer, from both OnAppearing
 * and the date-changed command. Every request maps the view model with MapToDeviceItem and goes
 * through ExecuteRequestWithTryCatch, and navigation and removal commands return early while
 * IsCommandExecuting is set.
 */
using System.Windows.Input;
using CommunityToolkit.Maui.Views;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.AppItems.SmartControlItems;
using ObveDex.Core.ServiceHelpers;

namespace ObveDex.Maui.ViewModels;

/// <summary>
/// Shell navigation fills CurrentDevice from the deviceItem query parameter and HasHourAgreement
/// from hasHourAgreement; OnAppearing dereferences CurrentDevice, so navigation to this page must
/// supply it.
/// </summary>
[QueryProperty(nameof(CurrentDevice), "deviceItem")]
[QueryProperty(nameof(HasHourAgreement), "hasHourAgreement")]
public class SmartControlViewModel : BaseViewModel
{
    private readonly ISmartControlService _smartControlService;
    private readonly IHomePageService _homePageService;

	/// <summary>
	/// Guard shared by the add-device, info and remove commands; while it is true, a second tap on
	/// any of them returns at once.
	/// </summary>
	private bool isCommandExecuting = false;
	private bool _hasHourAgreement;
	private bool _disableSettings;
	/// <summary>
	/// These three hold the last known status, minimum charge and charge-until, which
	/// SetDeviceSettingsCommand compares against to decide whether a save is needed.
	/// </summary>
	private StatusItemViewModel _smartControlStatus;
	private ChargeItemViewModel _minimumCharge;
	private TimeSpan? _chargeUntil;
	private double _batteryWidth;
	private DeviceItemViewModel _CurrentDevice;
	private string _activationTime;
	private string _selectedDateText;
	private double _deviceCostWithSmartControl;
	private double _deviceCostWithoutSmartControl;
	private string _percentageSaved;
	/// <summary>
	/// Both zero flags and CostAndSavingsIsEmpty start true, so the empty state is what binds
	/// before the first cost fetch completes.
	/// </summary>
	private bool _isDeviceCostWithSmartControlZero = true;
	private bool _isDeviceCostWithoutSmartControlZero = true;
	private double _deviceCostWithSmartControlHeight;
	private double _deviceCostWithoutSmartControlHeight;
	private bool _costAndSavingsIsEmpty = true;
	private DateTime _selectedDate = DateTime.Now;
	private DateTime _maximumDate;
	/// <summary>
	/// One instance serves both cost-fetch triggers, so an appearance and a quick date change feed
	/// the same debouncer instead of two separate ones.
	/// </summary>
	private readonly Debouncer _debouncer = new Debouncer(1000);

	#region Commands
	private ICommand _selectedDateChangedCommand;
	private ICommand _openAddDeviceCommand;
	private ICommand _openSmartInfoCommand;
	private ICommand _setDeviceSettingsCommand;
	private ICommand _setDeviceSPOCommand;
	private ICommand _removeDeviceCommand;
	#endregion

	public SmartControlViewModel(ISmartControlService smartControlService, IHomePageService homePageService)
	{
		// MaximumDate is get-only, so the date set here stays fixed for the life of this view
		// model.
		MaximumDate = DateTime.Today;
		_smartControlService = smartControlService;
		_homePageService = homePageService;
	}

	public override void OnAppearing()
	{
		try
		{
			base.OnAppearing();

			// Each appearance resets the date to now, so the cost fetch below always starts on
			// today's day window.
			SelectedDate = DateTime.Now;

			if (CurrentDevice.IsCar)
			{
				CalculateBatteryWidth();
			}

			// Settings are disabled when the device lacks a location or is broken.
			DisableSettings = CurrentDevice.MissingLocation || CurrentDevice.IsBroken;

			// Snapshot of the current settings; later saves compare the device against these
			// values.
			SmartControlStatus = CurrentDevice.Status;
			MinimumCharge = CurrentDevice.Settings?.MinimumCharge;
			ChargeUntil = CurrentDevice.Settings?.ChargeUntil;

			_debouncer.Debounce(async () =>
			{
				await GetDeviceCostAndSavings(true);
			});
		}
		catch (Exception ex)
		{
			// Exceptions here are only logged, with no dialog shown.
			Logger.LogException(ex, GetType().ToString());
		}
	}

	public async Task GetDeviceCostAndSavings(bool showConnectionAlert)
	{
		// The request window runs from midnight of the selected day to midnight of the next day,
		// e.g. any time on the 5th gives the 5th 00:00 to the 6th 00:00.
		DateTime fromDate = SelectedDate.Date;
		DateTime toDate = SelectedDate.AddDays(1).Date;

		var costAndSavings = await this.ExecuteRequestWithTryCatch<DeviceCostAndSavingsItem>(() => _smartControlService.GetDeviceCostAndSavingsAsync(MapToDeviceItem(CurrentDevice), fromDate, toDate), showConnectionAlert);

		// Heights are in device-independent units: for a 2400-pixel display at density 3 the
		// screen is 800 units tall, giving 40 for this base height and 240 for the bar height
		// below.
		var initalHeight = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density * 0.05;
		var currentHeight = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density * 0.3;
		DeviceCostWithSmartControl = costAndSavings.Cost;
		// The cost without smart control is rebuilt as cost plus savings, so the difference on the
		// next line equals Savings again.
		DeviceCostWithoutSmartControl = costAndSavings.Cost + costAndSavings.Savings;

		var savings = DeviceCostWithoutSmartControl - DeviceCostWithSmartControl;

		// A zero total gives 0% instead of dividing by zero; e.g. Cost 60 and Savings 40 give a
		// total of 100 and a fraction of 0.4, shown as "40".
		var percentageSaved = DeviceCostWithoutSmartControl == 0.0 ? 0.0 : savings / DeviceCostWithoutSmartControl;

		PercentageSaved = (percentageSaved * 100).ToString("0.##");

		// With 240 and 0.4 the smart-control bar is 240 × 0.6 = 144; when everything is saved
		// (fraction 1) the factor falls back to 1, so the bar keeps the full 240 instead of
		// collapsing to zero.
		DeviceCostWithSmartControlHeight = currentHeight * ((1 - percentageSaved) == 0 ? 1 : (1 - percentageSaved));

		// With 240, 40 and 0.4 this gives 240 + 16 = 256, so the bar without smart control grows
		// beyond the base height as savings rise.
		DeviceCostWithoutSmartControlHeight = currentHeight + (initalHeight * percentageSaved);

		IsDeviceCostWithSmartControlZero = DeviceCostWithSmartControl == 0.0;
		IsDeviceCostWithoutSmartControlZero = DeviceCostWithoutSmartControl == 0.0;

		CostAndSavingsIsEmpty = DeviceCostWithSmartControl == 0.0 && DeviceCostWithoutSmartControl == 0;
	}

	private void CalculateBatteryWidth()
	{
		var display = DeviceDisplay.MainDisplayInfo;
		// A missing state of charge counts as 0, which gives a zero-width bar.
		double batteryPercentage = CurrentDevice.Measurements.StateOfCharge.HasValue ? (double)CurrentDevice.Measurements.StateOfCharge.Value : 0;
		// Screen width in units minus 44 is scaled directly by the state of charge; e.g. 411 units
		// wide and 0.5 give (411 − 44) × 0.5 = 183.5.
		BatteryWidth = (display.Width / display.Density - 44) * batteryPercentage;
	}

	/// <summary>
	/// Returns the service result, or false when mapping or the request throws; in that case a
	/// dialog is shown, and the analytics event is logged only on success.
	/// </summary>
	public async Task<bool> SetDeviceSettings(DeviceItemViewModel model, bool showConnectionAlert)
	{
		try
		{
			var mappedModel = MapToDeviceItem(model);
			var success = await this.ExecuteRequestWithTryCatch<bool>(() => _smartControlService.SetDeviceSettingsAsync(mappedModel), showConnectionAlert);

			if (success)
			{
				FirebaseAnalyticsService.LogEvent("smartcontrol", "method", "settings_changed");
			}

            return success;
		}
		catch (Exception ex)
		{
			ShowExceptionDialog(ex);
		}

		return false;
	}

	/// <summary>
	/// Same pattern as SetDeviceSettings, but it calls the SPO endpoint and logs a different
	/// analytics event.
	/// </summary>
	public async Task<bool> SetDeviceSPO(DeviceItemViewModel model, bool showConnectionAlert)
	{
		try
		{
			var mappedModel = MapToDeviceItem(model);
			var success = await this.ExecuteRequestWithTryCatch<bool>(() => _smartControlService.SetDeviceSPOAsync(mappedModel), showConnectionAlert);

			if (success)
			{
				FirebaseAnalyticsService.LogEvent("smartcontrol", "method", "spo_changed");
            }

            return success;
		}
		catch (Exception ex)
		{
			ShowExceptionDialog(ex);
		}
		return false;
	}

	public async Task<bool> RemoveDevice(DeviceItemViewModel model)
	{
		try
		{
			var mappedModel = MapToDeviceItem(model);
			var success = await this.ExecuteRequestWithTryCatch<bool>(() => _smartControlService.RemoveDeviceAsync(mappedModel), true);

			if (success)
			{
				FirebaseAnalyticsService.LogEvent("smartcontrol", "method", "remove_device");
			}

			// Smart control data is refreshed after every removal attempt, whether or not it
			// succeeded.
			_smartControlService.UpdateSmartControlData();

            return success;
		}
		catch (Exception ex)
		{
			ShowExceptionDialog(ex);
		}

		return false;
	}

	/// <summary>
	/// Any date change only schedules a debounced fetch that reads SelectedDate when it runs, so
	/// rapid date changes end in a fetch for the latest date.
	/// </summary>
	public ICommand SelectedDateChangedCommand => _selectedDateChangedCommand ??= new Command(() =>
	{
		_debouncer.Debounce(async () =>
		{
			await GetDeviceCostAndSavings(true);
		});
	});

	/// <summary>
	/// Copies the view model into the core DeviceItem the service calls take. Measurements,
	/// settings and insights become null when their source is null, temperatures and insight
	/// amounts are cast to decimal, and MinimumCharge is reduced to its Value.
	/// </summary>
	public DeviceItem MapToDeviceItem(DeviceItemViewModel deviceItemView)
	{
		return new DeviceItem
		{
			DeviceId = deviceItemView.DeviceId,
			Name = deviceItemView.Name,
			CustomDeviceName = deviceItemView.CustomDeviceName,
			LogoUrl = deviceItemView.LogoUrl,
			ProductType = deviceItemView.ProductType,
			Measurements = deviceItemView.Measurements != null ? new DeviceMeasurementItem()
			{
				HotWaterTemperature = deviceItemView.Measurements.HotWaterTemperature.HasValue ? (decimal)deviceItemView.Measurements.HotWaterTemperature : null,
				IndoorTemperature = deviceItemView.Measurements.IndoorTemperature != null ? (decimal)deviceItemView.Measurements.IndoorTemperature : null,
				Power = deviceItemView.Measurements.Power,
				Plugged = deviceItemView.Measurements.Plugged,
				Charging = deviceItemView.Measurements.Charging,
				StateOfCharge = deviceItemView.Measurements.StateOfCharge,
				Odometer = deviceItemView.Measurements.Odometer,
				Range = deviceItemView.Measurements.Range
			} : null,
			Integration = deviceItemView.Integration,
			Manufacturer = deviceItemView.Manufacturer,
			Pending = deviceItemView.Pending,
			Connected = deviceItemView.Connected,
			OptimizationSupported = deviceItemView.OptimizationSupported,
			UnsupportedReason = deviceItemView.UnsupportedReason,
			OptimizationEnabled = deviceItemView.OptimizationEnabled,
			Settings = deviceItemView.Settings != null ? new DeviceSettingsItem()
			{
				ChargeUntilHour = deviceItemView.Settings.ChargeUntilHour,
				ChargeUntilMinute = deviceItemView.Settings.ChargeUntilMinute,
				SkipSpoUntil = deviceItemView.Settings.SkipSpoUntil,
				MinimumCharge = deviceItemView.Settings.MinimumCharge.Value
			} : null,
			Insights = deviceItemView.Insights != null ? new DeviceInsightsItem()
			{
				CountAwayCharge = deviceItemView.Insights.CountAwayCharge,
				CountHomeCharge = deviceItemView.Insights.CountHomeCharge,
				MonthlyCost = (decimal?)deviceItemView.Insights.MonthlyCost,
				MonthlySavings = (decimal?)deviceItemView.Insights.MonthlySavings
			} : null
		};
	}
	/// <summary>
	/// The flag stays set during navigation and is cleared in finally, so a failed navigation does
	/// not leave the command blocked.
	/// </summary>
	public ICommand OpenAddDeviceCommand => _openAddDeviceCommand ??= new Command(async () =>
	{
		if (IsCommandExecuting)
		{
			return;
		}

		IsCommandExecuting = true;

		try
		{
			await MainThread.InvokeOnMainThreadAsync(async () =>
			{
				// Navigation is run on the main thread, because the command may be invoked from
				// elsewhere.
				await Shell.Current.GoToAsync(nameof(AddDevicePage));
			});
		}
		finally
		{
			IsCommandExecuting = false;
		}
	});

	/// <summary>
	/// Same guard and main-thread navigation as the add-device command, pointed at the info page.
	/// </summary>
	public ICommand OpenSmartInfoCommand => _openSmartInfoCommand ??= new Command(async () =>
	{
		if (IsCommandExecuting)
		{
			return;
		}

		IsCommandExecuting = true;

		try
		{
			await MainThread.InvokeOnMainThreadAsync(async () =>
			{
				await Shell.Current.GoToAsync(nameof(SmartControlInfoPage));
			});
		}
		finally
		{
			IsCommandExecuting = false;
		}
	});

	public ICommand SetDeviceSettingsCommand => _setDeviceSettingsCommand ??= new Command(async (param) =>
	{
		// The command parameter is expected to be a SmartControlViewModel whose device is set;
		// anything else is ignored.
		if (param is not SmartControlViewModel viewModel || viewModel.CurrentDevice is null)
		{
			return;
		}

        // When no baseline has been captured, it is seeded from the device, so the comparison
        // below sees no change on this call.
        if (SmartControlStatus is null && MinimumCharge is null && ChargeUntil is null)
        {
            SmartControlStatus = viewModel.CurrentDevice.Status;
            MinimumCharge = viewModel.CurrentDevice.Settings.MinimumCharge;
            ChargeUntil = viewModel.CurrentDevice.Settings.ChargeUntil;
        }

		// No request is sent when status value, minimum charge value and charge-until all match
		// the baseline.
		if (viewModel.CurrentDevice.Status.Value == SmartControlStatus.Value &&
			viewModel.CurrentDevice.Settings.MinimumCharge.Value == MinimumCharge.Value &&
			viewModel.CurrentDevice.Settings.ChargeUntil == ChargeUntil)
		{
			return;
		}

		await this.SetDeviceSettings(viewModel.CurrentDevice, true);

		// The baseline is refreshed after the request, whether or not it succeeded.
		SmartControlStatus = viewModel.CurrentDevice.Status;
		MinimumCharge = viewModel.CurrentDevice.Settings.MinimumCharge;
		ChargeUntil = viewModel.CurrentDevice.Settings.ChargeUntil;
	});

	public ICommand SetDeviceSPOCommand => _setDeviceSPOCommand ??= new Command(async (param) =>
	{
		if (param is not SmartControlViewModel viewModel || viewModel.CurrentDevice is null)
		{
			return;
		}

		// Status value 1 turns optimization off and skips SPO today, 0 turns it on and does not
		// skip, and any other value turns it off without skipping.
		if (viewModel.CurrentDevice.Status.Value == 1)
		{
			viewModel.CurrentDevice.OptimizationEnabled = false;
			viewModel.CurrentDevice.Settings.SkipSpoToday = true;
		}
		else if (viewModel.CurrentDevice.Status.Value == 0)
		{
			viewModel.CurrentDevice.OptimizationEnabled = true;
			viewModel.CurrentDevice.Settings.SkipSpoToday = false;
		}
		else
		{
			viewModel.CurrentDevice.OptimizationEnabled = false;
			viewModel.CurrentDevice.Settings.SkipSpoToday = false;
		}

		// Settings are sent before SPO. Only the settings call may show a connection alert,
		// because the SPO call passes false.
		await this.SetDeviceSettings(viewModel.CurrentDevice, true);

		await this.SetDeviceSPO(viewModel.CurrentDevice, false);

		// Home page data is refreshed after both requests, regardless of their results.
		_homePageService.UpdateAllData();
	});

	public ICommand RemoveDeviceCommand => _removeDeviceCommand ??= new Command(async (param) =>
	{
		if (param is not SmartControlViewModel viewModel || viewModel.CurrentDevice is null)
		{
			return;
		}

		if (IsCommandExecuting)
		{
			return;
		}

		IsCommandExecuting = true;

		try
		{
			// The confirmation popup returns an object: a null result, or false, leaves the device
			// in place.
			var popup = new Controls.CustomPopups.StandardPopup("Vill du koppla ifrån enheten?", "Enheten kan när som helst läggas till igen.", "Koppla ifrån enhet", "Avbryt");
			var accepted = await Application.Current.MainPage?.ShowPopupAsync(popup);

			if (accepted != null)
			{
				if ((bool)accepted)
				{
					// The page is popped only after the removal request has finished, whatever its
					// result.
					await RemoveDevice(viewModel.CurrentDevice);

					Shell.Current.Navigation.PopAsync();
				}
			}
		}
		finally
		{
			IsCommandExecuting = false;
		}
	});

	public bool IsCommandExecuting
	{
		get => isCommandExecuting;
		// Only the commands in this class can set the flag; all setters below raise a notification
		// only when the value actually changes.
		private set
		{
			if (isCommandExecuting != value)
			{
				isCommandExecuting = value;
				OnPropertyChanged(nameof(IsCommandExecuting));
			}
		}
	}

	public bool HasHourAgreement
	{
		get => _hasHourAgreement;
		set
		{
			if (_hasHourAgreement != value)
			{
				_hasHourAgreement = value;
				OnPropertyChanged(nameof(HasHourAgreement));
			}
		}
	}

	public bool DisableSettings
	{
		get => _disableSettings;
		set
		{
			if (_disableSettings != value)
			{
				_disableSettings = value;
				OnPropertyChanged(nameof(DisableSettings));
			}
		}
	}

	public StatusItemViewModel SmartControlStatus
	{
		get => _smartControlStatus;
		// Private setter: only OnAppearing and SetDeviceSettingsCommand update this baseline.
		private set
		{
			if (!Equals(_smartControlStatus, value))
			{
				_smartControlStatus = value;
				OnPropertyChanged(nameof(SmartControlStatus));
			}
		}
	}

	public ChargeItemViewModel MinimumCharge
	{
		get => _minimumCharge;
		private set
		{
			if (!Equals(_minimumCharge, value))
			{
				_minimumCharge = value;
				OnPropertyChanged(nameof(MinimumCharge));
			}
		}
	}

	public TimeSpan? ChargeUntil
	{
		get => _chargeUntil;
		private set
		{
			if (_chargeUntil != value)
			{
				_chargeUntil = value;
				OnPropertyChanged(nameof(ChargeUntil));
			}
		}
	}

	public double BatteryWidth
	{
		get => _batteryWidth;
		set
		{
			if (_batteryWidth != value)
			{
				_batteryWidth = value;
				OnPropertyChanged(nameof(BatteryWidth));
			}
		}
	}

	public DeviceItemViewModel CurrentDevice
	{
		get => _CurrentDevice;
		set
		{
			if (!Equals(_CurrentDevice, value))
			{
				_CurrentDevice = value;
				OnPropertyChanged(nameof(CurrentDevice));
			}
		}
	}

	public string ActivationTime
	{
		get => _activationTime;
		set
		{
			if (!string.Equals(_activationTime, value, StringComparison.Ordinal))
			{
				_activationTime = value;
				OnPropertyChanged(nameof(ActivationTime));
			}
		}
	}

	public string SelectedDateText
	{
        get => _selectedDateText;
		set
		{
			if (_selectedDateText != value)
			{
				_selectedDateText = value;
				OnPropertyChanged(nameof(SelectedDateText));
			}
		}
	}

	public double DeviceCostWithSmartControl
	{
		get => _deviceCostWithSmartControl;
		set
		{
			if (_deviceCostWithSmartControl != value)
			{
				_deviceCostWithSmartControl = value;
				OnPropertyChanged(nameof(DeviceCostWithSmartControl));
			}
		}
	}

	public double DeviceCostWithoutSmartControl
	{
		get => _deviceCostWithoutSmartControl;
		set
		{
			if (_deviceCostWithoutSmartControl != value)
			{
				_deviceCostWithoutSmartControl = value;
				OnPropertyChanged(nameof(DeviceCostWithoutSmartControl));
			}
		}
	}

	public string PercentageSaved
	{
		get => _percentageSaved;
		set
		{
			if (!string.Equals(_percentageSaved, value, StringComparison.Ordinal))
			{
				_percentageSaved = value;
				OnPropertyChanged(nameof(PercentageSaved));
			}
		}
	}

	public bool IsDeviceCostWithSmartControlZero
	{
		get => _isDeviceCostWithSmartControlZero;
		set
		{
			if (!Equals(_isDeviceCostWithSmartControlZero, value))
			{
				_isDeviceCostWithSmartControlZero = value;
				OnPropertyChanged(nameof(IsDeviceCostWithSmartControlZero));
			}
		}
	}

	public bool IsDeviceCostWithoutSmartControlZero
	{
		get => _isDeviceCostWithoutSmartControlZero;
		set
		{
			if (!Equals(_isDeviceCostWithoutSmartControlZero, value))
			{
				_isDeviceCostWithoutSmartControlZero = value;
				OnPropertyChanged(nameof(IsDeviceCostWithoutSmartControlZero));
			}
		}
	}

	public double DeviceCostWithSmartControlHeight
	{
		get => _deviceCostWithSmartControlHeight;
		set
		{
			if (_deviceCostWithSmartControlHeight != value)
			{
				_deviceCostWithSmartControlHeight = value;
				OnPropertyChanged(nameof(DeviceCostWithSmartControlHeight));
			}
		}
	}

	public double DeviceCostWithoutSmartControlHeight
	{
		get => _deviceCostWithoutSmartControlHeight;
		set
		{
			if (_deviceCostWithoutSmartControlHeight != value)
			{
				_deviceCostWithoutSmartControlHeight = value;
				OnPropertyChanged(nameof(DeviceCostWithoutSmartControlHeight));
			}
		}
	}

	public bool CostAndSavingsIsEmpty
	{
		get => _costAndSavingsIsEmpty;
		// Private setter: only the cost fetch sets this, to true when both costs are zero.
		private set
		{
			if (_costAndSavingsIsEmpty != value)
			{
				_costAndSavingsIsEmpty = value;
				OnPropertyChanged(nameof(CostAndSavingsIsEmpty));
			}
		}
	}

	public DateTime SelectedDate
	{
		get => _selectedDate;
		// Setting the date raises only a property change; the fetch comes from
		// SelectedDateChangedCommand.
		set
		{
			if (DateTime.Equals(_selectedDate, value))
			{
				return;
			}

			_selectedDate = value;
			OnPropertyChanged(nameof(SelectedDate));
		}
	}

	/// <summary>
	/// Set once in the constructor to the date at creation time, as the upper bound for date
	/// selection.
	/// </summary>
	public DateTime MaximumDate { get; }
}
