/*
 * Sign-failure exception; passing title, message and code sets all three, while the message-only
 * form leaves title null.
 */
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Exceptions;

public class SignFailedException : BaseException
{
    public SignFailedException(string message)
        : base (message)
    {
    }

    public SignFailedException(string title, string message, ErrorCodeType errorCode)
    : base(title, message, errorCode)
    {
    }
}
