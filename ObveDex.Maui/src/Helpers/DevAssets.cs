/*
 * Names the kind of build the app runs as, shown after the version number on the login and
 * settings pages: empty for a release build, "DEBUG" for a debug build.
 */
namespace ObveDex.Maui.Helpers;

public static class DevAssets
{
    public static string GetReleaseFlagString()
    {
#if DEBUG
        return "DEBUG";
#else
        return string.Empty;
#endif
    }
}
