/*
 * Reply to a sent fault report; StatusId 1 means it was received.
 */
namespace ObveDex.Core.Models.Dtos;

public class ErrorReportResponseDto
{
    public int StatusId { get; set; }
    public string StatusHeaderMessage { get; set; }
    public string StatusMessage { get; set; }
    public string ErrorInfo { get; set; }
}
