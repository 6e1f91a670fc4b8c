/*
 * Pairs link text with a URL; both start null until set.
 */
namespace ObveDex.Core.Models.Dtos
{
 public class EnergyAdviceLinkDto

 {
  public string Text { get; set; } = null!;

  public string Url { get; set; } = null!;
 }
}
