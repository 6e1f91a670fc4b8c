/*
 * Gathers an error report: contact, group id, subscription address, the Errorflow string array,
 * description, phone, email, optional longitude and latitude, a byte-array attachment and the
 * user's full name.
 */
namespace ObveDex.Core.Models.AppItems;

public class SendErrorReportItem
{
    public string Contact { get; set; }
    public string GroupId { get; set; }
    public string SubscriptionAddress { get; set; }
    public string SubscriptionZipCode { get; set; }
    public string SubscriptionCity { get; set; }
    public string[] Errorflow { get; set; }
    public string Description { get; set; }
    public string Phone { get; set; }
    public string Email { get; set; }
    public double? Longitude { get; set; }
    public double? Latitude { get; set; }
    public byte[] Attachment { get; set; }
    public string UserFullname { get; set; }
}
