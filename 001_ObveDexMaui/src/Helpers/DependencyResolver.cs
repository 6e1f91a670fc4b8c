using Microsoft.Extensions.DependencyInjection;

namespace ObveDex.Maui.Helpers;

public static class DependencyResolver
{
    public static TService Resolve<TService>() => Current.GetService<TService>();
    public static IServiceProvider Current
    {
        get
        {
            return MauiApplication.Current.Services;
        }
    }
}
