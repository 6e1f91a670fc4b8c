/*
 * Describes one energy advice with relevance, estimated yearly savings, texts, key, status, type
 * and timestamps. Only IsSeen and SeenId are table columns, with SeenId as the key, kept apart
 * from the Ignore-marked Id. Every other property is Ignore-marked too, so rows read back carry
 * only the seen state; the attributes are written with their SQLite namespace since the file has
 * no using for it.
 */
using ObveDex.Core.Models.Enums;
namespace ObveDex.Core.Models.AppItems.SmartInsightsItems;

public class EnergyAdviceItem
{
	public bool IsSeen { get; set; }

	[SQLite.PrimaryKey]
	public string SeenId { get; set; }
	[SQLite.Ignore]
	public string Id { get; set; }
	[SQLite.Ignore]
	public double? Relevance { get; set; }
	[SQLite.Ignore]
	public double? EstimatedYearlySavingsEnergy { get; set; }
	[SQLite.Ignore]
	public string Title { get; set; }
	[SQLite.Ignore]
	public string Subtitle { get; set; }
	[SQLite.Ignore]
	public string Content { get; set; }
	[SQLite.Ignore]
	public string Key { get; set; }
	[SQLite.Ignore]
	public EnergyAdviceStatus Status { get; set; }
	[SQLite.Ignore]
	public EnergyAdviceType Type { get; set; }
	[SQLite.Ignore]
	public DateTime? ActivatedAt { get; set; }
	[SQLite.Ignore]
	public DateTime? UpdatedStatusAt { get; set; }
}
