/*
 * Stores a subscription in SQLite keyed by GroupId, with name, address, coordinates, display flags
 * and inactive state. DisplayName is computed from the name and two flags. Services is
 * Ignore-marked, so it is no column and starts as the empty list the constructor creates.
 */
using System.Collections.Generic;
using ObveDex.Core.Models.Enums;
using SQLite;

namespace ObveDex.Core.Models.AppItems;

public class SubscriptionItem
{
    [PrimaryKey]
    public string GroupId { get; set; }

    public string Name { get; set; }

    public bool IsFullmakt { get; set; }

    /// <summary>
    /// Inactive wins over fullmakt: a name "A" with both flags set shows "A (inaktiv)", with only
    /// IsFullmakt "A (fullmakt)", and with neither just "A".
    /// </summary>
    public string DisplayName => IsInactiveSubscription ? this.Name + " (inaktiv)" 
                               : IsFullmakt ? this.Name + " (fullmakt)" : this.Name;

    public bool ShowHour { get; set; }
    public bool ShowDay { get; set; }
    public bool IsLocalNetArea { get; set; }
    public string SubscriptionAddress { get; set; }
    public string SubscriptionZipCode { get; set; }
    public string SubscriptionCity { get; set; }
    public string ElAreaCode { get; set; }
    public double? PostalLatitude { get; set; }
    public double? PostalLongitude { get; set; }
    public bool IsInactiveSubscription { get; set; }

    [List]
    [SQLite.Ignore]
    public List<ServiceItem> Services { get; set; }

    public SubscriptionItem()
    {
        this.Services = new List<ServiceItem>();
    }
}
