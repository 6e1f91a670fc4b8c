/*
 * Maps smart-insights keys to icon strings and Swedish required-field messages. Energy advice
 * icons are read from application resources by key, while home profile options and energy
 * categories map to fixed glyph strings. An unknown option or category key does not throw: it logs
 * a SmartInsightsErrorException through a lazily resolved logger and falls back to a default
 * glyph.
 */
using ObveDex.Core;
using ObveDex.Core.Exceptions;
using ObveDex.Core.Models.AppItems.SmartInsightsItems;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Maui.Helpers;

using Microsoft.Maui.Controls;

static class SmartInsightsIconHelper
{
    private static ILoggerService loggerHelper;

    /// <summary>
    /// The logger is resolved on first use and cached in loggerHelper, so the resolver runs only
    /// once a missing-key fallback needs it.
    /// </summary>
    private static ILoggerService Logger => loggerHelper ?? (loggerHelper = DependencyResolver.Resolve<ILoggerService>());

    /// <summary>
    /// None, EnergyTip and any unlisted value all share the coins icon; only Upgrade gets a
    /// different one.
    /// </summary>
    internal static string GetEnergyAdviceIcon(EnergyAdviceType type) =>
        type switch
        {
            EnergyAdviceType.EnergyTip => Application.Current.Resources["CoinsIcon"].ToString(),
            EnergyAdviceType.None => Application.Current.Resources["CoinsIcon"].ToString(),
            EnergyAdviceType.Upgrade => Application.Current.Resources["GraphUpIcon"].ToString(),
            _ => Application.Current.Resources["CoinsIcon"].ToString()
        };

    /// <summary>
    /// Keys match case-sensitively; heating_type_primary and heating_type_other share one glyph.
    /// </summary>
    internal static string GetHomeProfileOptionIcon(string key) =>
        key switch
        {
            "house_type" => "\ue1b1",
            "living_area" => "\uf545",
            "persons" => "\ue300",
            "heating_type_primary" => "\ue00c",
            "heating_type_other" => "\ue00c",
            "hotwater_type" => "\uf043",
            _ => GetDefaultHomeProfileOptionIcon(key)
        };
    
    /// <summary>
    /// The living_area text is built from the item's Limits. For example, Min 20 and Max 300 give
    /// "mellan 20m² och 300m²", and a null Limits leaves both bounds empty. Any other key,
    /// including heating_type_other and hotwater_type, uses the item's Name.
    /// </summary>
    internal static string GetHomeProfileRequiredFieldText(HomeProfileOptionItem optionItem) =>
        optionItem.Key switch
        {
            "house_type" => $"Typ av bostad är obligatoriskt",
            
            "living_area" => $"Ange en storlek mellan {optionItem.Limits?.Min}m² och {optionItem.Limits?.Max}m²",
            
            "persons" => $"Antal personer är obligatoriskt",
            
            "heating_type_primary" => $"Huvudsaklig uppvärmning är obligatoriskt",
            
            _ => $"{optionItem.Name} är obligatoriskt"
        };

    /// <summary>
    /// Returns the same glyph as house_type after logging.
    /// </summary>
    private static string GetDefaultHomeProfileOptionIcon(string key)
    {
        Logger.LogException(
            new SmartInsightsErrorException($"HomeProfileOptionIcon for '{key}' is missing. Using default icon."),
            nameof(SmartInsightsIconHelper));

        return "\ue1b1";
    }
    
    internal static string GetEnergyCategoryIcon(string categoryKey) =>
        categoryKey switch
        {
            "heating" => "\ue00c",
            "washing" => "\uf898",
            "water_heating" => "\uf043",
            "lighting" => "\uf672",
            "consumer_electronics" => "\uf26c",
            "cooking" => "\ue01d",
            "always_on" => "\uf011",
            "fridge_freezer" => "\uf2dc",
            "cooling" => "\uf8f4",
            "electric_vehicle" => "\ue341",
            "other" => "\uf1e6",
            "standing_charge" => "\uf1e6",
            _ => GetDefaultEnergyCategoryIcon(categoryKey)
        };
    
    /// <summary>
    /// Returns the same glyph used for other and standing_charge after logging.
    /// </summary>
    private static string GetDefaultEnergyCategoryIcon(string key)
    {
        Logger.LogException(
            new SmartInsightsErrorException($"EnergyCategoryIcon for '{key}' is missing. Using default icon."),
            nameof(SmartInsightsIconHelper));

        return "\uf1e6";
    }
}
