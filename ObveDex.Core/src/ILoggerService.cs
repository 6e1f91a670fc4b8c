/*
 * Logging contract taking the calling class name with each exception or event.
 */
using System;

namespace ObveDex.Core;

public interface ILoggerService
{
    void LogException(Exception ex, string className);

    void LogEvent(string name, string className);
}
