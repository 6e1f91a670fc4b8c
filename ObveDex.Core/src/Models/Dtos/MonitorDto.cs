/*
 * Internal monitor records: one holds a saved monitor's limits and active flag, the other a
 * triggered event with subscription name, consumption, category, description, reading and
 * notification dates and message.
 */
namespace ObveDex.Core.Models.Dtos
{
 internal class MonitorDto
 {
  public int SavedId { get; set; }
  public string? SubscriptionNr { get; set; }
  /// <summary>
  /// Nullable, so a monitor may set only one of its two bounds.
  /// </summary>
  public int? LowerLimit { get; set; }
  public int? UpperLimit { get; set; }
  public bool Active { get; set; }
 }

 internal class MonitorTriggedDto
 {
  public string? SubscriptionNr { get; set; }
  public int? LowerLimit { get; set; }
  public int? UpperLimit { get; set; }
  public bool Active { get; set; }
  public string? SubscriptionName { get; set; }
  public double? Consumption { get; set; }
  public int CategoryId { get; set; }
  public string? Description { get; set; }
  public DateTime ReadingDate { get; set; }
  public DateTime NotificationDate { get; set; }
  public string? NotificationMessage { get; set; }
 }
}
