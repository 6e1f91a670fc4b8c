/*
 * Spot price at a date; Price may be null, alongside Status and MissingValue.
 */
namespace ObveDex.Core.Models.Dtos
{
 public class SpotPriceDto
 {
  public double? Price { get; set; }

  public DateTime SpotDate { get; set; }

  public int Status { get; set; }

  public bool MissingValue { get; set; }
 }
} // ObveDex.Core.Models.Dtos
