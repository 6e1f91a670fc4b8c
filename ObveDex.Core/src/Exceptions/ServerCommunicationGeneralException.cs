/*
 * Separate message-only type, so catch blocks can tell it from ServerCommunicationException.
 */
namespace ObveDex.Core.Exceptions;

public class ServerCommunicationGeneralException : BaseException
{
    public ServerCommunicationGeneralException(string message)
        : base(message)
    {
    }
}
