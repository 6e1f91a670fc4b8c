/*
 * One service (electricity, district heating or production) of a facility; GroupId names the
 * facility it belongs to.
 */
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Models.Dtos;

public class ServicesDto
{
    public string GroupId { get; set; }
    public string CustomerId { get; set; }
    public string SubscriptionNr { get; set; }
    public SubscrType SubscriptionType { get; set; }
    public UtilityType Utility { get; set; }
    public SourceType Source { get; set; }
    public bool IsHourMeasured { get; set; }
    public bool ShowDay { get; set; }
    public DateTime DeliveredFrom { get; set; }
    public int YearConsumption1 { get; set; }
}
