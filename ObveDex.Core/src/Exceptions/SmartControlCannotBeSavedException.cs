/*
 * Message-only BaseException subtype with no added state.
 */
namespace ObveDex.Core.Exceptions;

public class SmartControlCannotBeSavedException : BaseException
{
	public SmartControlCannotBeSavedException(string message)
		: base(message)
	{
	}
}
