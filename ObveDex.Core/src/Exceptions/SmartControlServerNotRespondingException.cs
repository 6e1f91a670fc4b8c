/*
 * Message-only type, distinct from SmartControlErrorException so handlers can separate them.
 */
namespace ObveDex.Core.Exceptions;

public class SmartControlServerNotRespondingException : BaseException
{
	public SmartControlServerNotRespondingException(string message)
		: base(message)
	{
	}
}
