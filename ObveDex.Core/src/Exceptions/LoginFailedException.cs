/*
 * Login-failure exception; the three-argument form sets title and code, the one-argument form
 * leaves both unset.
 */
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Exceptions;

public class LoginFailedException : BaseException
{
    public LoginFailedException(string message)
        : base(message)
    {
    }

    public LoginFailedException(string title, string message, ErrorCodeType errorCode)
    : base(title, message, errorCode)
    {
    }
}
