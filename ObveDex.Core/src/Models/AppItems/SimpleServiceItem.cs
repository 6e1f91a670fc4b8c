/*
 * Base of ServiceItem holding subscription number, type, utility, customer id and a SourceType;
 * Source is fixed at 2 and does not follow SourceType.
 */
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Models.AppItems;

public class SimpleServiceItem
{

    public string SubscriptionNr { get; set; }
    public SubscrType SubscriptionType { get; set; }
    public UtilityType Utility { get; set; }
    public string CustomerId { get; set; }
    public SourceType SourceType { get; set; }
    public int Source => 2;

    public int YearConsumption1 { get; set; }
}
