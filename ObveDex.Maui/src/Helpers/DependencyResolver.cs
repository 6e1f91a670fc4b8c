using Microsoft.Extensions.DependencyInjection;

namespace ObveDex.Maui.Helpers;

public static class DependencyResolver
{
    public static TService Resolve<TService>() => Current.GetService<TService>();
    public static IServiceProvider Current
    {
        get
        {
#if ANDROID
            return MauiApplication.Current.Services;
#else
            return IPlatformApplication.Current.Services;
#endif
        }
    }
}
