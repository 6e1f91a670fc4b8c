/*
 * Disturbance notice with a title, a description and a ShowFrom to ShowTo window.
 */
namespace ObveDex.Core.Models;

public class ServerDisturbanceItem
{
    public string Title { get; set; }
    public string Description { get; set; }
    public DateTime ShowFrom { get; set; }
    public DateTime ShowTo { get; set; }
}
