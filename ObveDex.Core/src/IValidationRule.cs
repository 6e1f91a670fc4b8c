/*
 * One validation rule: Check tests a value, and ValidationMessage holds the message tied to the
 * rule.
 */
namespace ObveDex.Core;

public interface IValidationRule<T>
{
    string ValidationMessage { get; set; }

    bool Check(T value);
}
