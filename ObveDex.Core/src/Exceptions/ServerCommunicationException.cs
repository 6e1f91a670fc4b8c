/*
 * Message-only subtype of BaseException; its title is left null.
 */
namespace ObveDex.Core.Exceptions;

public class ServerCommunicationException : BaseException
{
    public ServerCommunicationException(string message)
        : base(message)
    {
    }
}
