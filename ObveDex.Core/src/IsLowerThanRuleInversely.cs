/*
 * Rule that passes when the value is an int strictly above another field's current int value, the
 * mirror of IsLowerThanRule.
 */
using System;

namespace ObveDex.Core;

public class IsLowerThanRuleInversely<T> : IValidationRule<T>
{
    private readonly ValidatableObject<T> comparableToObject;
    public string ValidationMessage { get; set; }

    public IsLowerThanRuleInversely(ValidatableObject<T> comparableToObject, string validationMessage)
    {

        this.comparableToObject = comparableToObject;
        ValidationMessage = validationMessage;
    }

    public bool Check(T? value)
    {
        var toObjectStr = comparableToObject?.Value?.ToString();
        var valueStr = value?.ToString();

        // Empty input always passes.
        if (string.IsNullOrEmpty(valueStr))
        {
            return true;
        }

        try
        {
            // The comparison applies only when both texts parse as int: 10 against 5 passes and 5
            // against 5 fails, while an empty or non-numeric other field lets the rule pass.
            if (int.TryParse(value.ToString(), out var currentValue) && int.TryParse(toObjectStr, out var objectValue))
            {
                return currentValue > objectValue;
            }

            return true;
        }
        catch (Exception e)
        {
            e.Print();
            return true;
        }
        
        
    }

}
