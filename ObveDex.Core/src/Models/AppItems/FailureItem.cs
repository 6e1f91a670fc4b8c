/*
 * Holds one outage flag: a key with a boolean value, info text, an integer utility, a subscription
 * number and AltNr.
 */
namespace ObveDex.Core.Models.AppItems;

public class FailureItem
{
	public string Key { get; set; }
	public bool Value { get; set; }
	public string Info { get; set; }
	public int Utility { get; set; }
	public string SubscriptionNr { get; set; }
	public string AltNr { get; set; }
}
