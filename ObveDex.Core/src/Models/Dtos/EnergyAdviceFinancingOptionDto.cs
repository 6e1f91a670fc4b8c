/*
 * A way to finance an energy advice (a loan or a subsidy).
 */
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Models.Dtos;

public class EnergyAdviceFinancingOptionDto
{
    public EnergyAdviceFinancingOptionType Type { get; set; }
}
