/*
 * Plain message-only subtype of BaseException, adding no members of its own.
 */
namespace ObveDex.Core.Exceptions;

public class RequestException : BaseException
{
    public RequestException(string message)
        : base (message)
    {
    }
}
