/*
 * Wraps a form value with a list of validation rules and exposes the value, its validity and its
 * error messages as change-notifying properties for data binding. Setting Value does not validate;
 * a caller must call Validate, which reruns every rule and refreshes Errors and IsValid. Rules
 * such as IsEqualToRule read another instance's Value, so cross-field checks see whatever that
 * field holds at the moment Validate runs.
 */
using System.ComponentModel;
using System.Diagnostics;

namespace ObveDex.Core;

public class ValidatableObject<T> : INotifyPropertyChanged
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private T? value;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isValid;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private List<IValidationRule<T>> validations;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private IList<string> errors;

    public ValidatableObject()
    {
        IsValid = true;
    }

    public ValidatableObject(List<IValidationRule<T>> validations)
    {
        Validations = validations;
        IsValid = true;
    }

    public bool Validate()
    {
        // Collects the message of every rule whose Check fails, in list order; with no rule list,
        // Errors becomes null rather than an empty list.
        Errors = Validations?.Where(x => !x.Check(Value))?.Select(x => x.ValidationMessage)?.ToList();
        // Null Errors and an empty list both count as valid.
        IsValid = !(Errors?.Any() ?? false);
        return IsValid;
    }

    public T? Value
    {
        get => value;
        set
        {
            if (Equals(this.value, value)) return;
            this.value = value;
            OnPropertyChanged(nameof(Value));
        }
    }

    public bool IsValid
    {
        get => isValid;
        set
        {
            if (isValid == value) return;
            isValid = value;
            OnPropertyChanged(nameof(IsValid));
        }
    }

    public List<IValidationRule<T>> Validations
    {
        get => validations;
        set
        {
            if (Equals(validations, value)) return;
            validations = value;
            OnPropertyChanged(nameof(Validations));
        }
    }

    public IList<string> Errors
    {
        get => errors;
        set
        {
            if (Equals(errors, value)) return;
            errors = value;
            // Error is derived from Errors, so its change is announced here too.
            OnPropertyChanged(nameof(Error));
            OnPropertyChanged(nameof(Errors));
        }
    }

    public string Error => Errors?.FirstOrDefault();

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
