/*
 * Extension methods turn smart-control DTOs into app item models. One method builds a link item
 * from a URL and a token, and one turns a cost-and-savings pair into item values, defaulting
 * missing values to zero. The manufacturer and device mappers copy different fields depending on
 * the product type. They test Car, Charger and HeatPump in turn and return null for any other
 * type, so callers must handle a null result. The methods share no state and can be called in any
 * order.
 */
using ObveDex.Core.Models.AppItems.SmartControlItems;
using ObveDex.Core.Models.Dtos;
using ObveDex.Core.Models.Dtos.SmartControlDtos;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core;

public static class SmartControlMapper
{
    /// <summary>
    /// Builds the link by plain concatenation, with no separator or encoding added. A GetUrl of
    /// "/control?t=" and a Token of "abc" yield "/control?t=abc", so GetUrl has to end exactly
    /// where the token belongs.
    /// </summary>
    internal static Models.AppItems.SmartControlItem ToSmartControlItem(this SmartControlDto smartControlDto)
    {
        var smartControlItem = new Models.AppItems.SmartControlItem
        {
            Url = smartControlDto.GetUrl + smartControlDto.Token,
        };
        return smartControlItem;
    }
    
    /// <summary>
    /// Nullable amounts collapse to 0 through ??, so a Cost of null and Savings of 12.5 become 0
    /// and 12.5. After mapping, a missing figure can no longer be told apart from a real zero.
    /// </summary>
    internal static DeviceCostAndSavingsItem ToDeviceCostAndSavingsItem(this DeviceCostAndSavingsDto costAndSavingsDto)
    {
        var item = new DeviceCostAndSavingsItem
        {
            Cost = costAndSavingsDto.Cost ?? 0,
            Savings = costAndSavingsDto.Savings ?? 0
        };
        return item;
    }
    
    /// <summary>
    /// Picks a shape by manufacturerDto.Type. Car models get all four capability flags:
    /// optimization, odometer, charging status and battery state. Charger and HeatPump models get
    /// only OptimizationEnabled, so their other flags keep the CompatibleModelItem defaults.
    /// </summary>
    internal static CompatibleManufacturerItem? ToManufacturerItem(this CompatibleManufacturerDto? manufacturerDto)
    {
        if (manufacturerDto.Type.Equals(ProductType.Car))
        {
            // Each model DTO maps one-to-one, and ToList materialises the projection, so the item
            // holds a finished list rather than a deferred query over the DTO.
            var item = new CompatibleManufacturerItem
            {
                ManufacturerId =  manufacturerDto.ID,
                Name = manufacturerDto.Label,
                ProductType = manufacturerDto.Type,
                LogoUrl = manufacturerDto.LogoURL,
                Aggregator = manufacturerDto.Aggregator,
                ManufacturerState = manufacturerDto.State,
                Models = manufacturerDto.Models.Select(modelsDto =>
                    new CompatibleModelItem
                    {
                        Name = modelsDto.Model,
                        ProductType = modelsDto.Type,
                        OptimizationEnabled = modelsDto.Spo,
                        OdometerAvailable = modelsDto.Odometer,
                        ChargingStatusAvailable = modelsDto.Charging,
                        BatteryStateAvailable = modelsDto.Battery
                    }).ToList()
            };
            return item;
        }
        
        // The Charger and HeatPump branches are field-for-field the same, so keeping them in step
        // means editing both.
        if (manufacturerDto.Type.Equals(ProductType.Charger))
        {
            var item = new CompatibleManufacturerItem
            {
                ManufacturerId =  manufacturerDto.ID,
                Name = manufacturerDto.Label,
                ProductType = manufacturerDto.Type,
                LogoUrl = manufacturerDto.LogoURL,
                Aggregator = manufacturerDto.Aggregator,
                ManufacturerState = manufacturerDto.State,
                Models = manufacturerDto.Models.Select(modelsDto =>
                    new CompatibleModelItem
                    {
                        Name = modelsDto.Model,
                        ProductType = modelsDto.Type,
                        OptimizationEnabled = modelsDto.Spo,
                    }).ToList()
            };
            return item;
        }
        
        if (manufacturerDto.Type.Equals(ProductType.HeatPump))
        {
            var item = new CompatibleManufacturerItem
            {
                ManufacturerId =  manufacturerDto.ID,
                Name = manufacturerDto.Label,
                ProductType = manufacturerDto.Type,
                LogoUrl = manufacturerDto.LogoURL,
                Aggregator = manufacturerDto.Aggregator,
                ManufacturerState = manufacturerDto.State,
                Models = manufacturerDto.Models.Select(modelsDto =>
                    new CompatibleModelItem
                    {
                        Name = modelsDto.Model,
                        ProductType = modelsDto.Type,
                        OptimizationEnabled = modelsDto.Spo,
                    }).ToList()
            };
            return item;
        }
        // Reached for any manufacturer type other than the three above, so callers get null rather
        // than a partly filled item.
        return null;
    }
    
    /// <summary>
    /// Chooses which measurement and settings fields to copy by ProductType. The shared fields are
    /// copied the same way in all three branches: identity, names, logos, integration, connection
    /// and pending state, optimization support and insights.
    /// </summary>
    internal static DeviceItem? ToDeviceItem(this DeviceDto? deviceDto)
    {
        // Computed once before branching and used by the Car and Charger settings. It stays null
        // when there are no settings or no SkipSpoUntil.
        DateTime? skipSpoUntilUtc = null;
        
        if (deviceDto?.Settings is { SkipSpoUntil: not null })
        {
            // SpecifyKind only relabels the value as UTC without shifting it. A 14:00 reading with
            // Unspecified kind stays 14:00, but later conversions treat it as UTC.
            skipSpoUntilUtc = DateTime.SpecifyKind(
                deviceDto.Settings.SkipSpoUntil.Value,
                DateTimeKind.Utc);
        }
        
        if (deviceDto.ProductType.Equals(ProductType.Car))
        {
            // Car items carry state of charge, odometer and range besides power, plug and charging
            // state. They are the only items whose settings include MinimumCharge. Every
            // Measurements, Settings and Insights value is read through ?., so a missing
            // sub-object still yields a non-null wrapper whose fields are null. IsBroken is true
            // exactly when the DTO has no Settings.
            var item = new DeviceItem
            {
                DeviceId = deviceDto.Id,
                Name = deviceDto.Name,
                CustomDeviceName = deviceDto.CustomDeviceName,
                LogoUrl = deviceDto.LogoURL,
                CarImageUrl = deviceDto.CarImageURL,
                ProductType = deviceDto.ProductType,
                Integration = deviceDto.Integration,
                Manufacturer = deviceDto.Manufacturer,
                Connected = deviceDto.Connected,
                MissingLocation = deviceDto.MissingLocation,
                Measurements = new DeviceMeasurementItem
                {
                    Power = deviceDto.Measurements?.Power, 
                    Plugged = deviceDto.Measurements?.Plugged,
                    Charging = deviceDto.Measurements?.Charging,
                    StateOfCharge = deviceDto.Measurements?.StateOfCharge,
                    Odometer = deviceDto.Measurements?.Odometer,
                    Range = deviceDto.Measurements?.Range
                },
                Pending = deviceDto.Pending,
                OptimizationSupported = deviceDto.OptimizationSupported,
                UnsupportedReason = deviceDto.UnsupportedReason,
                OptimizationEnabled = deviceDto.OptimizationEnabled,
                IsBroken = deviceDto.Settings == null,
                Settings = new DeviceSettingsItem
                {
                    ChargeUntilHour = deviceDto.Settings?.ChargeUntilHour,
                    ChargeUntilMinute = deviceDto.Settings?.ChargeUntilMinute,
                    SkipSpoUntil = skipSpoUntilUtc,
                    MinimumCharge = deviceDto.Settings?.MinimumCharge
                },
                Insights = new DeviceInsightsItem
                {
                    CountAwayCharge = deviceDto.Insights?.CountAwayCharge,
                    CountHomeCharge = deviceDto.Insights?.CountHomeCharge,
                    MonthlyCost = deviceDto.Insights?.MonthlyCost,
                    MonthlySavings = deviceDto.Insights?.MonthlySavings,
                },
            };
            return item;
        }

        // Chargers share the Car branch's identity, IsBroken and insights mapping but copy a
        // narrower set of readings and settings.
        if (deviceDto.ProductType.Equals(ProductType.Charger))
        {
            // Charger items keep only the power, plugged and charging readings, plus the
            // charge-until time and the skip date. State of charge, odometer, range and
            // MinimumCharge are not copied, so those fields stay unset even if the DTO has them.
            var item = new DeviceItem
            {
                DeviceId = deviceDto.Id,
                Name = deviceDto.Name,
                CustomDeviceName = deviceDto.CustomDeviceName,
                LogoUrl = deviceDto.LogoURL,
                CarImageUrl = deviceDto.CarImageURL,
                ProductType = deviceDto.ProductType,
                Integration = deviceDto.Integration,
                Manufacturer = deviceDto.Manufacturer,
                Connected = deviceDto.Connected,
                MissingLocation = deviceDto.MissingLocation,
                Measurements = new DeviceMeasurementItem
                {
                    Power = deviceDto.Measurements?.Power,
                    Plugged = deviceDto.Measurements?.Plugged,
                    Charging = deviceDto.Measurements?.Charging
                },
                Pending = deviceDto.Pending,
                OptimizationSupported = deviceDto.OptimizationSupported,
                UnsupportedReason = deviceDto.UnsupportedReason,
                OptimizationEnabled = deviceDto.OptimizationEnabled,
                IsBroken = deviceDto.Settings == null,
                Settings = new DeviceSettingsItem()
                {
                    ChargeUntilHour = deviceDto.Settings?.ChargeUntilHour,
                    ChargeUntilMinute = deviceDto.Settings?.ChargeUntilMinute,
                    SkipSpoUntil = skipSpoUntilUtc
                },
                Insights = new DeviceInsightsItem
                {
                    CountAwayCharge = deviceDto.Insights?.CountAwayCharge,
                    CountHomeCharge = deviceDto.Insights?.CountHomeCharge,
                    MonthlyCost = deviceDto.Insights?.MonthlyCost,
                    MonthlySavings = deviceDto.Insights?.MonthlySavings
                },
            };
            return item;
        }

        if (deviceDto.ProductType.Equals(ProductType.HeatPump))
        {
            // Heat pump items take the hot-water and indoor temperatures with power. They assign
            // neither Settings nor IsBroken, so both keep whatever DeviceItem initialises them to,
            // and the computed skip date is not used. Code reading those values for a heat pump
            // must allow for that.
            var item = new DeviceItem
            {
                DeviceId = deviceDto.Id,
                Name = deviceDto.Name,
                CustomDeviceName = deviceDto.CustomDeviceName,
                LogoUrl = deviceDto.LogoURL,
                CarImageUrl = deviceDto.CarImageURL,
                ProductType = deviceDto.ProductType,
                Integration = deviceDto.Integration,
                Manufacturer = deviceDto.Manufacturer,
                Connected = deviceDto.Connected,
                MissingLocation = deviceDto.MissingLocation,
                Measurements = new DeviceMeasurementItem
                {
                    HotWaterTemperature = deviceDto.Measurements?.HotWaterTemperature,
                    IndoorTemperature = deviceDto.Measurements?.IndoorTemperature,
                    Power = deviceDto.Measurements?.Power
                },
                Pending = deviceDto.Pending,
                OptimizationSupported = deviceDto.OptimizationSupported,
                UnsupportedReason = deviceDto.UnsupportedReason,
                OptimizationEnabled = deviceDto.OptimizationEnabled,
                Insights = new DeviceInsightsItem
                {
                    CountAwayCharge = deviceDto.Insights?.CountAwayCharge,
                    CountHomeCharge = deviceDto.Insights?.CountHomeCharge,
                    MonthlyCost = deviceDto.Insights?.MonthlyCost,
                    MonthlySavings = deviceDto.Insights?.MonthlySavings,
                }
            };
            return item;
        }
        // Reached for any ProductType other than Car, Charger or HeatPump, giving callers null
        // instead of a device item.
        return null;
    }
}
