/*
 * Plain energy containers: return-on-investment bounds with a unit, an advice list, monetary
 * savings by type, and category values with percentages.
 */
using System;
using System.Collections.Generic;

namespace ObveDex.Core.Models.Dtos
{
 public class EnergyAdviceReturnOfInvestmentDto
 {
  public string Unit { get; set; }

  public double From { get; set; }

  public double To { get; set; }
 }

 public class EnergyAdvisorDto
 {
  /// <summary>
  /// Starts as an empty list, so callers can add advices without a null check.
  /// </summary>
  public List<EnergyAdviceDto> Advices  { get; set; } = new List<EnergyAdviceDto>();
 }

 public class EnergyMonetarySavingDto
 {
  public string Type { get; set; }
  public double Cost { get; set; }

  public double CostPerWh { get; set; }
 }

 public class EnergyCategoryDto
 {
  public string Category { get; set; }
  public double Value { get; set; }

  public double Percentage { get; set; }
 }
}
