/*
 * The report form a fault-report option leads to; Type is an ErrorReportType value.
 */
namespace ObveDex.Core.Models.Dtos;

public class ErrorReportDto
{
    public string Title { get; set; }
    public string IconId { get; set; }
    public bool IsIconAtEnd { get; set; }
    public int Type { get; set; }
    public string Contact { get; set; }
    public string HelpText { get; set; }
}
