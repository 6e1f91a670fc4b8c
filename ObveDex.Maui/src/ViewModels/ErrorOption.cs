/*
 * Wraps an error option item from the core models as a bindable view model, building a tree of
 * child options recursively and raising property-change notifications when a value actually
 * changes. Each setter compares against the stored value first, so assigning the same value raises
 * nothing. Some values are computed on read rather than stored: IsSubscriptionItem follows GroupId
 * and CheckPointHelpText follows the checkpoint list, so the setters they depend on also announce
 * those names. PreviousOption and the IsLastItem flags are not set by this class and are left for
 * callers to fill in.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ObveDex.Core.Models.AppItems;

namespace ObveDex.Maui.ViewModels;

public class ErrorOption : INotifyPropertyChanged
{
    /// <summary>
    /// Copies the item's fields through the private members, which raise change events, but no
    /// listener can be attached yet. Options becomes null when the item has none, replacing the
    /// empty default list. Each child item becomes its own ErrorOption, recursing through the whole
    /// tree.
    /// </summary>
    public ErrorOption(ErrorOptionItem item)
    {
        _id = item.Id;
        _question = item.Question;
        _title = item.Title;
        Options = item.Options?.Select(option => new ErrorOption(option)).ToList();
        // Disabled when the item has known issues, or when it is a subscription item whose title
        // ends with "(inaktiv)". Both tests read the source item, not this view model's GroupId.
        IsDisabled = item.KnownIssues || (item.IsSubscriptionItem && item.Title.EndsWith("(inaktiv)"));
        ErrorReport = item.ErrorReport;
        _checkpoints = item.Checkpoints;
        _iconSource = item.IconId;
        _groupId = item.GroupId;
        _helpText = item.HelpText;
    }

    public ErrorOption()
    {
    }

    int _idValue;

    /// <summary>
    /// Private wrapper that notifies both "Id" and its own name, so writes from the constructor and
    /// from Id both reach bindings on Id.
    /// </summary>
    int _id
    {
        get { return _idValue; }
        set
        {
            if (_idValue == value)
                return;
            _idValue = value;
            OnPropertyChanged(nameof(Id));
            OnPropertyChanged();
        }
    }

    public int Id
    {
        get { return _id; }
        set
        {
            if (Id == value)
                return;
            _id = value;
            OnPropertyChanged();
        }
    }

    string _question;

    public string Question
    {
        get { return _question; }
        set
        {
            if (string.Equals(_question, value, StringComparison.Ordinal))
                return;
            _question = value;
            OnPropertyChanged();
        }
    }

    string _title;

    public string Title
    {
        get { return _title; }
        set
        {
            if (string.Equals(_title, value, StringComparison.Ordinal))
                return;
            _title = value;
            OnPropertyChanged();
        }
    }
    
    string _iconSource;

    public string IconSource
    {
        get { return _iconSource; }
        set
        {
            if (string.Equals(_iconSource, value, StringComparison.Ordinal))
                return;
            _iconSource = value;
            OnPropertyChanged();
        }
    }

    bool _isDisabled;

    public bool IsDisabled
    {
        get { return _isDisabled; }
        set
        {
            if (_isDisabled == value)
                return;
            _isDisabled = value;
            OnPropertyChanged();
        }
    }

    string _groupIdValue;
    /// <summary>
    /// Besides GroupId, notifies IsSubscriptionItem, because that value is recomputed from GroupId
    /// on each read.
    /// </summary>
    string _groupId
    {
        get { return _groupIdValue; }
        set
        {
            if (string.Equals(_groupIdValue, value, StringComparison.Ordinal))
                return;
            _groupIdValue = value;
            OnPropertyChanged(nameof(GroupId));
            OnPropertyChanged(nameof(IsSubscriptionItem));
            OnPropertyChanged();
        }
    }
    
    public string GroupId
    {
        get { return _groupId; }
        set
        {
            if (string.Equals(GroupId, value, StringComparison.Ordinal))
                return;
            _groupId = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(IsSubscriptionItem));
        }
    }

    string _helpText;

    public string HelpText
    {
        get { return _helpText; }
        set
        {
            if (string.Equals(_helpText, value, StringComparison.Ordinal))
                return;
            _helpText = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// True for any group id that is neither null nor empty; with GroupId "" or null it is false.
    /// </summary>
    public bool IsSubscriptionItem => !string.IsNullOrEmpty(GroupId);

    bool _isOtherOption = false;

    public bool IsOtherOption
    {
        get { return _isOtherOption; }
        set { if (_isOtherOption == value) return; _isOtherOption = value; OnPropertyChanged(); }
    }
    bool _isLastItemCurrentOption;

    public bool IsLastItemCurrentOption
    {
        get { return _isLastItemCurrentOption; }
        set { if (_isLastItemCurrentOption == value) return; _isLastItemCurrentOption = value; OnPropertyChanged(); }
    }
    bool _isLastItemOtherPlaceOption;

    public bool IsLastItemOtherPlaceOption
    {
        get { return _isLastItemOtherPlaceOption; }
        set { if (_isLastItemOtherPlaceOption == value) return; _isLastItemOtherPlaceOption = value; OnPropertyChanged(); }
    }
    bool _isLastItemOutsideOption;

    public bool IsLastItemOutsideOption
    {
        get { return _isLastItemOutsideOption; }
        set { if (_isLastItemOutsideOption == value) return; _isLastItemOutsideOption = value; OnPropertyChanged(); }
    }

    /// <summary>
    /// Starts as an empty list, but the item constructor may replace it with null.
    /// </summary>
    List<ErrorOption> _options = [];

    public List<ErrorOption> Options
    {
        get { return _options; }
        // Equals on lists compares references, so a new list holding the same children still
        // raises a change.
        set { if (Equals(_options, value)) return; _options = value; OnPropertyChanged(); }
    }

    ErrorOption _previousOption;

    public ErrorOption PreviousOption
    {
        get { return _previousOption; }
        set { if (Equals(_previousOption, value)) return; _previousOption = value; OnPropertyChanged(); }
    }

    ErrorReportItem _errorReport;

    public ErrorReportItem ErrorReport
    {
        get { return _errorReport; }
        set { if (Equals(_errorReport, value)) return; _errorReport = value; OnPropertyChanged(); }
    }

    List<CheckPointItem> _checkpoints;

    public List<CheckPointItem> Checkpoints
    {
        get { return _checkpoints; }
        set
        {
            if (Equals(_checkpoints, value))
                return;
            _checkpoints = value;
            // CheckPointHelpText has no field of its own, so it is announced here whenever the
            // list is replaced. Adding to the existing list raises nothing.
            OnPropertyChanged(nameof(CheckPointHelpText));
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Appends ". " after every checkpoint title, so titles "A" and "B" give "A. B. ". A null or
    /// empty list gives an empty string.
    /// </summary>
    public string CheckPointHelpText
    {
        get 
        {
            var helpText = string.Empty;
            if (_checkpoints?.Any() ?? false)
            {
                foreach(var checkpoint in _checkpoints)
                {
                    helpText += checkpoint.Title + ". ";
                }
            }
            return helpText;
        }
    }
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// CallerMemberName fills in the calling property's name, so setters pass a name explicitly
    /// only for dependent properties.
    /// </summary>
    public void OnPropertyChanged([CallerMemberName] string name = "") =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}
