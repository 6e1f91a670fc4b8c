/*
 * Exception type built from a message alone, inheriting BaseException's default flags.
 */
namespace ObveDex.Core.Exceptions;

public class InvoiceNotFoundException : BaseException
{
	public InvoiceNotFoundException(string message)
		: base (message)
	{
	}
}
