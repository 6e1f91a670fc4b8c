/*
 * A fault report as sent to the server: the chosen flow, description, contact details, place and
 * an optional photo; the session token goes in Dst.
 */
namespace ObveDex.Core.Models.Dtos;

public class SendErrorReportDto
{
    public string Dst { get; set; }
    public string UserFullname { get; set; }
    public string SubscriptionNr { get; set; }
    public string SubscriptionAddress { get; set; }
    public string SubscriptionZipCode { get; set; }
    public string SubscriptionCity { get; set; }
    public string[] Errorflow { get; set; }
    public string Description { get; set; }
    public string Contact { get; set; }
    public string Phone { get; set; }
    public string Mail { get; set; }
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
    public byte[] Attachment { get; set; }
}
