/*
 * Rule that compares a value's text form with another field's current Value.
 */
namespace ObveDex.Core;

public class IsEqualToRule<T> : IValidationRule<T>
{
    private readonly ValidatableObject<T> equalToObject;

    public IsEqualToRule(ValidatableObject<T> equalToObject, string validationMessage)
    {
        this.equalToObject = equalToObject;
        ValidationMessage = validationMessage;
    }

    public string ValidationMessage { get; set; }

    /// <summary>
    /// Interpolation turns null into empty text, so null and "" count as equal.
    /// </summary>
    public bool Check(T? value) => $"{value}" == $"{equalToObject.Value}";
}
