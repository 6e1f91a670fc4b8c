/*
 * Translates energy category keys into Swedish display names, using the same keys as the icon
 * helper's category switch. An unknown key is logged through a lazily resolved logger and is then
 * returned as its own display name.
 */
using ObveDex.Core;
using ObveDex.Core.Exceptions;

namespace ObveDex.Maui.Helpers;

static class SmartInsightsNameHelper
{

    private static ILoggerService loggerHelper;

    private static ILoggerService Logger => loggerHelper ?? (loggerHelper = DependencyResolver.Resolve<ILoggerService>());
    
    internal static string GetEnergyCategoryName(string category) =>
        category switch
        {
            "heating" => "Uppvärmning",
            "washing" => "Tvätt",
            "water_heating" => "Varmvatten",
            "lighting" => "Belysning",
            "consumer_electronics" => "Hemelektronik",
            "cooking" => "Matlagning",
            "always_on" => "Alltid på",
            "fridge_freezer" => "Kyl och frys",
            "cooling" => "Kyla",
            "electric_vehicle" => "Elbil",
            "other" => "Övrigt",
            "standing_charge" => "Standing charge",
            _ => GetDefaultEnergyCategoryName(category)
        };    
    
    /// <summary>
    /// Because the raw key is returned, a key such as "pool" shows as "pool" and not as blank text.
    /// The log entry is written on every such call, not only the first.
    /// </summary>
    private static string GetDefaultEnergyCategoryName(string category)
    {
        Logger.LogException(
            new SmartInsightsErrorException($"EnergyCategoryName for '{category}' is missing. Using default name."),
            nameof(SmartInsightsNameHelper));

        return category;
    }
}
