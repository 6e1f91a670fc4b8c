/*
 * Base exception holding a display title, an error code and flags that default to showing a
 * dialog, logging, and using no custom message.
 */
using System;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Exceptions;

public class BaseException : Exception
{
    public string Title { get; set; }

    public ErrorCodeType ErrorCode { get; set; }

    public bool ShowExceptionDialog { get; set; } = true;
    public bool ShowCustomErrorMessage { get; set; } = false;
    public bool LogException { get; set; } = true;

    public BaseException(string message)
        : base(message)
    {
    }

    public BaseException(string title, string message, ErrorCodeType? errorCode)
        : base(message)
    {
        Title = title;
        // A null code falls back to the enum's default value.
        ErrorCode = errorCode ?? default;
    }
}
