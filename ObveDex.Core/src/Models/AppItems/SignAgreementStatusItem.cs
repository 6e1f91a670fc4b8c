/*
 * Carries a StatusId with ErrorInfo and Reason strings for a signing status.
 */
namespace ObveDex.Core.Models.AppItems;

public class SignAgreementStatusItem
{
    public int StatusId { get; set; }
    public string ErrorInfo { get; set; }
    public string Reason { get; set; }
}
