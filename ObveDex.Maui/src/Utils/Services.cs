using Microsoft.Extensions.DependencyInjection;

namespace ObveDex.Maui.Utils;

public static class Services
{
    public static TService GetService<TService>()
        => Current.GetService<TService>();

    public static IServiceProvider Current
    {
#if ANDROID
        get => MauiApplication.Current.Services;
#else
        get => IPlatformApplication.Current.Services;
#endif
    }
}
