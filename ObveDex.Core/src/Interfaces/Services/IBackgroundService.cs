/*
 * Runs an async action in background mode under a name defaulting to BackgroundTaskName.
 */
using System;
using System.Threading.Tasks;

namespace ObveDex.Core.Interfaces.Services;

public interface IBackgroundService
{
    Task RunInBackgroundModeAsync(Func<Task> action, string name = "BackgroundTaskName");
}
