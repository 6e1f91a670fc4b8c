/*
 * Rule requiring at least a given number of characters after trimming.
 */
namespace ObveDex.Core;

public class IsMinimumLengthRule<T> : IValidationRule<T>
{
    private readonly int lengthRequired;

    public IsMinimumLengthRule(int lengthRequired, string validationMessage)
    {
        this.lengthRequired = lengthRequired;
        ValidationMessage = validationMessage;
    }

    public string ValidationMessage { get; set; }

    public bool Check(T? value)
    {
        // Unlike the IsEmpty rules, null fails here; "  ab " counts as length 2.
        if (value is null) return false;
        return value.ToString()?.Trim()?.Length >= lengthRequired;
    }
}
