/*
 * View-model state for one energy-advice entry shown in a list, exposed as bindable properties.
 * Each setter stores the new value and raises a change notification only when the value actually
 * differs, so repeated assignments of the same value stay silent. Status and UpdatedStatusAt also
 * feed read-only display properties (remove-button visibility, status text and button icon), so
 * their setters re-announce those computed properties alongside themselves.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.Input;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Maui.ViewModels;
#nullable enable

public class EnergyAdvisorItemViewModel : BaseViewModel
{
    private string? _SeenId;
    private bool _isUnseen;
    private string? _Id;
    private double? _Relevance;
    private double? _EstimatedYearlySavingsEnergy;
    private string? _Title;
    private string? _Subtitle;
    private string? _Content;
    private string? _Key;
    private EnergyAdviceStatus _Status;
    private EnergyAdviceType _Type;
    private DateTime? _ActivatedAt;
    private DateTime? _UpdatedStatusAt;
    private string? _Icon;
    private string? _ButtonText;
    private bool _showCheckIcon;

    public string? SeenId
    {
        get => _SeenId;
        set
        {
            // The ordinal comparison is case-sensitive. Changing "abc" to "Abc" raises a
            // notification, while assigning null over null does not.
            if (string.Equals(_SeenId, value, StringComparison.Ordinal)) return;
            _SeenId = value;
            OnPropertyChanged(nameof(SeenId));
        }
    }

    public bool IsUnseen
    {
        get => _isUnseen;
        set
        {
            if (_isUnseen == value) return;
            _isUnseen = value;
            OnPropertyChanged(nameof(IsUnseen));
        }
    }

    public string? Id
    {
        get => _Id;
        set
        {
            if (string.Equals(_Id, value, StringComparison.Ordinal)) return;
            _Id = value;
            OnPropertyChanged(nameof(Id));
        }
    }

    public double? Relevance
    {
        get => _Relevance;
        set
        {
            // Nullable.Equals treats two nulls as equal and otherwise compares the doubles with
            // Equals. Because of that, NaN replacing NaN is also treated as no change.
            if (Nullable.Equals(_Relevance, value)) return;
            _Relevance = value;
            OnPropertyChanged(nameof(Relevance));
        }
    }

    public double? EstimatedYearlySavingsEnergy
    {
        get => _EstimatedYearlySavingsEnergy;
        set
        {
            if (Nullable.Equals(_EstimatedYearlySavingsEnergy, value)) return;
            _EstimatedYearlySavingsEnergy = value;
            OnPropertyChanged(nameof(EstimatedYearlySavingsEnergy));
        }
    }

    public string? Title
    {
        get => _Title;
        set
        {
            if (string.Equals(_Title, value, StringComparison.Ordinal)) return;
            _Title = value;
            OnPropertyChanged(nameof(Title));
        }
    }

    public string? Subtitle
    {
        get => _Subtitle;
        set
        {
            if (string.Equals(_Subtitle, value, StringComparison.Ordinal)) return;
            _Subtitle = value;
            OnPropertyChanged(nameof(Subtitle));
        }
    }

    public string? Content
    {
        get => _Content;
        set
        {
            if (string.Equals(_Content, value, StringComparison.Ordinal)) return;
            _Content = value;
            OnPropertyChanged(nameof(Content));
        }
    }

    public string? Key
    {
        get => _Key;
        set
        {
            if (string.Equals(_Key, value, StringComparison.Ordinal)) return;
            _Key = value;
            OnPropertyChanged(nameof(Key));
        }
    }

    public EnergyAdviceStatus Status
    {
        get => _Status;
        set
        {
            // The computed properties have no setters of their own, so this setter must raise
            // their notifications. Without it, bindings would keep showing stale values. For
            // example, None to Implemented flips ShowRemoveButton from true to false,
            // ShowStatusText from false to true, and StatusText from empty to the "Klarmarkerad"
            // text.
            if (_Status == value) return;
            _Status = value;
            OnPropertyChanged(nameof(ShowRemoveButton));
            OnPropertyChanged(nameof(ShowStatusText));
            OnPropertyChanged(nameof(StatusText));
            OnPropertyChanged(nameof(ButtonIcon));
            OnPropertyChanged(nameof(Status));
        }
    }

    public EnergyAdviceType Type
    {
        get => _Type;
        set
        {
            if (_Type == value) return;
            _Type = value;
            OnPropertyChanged(nameof(Type));
        }
    }

    public DateTime? ActivatedAt
    {
        get => _ActivatedAt;
        set
        {
            if (Nullable.Equals(_ActivatedAt, value)) return;
            _ActivatedAt = value;
            OnPropertyChanged(nameof(ActivatedAt));
        }
    }

    public DateTime? UpdatedStatusAt
    {
        get => _UpdatedStatusAt;
        set
        {
            if (Nullable.Equals(_UpdatedStatusAt, value)) return;
            _UpdatedStatusAt = value;
            // StatusText embeds this date, so a bound status label needs a refresh whenever the
            // date changes, even if Status stays the same.
            OnPropertyChanged(nameof(StatusText)); 
            OnPropertyChanged(nameof(UpdatedStatusAt));
        }
    }

    public string? Icon
    {
        get => _Icon;
        set
        {
            if (string.Equals(_Icon, value, StringComparison.Ordinal)) return;
            _Icon = value;
            OnPropertyChanged(nameof(Icon));
        }
    }

    /// <summary>
    /// This is always the exact opposite of ShowStatusText. An item shows either a remove button or
    /// a status line, never both.
    /// </summary>
    public bool ShowRemoveButton => Status.Equals(EnergyAdviceStatus.None);

    public bool ShowStatusText => !Status.Equals(EnergyAdviceStatus.None);

    /// <summary>
    /// None yields an empty string, Implemented yields "Klarmarkerad" and every other status yields
    /// "Borttagen". Both non-empty forms are followed by the date formatted as yyyy-MM-dd. If
    /// UpdatedStatusAt is null, the interpolated hole formats as empty, so the text ends in a
    /// trailing space with no date.
    /// </summary>
    public string? StatusText => Status.Equals(EnergyAdviceStatus.None) 
        ? "" 
        : Status.Equals(EnergyAdviceStatus.Implemented) 
            ? $"Klarmarkerad {UpdatedStatusAt:yyyy-MM-dd}"
            : $"Borttagen {UpdatedStatusAt:yyyy-MM-dd}";

    // För att uppdatera i klar-knappens text i collectionview

    public string? ButtonText
    {
        // Unlike the status-driven properties, this text is set from outside rather than computed.
        // Changing Status therefore does not update it.
        get => _ButtonText;
        set
        {
            if (string.Equals(_ButtonText, value, StringComparison.Ordinal)) return;
            _ButtonText = value;
            OnPropertyChanged(nameof(ButtonText));
        }
    }

    /// <summary>
    /// Returns the "CheckIcon" resource as text if the current Energy Advice is {Implemented} or {None}.
    /// Returns null else.
    /// </summary>
    public string? ButtonIcon => Status.Equals(EnergyAdviceStatus.Implemented) 
        || Status.Equals(EnergyAdviceStatus.None)
            ? Application.Current?.Resources["CheckIcon"]?.ToString()
            : null;


    /// <summary>
    /// This flag is independent of Status and ButtonIcon. The Status setter raises no notification
    /// for it, so whoever changes Status must set this separately if the two should agree.
    /// </summary>
    public bool ShowCheckIcon
    {
        get => _showCheckIcon;
        set
        {
            if (_showCheckIcon == value) return;
            _showCheckIcon = value;
            OnPropertyChanged(nameof(ShowCheckIcon));
        }
    }
}
