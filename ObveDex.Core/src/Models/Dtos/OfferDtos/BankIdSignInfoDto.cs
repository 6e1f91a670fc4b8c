/*
 * Holds the reply to an electronic-ID signing request: an error code and its description, an
 * autostart token, an order reference and a response date.
 */
namespace ObveDex.Core.Models.Dtos.OfferDtos;

public class BankIdSignInfoDto
{
    public string ErrCode { get; set; }
    public string ErrCodeDescription { get; set; }
    public string BankIdAutoStartToken { get; set; }
    public string BankIdOrderRef { get; set; }
    public string ResponseDate { get; set; }
}
