/*
 * One outage flag of a service: a key with a boolean value and info text.
 */
namespace ObveDex.Core.Models.Dtos;

public class FailureDto
{
    public string Key { get; set; }
    public bool Value { get; set; }
    public string Info { get; set; }
    public int Utility { get; set; }
    public string SubscriptionNr { get; set; }
    public string AltNr { get; set; }
}
