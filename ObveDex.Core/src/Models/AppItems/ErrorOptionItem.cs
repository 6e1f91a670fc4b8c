/*
 * Describes one node of a fault-report choice tree; each node can nest child options and
 * checkpoints and carry a report item.
 */
namespace ObveDex.Core.Models.AppItems;
public class ErrorOptionItem
{
    public int Id { get; set; }
    public string IconId { get; set; }
    public string Question { get; set; }
    public string Title { get; set; }
    public bool KnownIssues { get; set; }
    public string GroupId { get; set; }
    public string HelpText { get; set; }
    /// <summary>
    /// True exactly when GroupId is neither null nor empty; no other member affects it.
    /// </summary>
    public bool IsSubscriptionItem { get => !string.IsNullOrEmpty(GroupId); }

    public ErrorReportItem ErrorReport { get; set; }

    public List<ErrorOptionItem> Options { get; set; }
    public List<CheckPointItem> Checkpoints { get; set; }
}
