/*
 * Message-only BaseException subtype; ErrorCode keeps the enum's default value.
 */
namespace ObveDex.Core.Exceptions;

public class SmartInsightsErrorException : BaseException
{
	public SmartInsightsErrorException(string message)
		: base(message)
	{
	}
}
