/*
 * Scope function: passes a value to a function and returns its result, so a nullable value can be
 * converted with ?.Let(...).
 */
namespace ObveDex.Core.Helpers.Extensions;

public static class ObjectExtensions
{
    public static R Let<T, R>(this T self, Func<T, R> block) => block(self);
}
