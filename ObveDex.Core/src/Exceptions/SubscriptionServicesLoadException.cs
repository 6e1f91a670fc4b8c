/*
 * Message-only exception; the inherited flags default to dialog and logging on.
 */
namespace ObveDex.Core.Exceptions;

public class SubscriptionServicesLoadException : BaseException
{
    public SubscriptionServicesLoadException(string message)
        : base(message)
    {
    }
}
