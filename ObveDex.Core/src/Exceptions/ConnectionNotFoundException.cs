/*
 * Message-only exception type; Title stays null and ErrorCode keeps its default.
 */
namespace ObveDex.Core.Exceptions;

public class ConnectionNotFoundException : BaseException
{
    public ConnectionNotFoundException(string message)
        : base (message)
    {
    }
}
