/*
 * Holds a single Url string for smart control.
 */
namespace ObveDex.Core.Models.AppItems;

public class SmartControlItem
{
    public string Url { get; set; }
}
