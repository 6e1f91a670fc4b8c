/*
 * Rule that rejects a value whose text is exactly ten digits and accepts everything else,
 * including null, empty text, other lengths and text with any non-digit such as a hyphen.
 */
namespace ObveDex.Core;

public class IfPNrAndValidRule<T> : IValidationRule<T>
{
    public IfPNrAndValidRule(string validationMessage)
    {
        ValidationMessage = validationMessage;
    }

    public  bool Check(T? value)
    {
        if (value is null) return true;

        try
        {
            var str = value.ToString();
            var isDigit = str.All(x => Char.IsDigit(x));
            if (isDigit)
            {
                if (str.Length == 10)
                {
                    return false; // akta personnr
                }
            }
            
        }
        catch (Exception e)
        {
            e.Print();
        }

        return true;
    }
    public string ValidationMessage { get; set; }
}
