using Microsoft.Extensions.DependencyInjection;

namespace ObveDex.Maui.Utils;

public static class Services
{
    public static TService GetService<TService>()
        => Current.GetService<TService>();

    public static IServiceProvider Current
    {
        get => MauiApplication.Current.Services;
    }
}
