/*
 * Bindable model for one operating-information entry. Each setter returns early on an equal value
 * and otherwise raises PropertyChanged through the CallerMemberName helper. StartTime, EndTime and
 * IsUnseen also notify the properties computed from them. For the two times that is the
 * accessibility text, and for IsUnseen it is BadgeColor, so bound views refresh both.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;

namespace ObveDex.Maui.ViewModels;


public class OperatingInformationItemViewModel : INotifyPropertyChanged
{

    private bool _isOperatingInformationSelected = false;
    private int _id;
    private string _title;
    private string _description;
    private DateTime _created;
    private string _startTime;
    private string _endTime;
    private bool _isLastItem;
    /// <summary>
    /// Unlike the other flags, this one starts true.
    /// </summary>
    private bool _boxViewVisible = true;
    private bool _isUnseen;
    private bool _isExpanded;

    public event PropertyChangedEventHandler PropertyChanged;

    public bool IsOperatingInformationSelected
    {
        get => _isOperatingInformationSelected;
        set
        {
            if (_isOperatingInformationSelected == value)
                return;
            _isOperatingInformationSelected = value;
            OnPropertyChanged();
        }
    }

    public int Id
    {
        get => _id;
        set
        {
            if (_id == value)
                return;

            _id = value;
            OnPropertyChanged();
        }
    }

    public string? Title
    {
        get => _title;
        set
        {
            // Ordinal comparison, so a change in letter case alone counts as a new value and
            // raises the event.
            if (string.Equals(_title, value, StringComparison.Ordinal))
                return;

            _title = value!;
            OnPropertyChanged();
        }
    }
    public string? Description
    {
        get => _description;
        set
        {
            if (string.Equals(_description, value, StringComparison.Ordinal))
                return;
            _description = value!;
            OnPropertyChanged();
        }
    }

    public DateTime Created
    {
        get => _created;
        set
        {
            if (DateTime.Equals(_created, value))
                return;

            _created = value;
            OnPropertyChanged();
        }
    }

    public string? StartTime
    {
        get => _startTime;
        set
        {
            if (string.Equals(_startTime, value, StringComparison.Ordinal))
                return;
            _startTime = value!;
            // The derived accessibility text is notified before the property itself.
            OnPropertyChanged(nameof(StartTimeAccessibility));
            OnPropertyChanged();
        }
    }

    public string? StartTimeAccessibility
    {
        get
        {
            // String concatenation treats a null StartTime as empty, so the result is then just
            // the prefix.
            return "Tid för avbrott. " + StartTime;
        }
    }

    public string EndTimeAccessibility
    {
        get
        {
            // Same pattern as StartTimeAccessibility; a null EndTime yields only the prefix.
            return "Beräknas åtgärdat. " + EndTime;
        }
    }

    public string EndTime
    {
        get => _endTime;
        set
        {
            if (string.Equals(_endTime, value, StringComparison.Ordinal))
                return;
            _endTime = value!;
            OnPropertyChanged(nameof(EndTimeAccessibility));
            OnPropertyChanged();
        }
    }

    public bool IsLastItem
    {
        get => _isLastItem;
        set
        {
            if (_isLastItem == value)
                return;
            _isLastItem = value;
            OnPropertyChanged();
        }
    }



    public bool BoxViewVisible
    {
        get => _boxViewVisible;
        set
        {
            if (_boxViewVisible == value)
                return;
            _boxViewVisible = value;
            OnPropertyChanged();
        }
    }

    public bool IsUnseen
    {
        get => _isUnseen;
        set
        {
            if (_isUnseen == value)
                return;
            _isUnseen = value;
            OnPropertyChanged(nameof(BadgeColor));
            OnPropertyChanged();
        }
    }

    public Color BadgeColor
    {
        // Both colors are looked up in the application resources on every read, by the keys
        // "BadgeColor" and "PlainWhite".
        get => IsUnseen ? (Color)Application.Current.Resources["BadgeColor"] : (Color)Application.Current.Resources["PlainWhite"];
        
    }

    public bool IsExpanded
    {
        get => _isExpanded;
        set
        {
            if (_isExpanded == value)
                return;
            _isExpanded = value;
            OnPropertyChanged();
        }
    }

    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        // Raising does nothing when no handler is attached; the property name comes from
        // CallerMemberName unless passed explicitly with nameof.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
