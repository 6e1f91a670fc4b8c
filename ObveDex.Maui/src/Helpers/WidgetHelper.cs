using ObveDex.Maui.ViewModels;

namespace ObveDex.Maui.Helpers;

static class WidgetHelper
{
    internal static string GetSmartControlBatteryIcon(DeviceItemViewModel device)
    {
        switch (device.Measurements.StateOfChargePercentage)
        {
            // Icon should be "BatteryEmpty" when battery level is 0%.
            case 0:
                return Application.Current.Resources["EmptyBatteryIcon"].ToString();
            
            // Icon should be "BatteryLow" when battery level is below 15%.
            case < 15:
                return Application.Current.Resources["LowBatteryIcon"].ToString();
            
            // Icon should be "BatteryQuarter" when battery level is between 15 to 39%.
            case >= 15 and < 40:
                return Application.Current.Resources["QuarterBatteryIcon"].ToString();
            
            // Icon should be "BatteryHalf" when battery level is between 40 to 59%. 
            case >= 40 and < 60:
                return Application.Current.Resources["HalfBatteryIcon"].ToString();
            
            // Icon should be "BatteryThreeQuarter" when battery level is between 60 to 89%. 
            case >= 60 and < 90:
                return Application.Current.Resources["ThreeQuarterBatteryIcon"].ToString();
            
            // Icon should be "BatteryFull" when battery level is between 90% to 100%. 
            case >= 90 and <= 100:
                return Application.Current.Resources["BatteryIcon"].ToString();
            
            // Icon should be "BatteryFull" when battery level is over 100% or unknown. 
            default:
                return Application.Current.Resources["BatteryIcon"].ToString();
        }
    }
    
    // Returns the red widget color if the device battery level is 10% or less, otherwise the primary color
    internal static Color GetSmartControlColor(DeviceItemViewModel device) =>
        device.Measurements.StateOfChargePercentage > 10 ? Application.Current.PrimaryColor() : Application.Current.WidgetRedColor();
    
    // Changes the text and icon color to green if the device is charging
    internal static Color GetChargingBoxTextColor(DeviceItemViewModel device) =>
        device.Measurements.Charging != true ? Application.Current.TextColor() : Application.Current.WidgetGreenColor();

}
