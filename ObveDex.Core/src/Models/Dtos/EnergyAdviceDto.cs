using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Models.Dtos
{
 public class EnergyAdviceDto
 {
  /// <summary>
  /// Gets or sets unique identifier
  /// </summary>
  public string? Id { get; set; }

  /// <summary>
  /// Gets or sets relevance of the advice
  /// </summary>
  public double? Relevance { get; set; }

  /// <summary>
  /// Gets or sets estimated savings per year
  /// </summary>
  public double? EstimatedYearlySavingsEnergy { get; set; }

  /// <summary>
  /// Gets or sets title of the advice
  /// </summary>
  public string? Title { get; set; }

  /// <summary>
  /// Gets or sets detailed description/content of the energy advice
  /// </summary>
  public string? Content { get; set; }

  /// <summary>
  /// Gets or sets key
  /// </summary>
  public string? Key { get; set; }

  /// <summary>
  /// Gets or sets user status regarding this advice
  /// </summary>
  public EnergyAdviceStatus Status { get; set; }

  /// <summary>
  /// Gets or sets type of energy advice
  /// </summary>
  public EnergyAdviceType Type { get; set; }

  /// <summary>
  /// Gets or sets date when user activated/accepted this advice
  /// </summary>
  public DateTime? ActivatedAt { get; set; }

  /// <summary>
  /// Gets or sets date when status was last updated
  /// </summary>
  public DateTime? UpdatedStatusAt { get; set; }

  /// <summary>
  /// Gets or sets list of estimated monetary savings per year
  /// </summary>
  public List<EnergyMonetarySavingDto> EstimatedYearlySavingsMonetary { get; set; } = new List<EnergyMonetarySavingDto>();

  /// <summary>
  /// Gets or sets link related to this advice
  /// </summary>
  public EnergyAdviceLinkDto? Link { get; set; }

  /// <summary>
  /// Gets or sets list of financing options
  /// </summary>
  public List<EnergyAdviceFinancingOptionDto> FinancingOptions { get; set; } = new List<EnergyAdviceFinancingOptionDto>();

  /// <summary>
  /// Gets or sets investment cost information
  /// </summary>
  public EnergyAdviceInvestmentCostDto? InvestmentCost { get; set; }
 }
}
