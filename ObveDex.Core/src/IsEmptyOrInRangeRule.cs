/*
 * Rule that accepts empty input, or text that parses as an int inside a range.
 */
namespace ObveDex.Core;

public class IsEmptyOrInRangeRule<T> : IValidationRule<T>
{
    private readonly int startNo;
    private readonly int endNo;

    public IsEmptyOrInRangeRule(int startNo, int endNo, string validationMessage)
    {
        this.startNo = startNo;
        this.endNo = endNo;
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
            // Both ends are inclusive: with 1 and 12, "12" passes, while "13" and "abc" fail, and
            // numbers beyond int range fail to parse and so fail.
            if (int.TryParse(value.ToString(), out var no) && no >= startNo && no <= endNo)
            {
                return true;
            }

            return false;
        }
        catch (Exception e)
        {
            e.Print();
        }

        return true;
    }
}
