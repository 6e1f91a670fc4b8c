/*
 * Result of comparing hour and variable prices; every numeric field may be null.
 */
namespace ObveDex.Core.Models.Dtos;

public class CompareElHourVariablePriceDto
{
    public bool IsSatisfied { get; set; }
    public int? Compare { get; set; }
    public int? HourPrice { get; set; }
    public int? VariablePrice { get; set; }
}
