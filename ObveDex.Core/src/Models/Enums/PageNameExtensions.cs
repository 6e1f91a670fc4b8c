/*
 * Maps each PageName to its display title text.
 */
using System;

namespace ObveDex.Core.Models.Enums;

public static class PageNameExtensions
{
    public static string GetString(this PageName pageName)
    {
        // Each title is returned exactly as written, with its own leading characters; a PageName
        // with no entry here, including one added later to the enum, throws
        // ArgumentOutOfRangeException.
        return pageName switch
        {
            PageName.Error => ". Fel på tjänsten.",
            PageName.SpotPricePage => ". Visa Timpris.",
            PageName.InvoicesPage => ". Dina fakturor.",
            PageName.SmartControlPage => " Smartstyrning.",
            PageName.OnOffWidget => "On/Off Widget",
            PageName.ConsumptionPage => ". Dina smarta insikter.",
            PageName.ServicesPageEl => ". Din elförbrukning.",
            PageName.ServicesPageFjarrvarme => ". Din fjärrvärme.",
            PageName.ServicesPageProduction => ". Din Elproduktion.",
            _ => throw new ArgumentOutOfRangeException(nameof(pageName), pageName, null)
        };
    }
}
