/*
 * One node of the fault-report choice tree: a question or choice with nested options,
 * checkpoints to try first, and the report form it leads to.
 */
namespace ObveDex.Core.Models.Dtos;

public class ErrorOptionDto
{
    public int Id { get; set; }
    public string IconId { get; set; }
    public string Title { get; set; }
    public string Question { get; set; }
    public string HelpText { get; set; }
    public List<CheckPointDto> Checkpoints { get; set; }
    public ErrorReportDto ErrorReport { get; set; }
    public List<ErrorOptionDto> Options { get; set; }
}
