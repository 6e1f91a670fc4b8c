/*
 * Outcome of signing an offer: a status id with error info and reason.
 */
namespace ObveDex.Core.Models.Dtos;

public class SignAgreementStatusDto
{
    public int StatusId { get; set; }
    public string ErrorInfo { get; set; }
    public string Reason { get; set; }
}
