/*
 * Holds one checkpoint line: a title, a bold flag and an icon id.
 */
namespace ObveDex.Core.Models.AppItems;
public class CheckPointItem
{
	public string Title { get; set; }
	public bool IsBold { get; set; }
	public string IconId { get; set; }
}
