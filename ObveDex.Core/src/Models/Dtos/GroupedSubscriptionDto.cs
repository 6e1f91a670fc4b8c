/*
 * One facility (subscription group) with its address, area and display flags, and its services.
 */
namespace ObveDex.Core.Models.Dtos;

/// <summary>
/// Shown with ServicesDto: each entry in Services carries its own GroupId, which names the facility
/// and so should match this GroupId.
/// </summary>
public class GroupedSubscriptionDto
{
    public string GroupId { get; set; }
    public string Name { get; set; }
    public bool IsPoa { get; set; }
    public bool ShowDay { get; set; }
    public bool ShowHour { get; set; }
    public bool IsLocalNetArea { get; set; }
    public string SubscriptionAddress { get; set; }
    public string SubscriptionCity { get; set; }
    public string SubscriptionZipCode { get; set; }
    public string ElAreaCode { get; set; }
    /// <summary>
    /// Nullable, so a facility with no known position has no coordinates rather than 0,0.
    /// </summary>
    public double? PostalLatitude { get; set; }
    public double? PostalLongitude { get; set; }
    public bool IsInactiveSubscription { get; set; }
    /// <summary>
    /// Starts as an empty list, so a new instance enumerates with no null check; a caller or
    /// deserializer can still assign null.
    /// </summary>
    public List<ServicesDto> Services { get; set; } = new List<ServicesDto>();
}
