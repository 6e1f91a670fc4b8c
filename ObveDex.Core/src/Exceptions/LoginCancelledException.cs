/*
 * Login-cancel exception with a message-only form and a form whose non-null error code is always
 * kept.
 */
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Exceptions;

public class LoginCancelledException : BaseException
{
    public LoginCancelledException(string message) : base(message)
    {
    }

    public LoginCancelledException(string title, string message, ErrorCodeType errorCode)
    : base(title, message, errorCode)
    {
    }
}
