/*
 * Exception type carrying just a message through to BaseException.
 */
namespace ObveDex.Core.Exceptions;

public class SmartControlErrorException : BaseException
{
	public SmartControlErrorException(string message)
		: base(message)
	{
	}
}
