/*
 * A stand-in for one of the core's service interfaces in view-model tests: it records each call and
 * answers through a function of the method's name and arguments, wrapped in a finished Task where
 * the method returns one (its type's default when there is no answer).
 */
using System.Reflection;

namespace ObveDex.Tests;

public class AppServiceFake<T> : DispatchProxy where T : class
{
    public List<(string Method, object[] Args)> Calls { get; } = [];

    Func<string, object[], object> answer;

    public static T Create(Func<string, object[], object> answer, out AppServiceFake<T> fake)
    {
        var service = DispatchProxy.Create<T, AppServiceFake<T>>();
        fake = (AppServiceFake<T>)(object)service;
        fake.answer = answer;
        return service;
    }

    public static T Create(Func<string, object[], object> answer = null) => Create(answer, out _);

    protected override object Invoke(MethodInfo method, object[] args)
    {
        Calls.Add((method.Name, args));
        var result = answer?.Invoke(method.Name, args);
        if (!typeof(Task).IsAssignableFrom(method.ReturnType) || result is Task)
            return result ?? (method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null);
        if (!method.ReturnType.IsGenericType)
            return Task.CompletedTask;
        var type = method.ReturnType.GetGenericArguments()[0];
        result ??= type.IsValueType ? Activator.CreateInstance(type) : null;
        return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(type).Invoke(null, [result]);
    }
}
