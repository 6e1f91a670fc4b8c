/*
 * Holds the outcome of sending a fault report: a success flag, a header message, a body message
 * and error info.
 */
namespace ObveDex.Core.Models.AppItems;
public class ErrorReportResponseItem
{
    public bool IsSuccess { get; set; }
    public string StatusHeaderMessage { get; set; }
    public string StatusMessage { get; set; }
    public string ErrorInfo { get; set; }
}
