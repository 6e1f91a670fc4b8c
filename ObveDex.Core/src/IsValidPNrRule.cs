/*
 * Rule that accepts only text of exactly twelve digits once hyphens are removed; null fails.
 */
namespace ObveDex.Core;

public class IsValidPNrRule<T> : IValidationRule<T>
{
    public IsValidPNrRule(string validationMessage)
    {
        ValidationMessage = validationMessage;
    }

    public string ValidationMessage { get; set; }

    public bool Check(T? value)
    {
        if (value is null) return false;

        try
        {
            var str = value.ToString();

            // Only hyphens are stripped, so "12345678-9012" passes while spaces or other
            // separators make it fail; empty text fails on length.
            str = str.Replace("-", "");

            var onlyDigitChars = str.Any(x => Char.IsDigit(x) == false);
            if (onlyDigitChars)
            {
                return false;
            }
            if (str.Length != 12) return false;

        }
        catch (Exception e)
        {
            e.Print();
            return false;
        }

        return true;
    }
}
