/*
 * Pairs a property name with the list of values accepted for it.
 */
namespace ObveDex.Core.Models.Dtos;

public class DependentPropertyItem
{
    public string Property { get; set; }
    public List<string> AcceptedValues { get; set; }
}
