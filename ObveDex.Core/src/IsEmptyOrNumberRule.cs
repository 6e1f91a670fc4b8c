/*
 * Rule that accepts null or empty input, or text made only of digit characters.
 */
namespace ObveDex.Core;

public class IsEmptyOrNumberRule<T> : IValidationRule<T>
{
    public IsEmptyOrNumberRule(string validationMessage)
    {
        ValidationMessage = validationMessage;
    }

    public string ValidationMessage { get; set; }

    public bool Check(T? value)
    {
        if (string.IsNullOrEmpty(value?.ToString()))
        {
            return true;
        }

        try
        {
            var str = value.ToString();
            // True when any character is not a digit, so "12a", "-5" and "1.5" fail while "007"
            // passes; Char.IsDigit also accepts non-ASCII decimal digits.
            var onlyDigitChars = str.Any(x => Char.IsDigit(x) == false);
            if (onlyDigitChars)
            {
                return false;
            }

        }
        catch (Exception e)
        {
            e.Print();
        }

        return true;
        
    }
}
