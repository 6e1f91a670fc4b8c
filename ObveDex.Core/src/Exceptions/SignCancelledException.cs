/*
 * Sign-cancel exception mirroring LoginCancelledException: a message-only constructor and one
 * taking title, message and a required code.
 */
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Exceptions;

public class SignCancelledException : BaseException
{
    public SignCancelledException(string message)
        : base(message)
    {
    }

    public SignCancelledException(string title, string message, ErrorCodeType errorCode)
    : base(title, message, errorCode)
    {
    }
}
