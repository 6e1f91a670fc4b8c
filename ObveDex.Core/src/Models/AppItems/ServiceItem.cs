/*
 * Extends SimpleServiceItem with a service type, hour-measured and day flags and a start date,
 * mapped for SQLite. Its key Id is computed from ServiceType rather than stored, so two items with
 * the same ServiceType always get the same Id whatever their owner. ToString maps three
 * ServiceType values to display labels.
 */
using System;
using ObveDex.Core.Models.Enums;
using SQLite;

namespace ObveDex.Core.Models.AppItems;

public class ServiceItem : SimpleServiceItem
{
    [PrimaryKey]
    public int Id => (int)ServiceType;

    /// <summary>
    /// OwnerId is marked as a foreign key to SubscriptionItem, whose key is the string GroupId.
    /// </summary>
    [ForeignKey(typeof(SubscriptionItem))]
    public string OwnerId { get; set; }

    public ServiceType ServiceType { get; set; }

    public bool IsHourMeasured { get; set; }

    public bool ShowDay { get; set; }

    public DateTime StartDate { get; set; }

    public override string ToString()
    {
        switch (ServiceType)
        {
            case ServiceType.El:
                return "El";
            case ServiceType.Fjarrvarme:
                return "Fjärrvärme";
            case ServiceType.Produktion:
                return "Produktion";
            // Any other ServiceType value yields null, so callers that display the label must
            // handle null.
            default:
                return null;
        }

    }
}
