/*
 * Maps an event type to the icon resource and the button label shown for it.
 */
using ObveDex.Core.Models.Enums;

namespace ObveDex.Maui.Helpers;

internal static class EventHelper
{
    /// <summary>
    /// Insights and any unmapped type share the lightbulb icon resource.
    /// </summary>
    internal static string GetEventIcon(EventType type)
    {
        return type switch
        {
            EventType.OperatingInfo => Application.Current.Resources["BoltIcon"].ToString(),
            EventType.Monitor => Application.Current.Resources["HouseSuccessIcon"].ToString(),
            EventType.Insights => Application.Current.Resources["LightbulbIcon"].ToString(),
            EventType.EnergyAdvice => Application.Current.Resources["ListCheckIcon"].ToString(),
            _ => Application.Current.Resources["LightbulbIcon"].ToString(),
        };
    }

    /// <summary>
    /// Labels are fixed text rather than localized resources, and an unmapped type gets an empty
    /// string.
    /// </summary>
    internal static string GetButtonText(EventType type)
    {
        return type switch
        {
            EventType.OperatingInfo => "Driftinformation",
            EventType.Monitor => "Förbrukningshistorik",
            EventType.Insights => "Se månadsinsikter",
            EventType.EnergyAdvice => "Se energitips",
            _ => "",
        };
    }
}
