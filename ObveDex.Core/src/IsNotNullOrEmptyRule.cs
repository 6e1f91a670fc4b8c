/*
 * Rule requiring a value whose text is neither null nor empty.
 */
namespace ObveDex.Core;

public class IsNotNullOrEmptyRule<T> : IValidationRule<T>
{
    public IsNotNullOrEmptyRule(string validationMessage)
    {
        ValidationMessage = validationMessage;
    }

    public string ValidationMessage { get; set; }

    public bool Check(T? value) => !string.IsNullOrEmpty(value?.ToString());
}
