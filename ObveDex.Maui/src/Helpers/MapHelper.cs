#if ANDROID
using Android.Gms.Maps.Model;
#endif
using Microsoft.Maui.Devices.Sensors;
using ObveDex.Maui.Controls;

namespace ObveDex.Maui.Helpers;

public static class MapHelper
{
    public static List<CustomPin> CustomPins { get; set; } = new List<CustomPin>();
#if ANDROID

    public static CustomPin? GetCustomPin(Marker marker)
    {
        Location currentLocation = new Location(marker.Position.Latitude, marker.Position.Longitude);

        foreach (CustomPin customPin in CustomPins)
        {
            if (customPin.Location == currentLocation)
            {
                return customPin;
            }
        }

        return null;
    }
    
    internal static void SetMarkerOptionIcon(MarkerOptions markerOption, string pinType)
    {
        switch (pinType)
        {
            case "Åtgärdat":
                markerOption.SetIcon(BitmapDescriptorFactory.FromResource(ObveDex.Maui.Resource.Drawable.pin_dangerous_done));
                break;
            case "Planerat avbrott":
                markerOption.SetIcon(BitmapDescriptorFactory.FromResource(ObveDex.Maui.Resource.Drawable.pin_no_supply));
                break;
            case "Driftstörning":
                markerOption.SetIcon(BitmapDescriptorFactory.FromResource(ObveDex.Maui.Resource.Drawable.pin_breakdown));
                break;
            default:
                markerOption.SetIcon(BitmapDescriptorFactory.FromResource(ObveDex.Maui.Resource.Drawable.pin_info));
                break;
        }
    }
    
    internal static void SetMarkerIcon(Marker marker, string pinType)
    {
        switch (pinType)
        {
            case "Åtgärdat":
                marker.SetIcon(BitmapDescriptorFactory.FromResource(ObveDex.Maui.Resource.Drawable.pin_dangerous_done));
                break;
            case "Planerat avbrott":
                marker.SetIcon(BitmapDescriptorFactory.FromResource(ObveDex.Maui.Resource.Drawable.pin_no_supply));
                break;
            case "Driftstörning":
                marker.SetIcon(BitmapDescriptorFactory.FromResource(ObveDex.Maui.Resource.Drawable.pin_breakdown));
                break;
            default:
                marker.SetIcon(BitmapDescriptorFactory.FromResource(ObveDex.Maui.Resource.Drawable.pin_info));
                break;
        }
    }
    
    internal static void SetMarkerIconToActive(Marker marker, string pinType)
    {
        switch (pinType)
        {
            case "Åtgärdat":
                marker.SetIcon(BitmapDescriptorFactory.FromResource(ObveDex.Maui.Resource.Drawable.pin_dangerous_done_active));
                break;
            case "Planerat avbrott":
                marker.SetIcon(BitmapDescriptorFactory.FromResource(ObveDex.Maui.Resource.Drawable.pin_no_supply_active));
                break;
            case "Driftstörning":
                marker.SetIcon(BitmapDescriptorFactory.FromResource(ObveDex.Maui.Resource.Drawable.pin_breakdown_active));
                break;
            default:
                marker.SetIcon(BitmapDescriptorFactory.FromResource(ObveDex.Maui.Resource.Drawable.pin_info));
                break;
        }
    }
#endif
}
