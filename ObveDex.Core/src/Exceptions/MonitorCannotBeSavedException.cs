/*
 * Message-only exception for a monitor save, with BaseException's default flags.
 */
namespace ObveDex.Core.Exceptions;

public class MonitorCannotBeSavedException : BaseException
{
    public MonitorCannotBeSavedException(string message)
        : base(message)
    {
    }
}
