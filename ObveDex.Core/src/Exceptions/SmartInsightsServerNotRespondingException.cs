/*
 * Separate message-only type from SmartInsightsErrorException, both deriving directly from
 * BaseException.
 */
namespace ObveDex.Core.Exceptions;

public class SmartInsightsServerNotRespondingException : BaseException
{
	public SmartInsightsServerNotRespondingException(string message)
		: base(message)
	{
	}
}
