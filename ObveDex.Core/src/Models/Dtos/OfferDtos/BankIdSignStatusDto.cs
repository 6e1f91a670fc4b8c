/*
 * Holds one signing status reply: an error code, an order reference, an integer signed status and
 * a progress code.
 */
namespace ObveDex.Core.Models.Dtos.OfferDtos;

public class BankIdSignStatusDto
{
    public string ErrCode { get; set; }
    public string OrderRef { get; set; }
    public int SignedStatus { get; set; }
    public string ProgressStatusCode { get; set; }
}
