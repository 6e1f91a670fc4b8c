/*
 * One checkpoint line of a fault-report option.
 */
namespace ObveDex.Core.Models.Dtos;

public class CheckPointDto
{
    public string Title { get; set; }
    public bool IsBold { get; set; }
    public string IconId { get; set; }
}
