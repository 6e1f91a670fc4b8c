/*
 * Push message kinds; Misc is zero, so it is the default.
 */
namespace ObveDex.Core.Models;

public enum PushMessageType
{
	Misc,
	Driftmeddelanden,
	Bevakning
}
