/*
 * A home's energy use for a period, broken down by category.
 */
namespace ObveDex.Core.Models.Dtos;

public class EnergyUsageCategoriesDto
{
    public string Accuracy { get; set; }
    public double TotalValue { get; set; }
    public string From { get; set; }
    public string To { get; set; }
    public string Unit { get; set; }
    public List<EnergyCategoryDto> Breakdown { get; set; }
}
