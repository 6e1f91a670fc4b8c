using ObveDex.Core.Models.Enums;

namespace ObveDex.Maui.Helpers;

internal static class EventHelper
{
    internal static string GetEventIcon(EventType type)
    {
        return type switch
        {
            EventType.SpotPrice => Application.Current.Resources["BoltIcon"].ToString(),
            EventType.UsageHistory => Application.Current.Resources["HouseSuccessIcon"].ToString(),
            EventType.Tips => Application.Current.Resources["LightbulbIcon"].ToString(),
            EventType.News => Application.Current.Resources["ListCheckIcon"].ToString(),
            _ => Application.Current.Resources["LightbulbIcon"].ToString(),
        };
    }

    internal static string GetButtonText(EventType type)
    {
        return type switch
        {
            EventType.SpotPrice => "Driftinformation",
            EventType.UsageHistory => "Förbrukningshistorik",
            EventType.Tips => "Se månadsinsikter",
            EventType.News => "Se energitips",
            _ => "",
        };
    }
}
