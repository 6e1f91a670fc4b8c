/*
 * Holds the contact, description, location and photo fields of an error report form as bindable
 * properties that raise change events only when a value differs. The phone number is the one field
 * wrapped in a validatable object. The constructor creates it with a single rule that the value is
 * not null or empty. HasPosition goes through a private property that also notifies under the
 * public name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ObveDex.Core;
using ObveDex.Maui.Resources;

namespace ObveDex.Maui.ViewModels;

public class ErrorReportFormItem : INotifyPropertyChanged
{
    /// <summary>
    /// Replacing the whole validatable object notifies Phone; edits to its inner value do not pass
    /// through this setter.
    /// </summary>
    ValidatableObject<string> _phone;

    public ValidatableObject<string> Phone
    {
        get { return _phone; }
        set { if (Equals(_phone, value)) return; _phone = value; OnPropertyChanged(); }
    }

    string _email;

    public string Email
    {
        get { return _email; }
        set { if (string.Equals(_email, value, StringComparison.Ordinal)) return; _email = value; OnPropertyChanged(); }
    }

    string _description;

    public string Description
    {
        get { return _description; }
        set { if (string.Equals(_description, value, StringComparison.Ordinal)) return; _description = value; OnPropertyChanged(); }
    }

    string[] _errorFlow;

    public string[] ErrorFLow
    {
        get { return _errorFlow; }
        set { if (Equals(_errorFlow, value)) return; _errorFlow = value; OnPropertyChanged(); }
    }

    double? _longitude;

    public double? Longitude
    {
        get { return _longitude; }
        // Nullable.Equals treats two nulls as equal and a null against any number as different, so
        // clearing a coordinate notifies.
        set { if (Nullable.Equals(_longitude, value)) return; _longitude = value; OnPropertyChanged(); }
    }

    double? _latitude;

    public double? Latitude
    {
        get { return _latitude; }
        set { if (Nullable.Equals(_latitude, value)) return; _latitude = value; OnPropertyChanged(); }
    }

    byte[] _attachment;

    public byte[] Attachment
    {
        get { return _attachment; }
        // Arrays compare by reference here, so a new array with identical bytes still raises a
        // change.
        set { if (Equals(_attachment, value)) return; _attachment = value; OnPropertyChanged(); }
    }
    bool _hasPhoto;

    public bool HasPhoto
    {
        get { return _hasPhoto; }
        set { if (_hasPhoto == value) return; _hasPhoto = value; OnPropertyChanged(); }
    }

    bool _hasPositionValue;
    /// <summary>
    /// Notifies HasPosition as well as its own name, so writes through either member reach bindings
    /// on HasPosition.
    /// </summary>
    bool _hasPosition
    {
        get => _hasPositionValue;
        set
        {
            if (_hasPositionValue == value) return;
            _hasPositionValue = value;
            OnPropertyChanged(nameof(HasPosition));
            OnPropertyChanged();
        }
    }
    public bool HasPosition { get => _hasPosition; set { if (HasPosition == value) return; _hasPosition = value; OnPropertyChanged(); } }

    public ErrorReportFormItem()
    {
        // The rule's failure message is the Validation_Telephone resource string.
        Phone = new ValidatableObject<string>(new List<IValidationRule<string>>()
        {
            new IsNotNullOrEmptyRule<string>(Strings.Validation_Telephone),
        });
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public void OnPropertyChanged([CallerMemberName] string name = "") =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}
