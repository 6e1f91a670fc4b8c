/*
 * Bank e-ID authentication reply with an error code and description, an auto-start token, an order
 * reference and a text response date.
 */
namespace ObveDex.Core.Models.Dtos;

public class AuthenticateBankIdDto
{
    public string ErrCode { get; set; }
    public string ErrCodeDescription { get; set; }
    public string BankIdAutoStartToken { get; set; }
    public string BankIdOrderRef { get; set; }
    public string ResponseDate { get; set; }
}
