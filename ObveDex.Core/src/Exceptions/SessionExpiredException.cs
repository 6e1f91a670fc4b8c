/*
 * Message-only exception type; ShowExceptionDialog and LogException start true as inherited.
 */
namespace ObveDex.Core.Exceptions;

public class SessionExpiredException : BaseException
{
    public SessionExpiredException(string message)
        : base (message)
    {
    }
}
