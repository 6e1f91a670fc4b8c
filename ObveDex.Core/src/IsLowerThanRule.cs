/*
 * Rule that passes when the value is an int strictly below another field's current int value.
 */
using System;

namespace ObveDex.Core;

public class IsLowerThanRule<T> : IValidationRule<T>
{
    private readonly ValidatableObject<T> comparableToObject;
    public string ValidationMessage { get; set; }

    public IsLowerThanRule(ValidatableObject<T> comparableToObject, string validationMessage)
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
            // The comparison applies only when both texts parse as int: 5 against 10 passes and 10
            // against 10 fails, while an empty or non-numeric other field lets the rule pass.
            if (int.TryParse(value.ToString(), out var currentValue) && int.TryParse(toObjectStr, out var objectValue))
            {
                return currentValue < objectValue;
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
