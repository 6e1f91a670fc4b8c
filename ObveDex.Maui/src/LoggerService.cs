/*
 * Reports exceptions and events to App Center. Each report is tagged with the calling class, the
 * device manufacturer and the OS version string. Failures inside the reporting blocks are printed
 * and swallowed.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using ObveDex.Core;

namespace ObveDex.Maui;

public class LoggerService : ILoggerService
{
    public void LogException(Exception ex, string className)
    {
        // The exception is printed locally before reporting, so it is still seen if tracking
        // fails.
        ex.Print();

        try
        {
            var device = DeviceInfo.Manufacturer;
            var version = DeviceInfo.VersionString;

            // The class name is the key here and the device plus version is the value, unlike
            // LogEvent, which uses fixed keys.
            var properties = new Dictionary<string, string>
            {
                { className, device + ", version " + version },
                { "message", ex.Message },
                { "stacktrace", ex.StackTrace }
            };
            Crashes.TrackError(ex, properties);
        }
        catch (Exception exc)
        {
            exc.Print();
        }
    }

    public void LogEvent(string name, string className)
    {
        try
        {
            var device = DeviceInfo.Manufacturer;
            var version = DeviceInfo.VersionString;

            var properties = new Dictionary<string, string>
            {
                { "Class", className },
                { "Device", device },
                { "Version", version }
            };

            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(name, properties);
        }
        catch (Exception exc)
        {
            exc.Print();
        }
    }
}
