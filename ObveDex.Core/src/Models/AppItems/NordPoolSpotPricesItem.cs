/*
 * Holds spot hour prices for one date in four separate lists, EA1 to EA4. The constructor creates
 * all four as empty lists so callers can add hours at once, though the setters can still replace
 * them.
 */
using System;
using System.Collections.Generic;

namespace ObveDex.Core.Models.AppItems;

public class NordPoolSpotPricesItem
{
    public NordPoolSpotPricesItem()
    {
        LiSpotHoursEA1 = new List<SpotHourItem>();
        LiSpotHoursEA2 = new List<SpotHourItem>();
        LiSpotHoursEA3 = new List<SpotHourItem>();
        LiSpotHoursEA4 = new List<SpotHourItem>();
    }

    public DateTime PriceAtDate { get; set; }
    public List<SpotHourItem> LiSpotHoursEA1 { get; set; }
    public List<SpotHourItem> LiSpotHoursEA2 { get; set; }
    public List<SpotHourItem> LiSpotHoursEA3 { get; set; }
    public List<SpotHourItem> LiSpotHoursEA4 { get; set; }
}
