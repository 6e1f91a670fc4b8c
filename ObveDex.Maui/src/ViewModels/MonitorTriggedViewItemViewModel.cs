/*
 * A bindable row for one triggered monitoring entry. Each settable property keeps a backing field
 * and raises PropertyChanged only when the value really changes, comparing strings ordinally. Some
 * setters also notify computed properties that read them: IsUnseen notifies BadgeColor,
 * DateLabelText notifies HelpText, and the first, second and accessibility label texts notify
 * MonitorAccessibility. In each case the computed property is notified before the property itself.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ObveDex.Core.Models.AppItems;

namespace ObveDex.Maui.ViewModels;
public class MonitorTriggedViewItemViewModel : INotifyPropertyChanged
{
    bool isFirstItem;
    bool isLastItem;
    string? id;
    bool isUnseen;
    DateTime readingDate;
    DateTime notificationDate;

    string firstLabelText;
    string secondLabelText;
    string thirdLabelText;
    string fourthLabelText;
    string acessibilityLabelText;
    string dateLabelText;

    public event PropertyChangedEventHandler? PropertyChanged;

    public bool IsFirstItem { get => isFirstItem; set { if (isFirstItem == value) return; isFirstItem = value; OnPropertyChanged(); } }
    public bool IsLastItem { get => isLastItem; set { if (isLastItem == value) return; isLastItem = value; OnPropertyChanged(); } }
    public string? Id { get => id; set { if (string.Equals(id, value, StringComparison.Ordinal)) return; id = value; OnPropertyChanged(); } }
    public bool IsUnseen { get => isUnseen; set { if (isUnseen == value) return; isUnseen = value; OnPropertyChanged(nameof(BadgeColor)); OnPropertyChanged(); } }
    /// <summary>
    /// Reads both colours from the application's resource dictionary by key on every get and casts
    /// them to Color, so each key must hold a Color and Application.Current must be set.
    /// </summary>
    public Color BadgeColor => IsUnseen ? (Color)Application.Current.Resources["BadgeColor"] : (Color)Application.Current.Resources["PlainWhite"];
    public DateTime ReadingDate { get => readingDate; set { if (DateTime.Equals(readingDate,value)) return; readingDate = value; OnPropertyChanged(); } }
    public DateTime NotificationDate { get => notificationDate; set { if (DateTime.Equals(notificationDate, value)) return; notificationDate = value; OnPropertyChanged(); } }

    // monitoring text rendering
    public string FirstLabelText { get => firstLabelText; set { if (string.Equals(firstLabelText, value, StringComparison.Ordinal)) return; firstLabelText = value; OnPropertyChanged(nameof(MonitorAccessibility)); OnPropertyChanged(); } }
    public string SecondLabelText { get => secondLabelText; set { if (string.Equals(secondLabelText, value, StringComparison.Ordinal)) return; secondLabelText = value; OnPropertyChanged(nameof(MonitorAccessibility)); OnPropertyChanged(); } }
    /// <summary>
    /// Third and fourth label texts do not notify MonitorAccessibility because it does not read
    /// them.
    /// </summary>
    public string ThirdLabelText { get => thirdLabelText; set { if (string.Equals(thirdLabelText, value, StringComparison.Ordinal)) return; thirdLabelText = value; OnPropertyChanged(); } }
    public string FourthLabelText { get => fourthLabelText; set { if (string.Equals(fourthLabelText, value, StringComparison.Ordinal)) return; fourthLabelText = value; OnPropertyChanged(); } }
    public string AcessibilityLabelText { get => acessibilityLabelText; set { if (string.Equals(acessibilityLabelText, value, StringComparison.Ordinal)) return; acessibilityLabelText = value; OnPropertyChanged(nameof(MonitorAccessibility)); OnPropertyChanged(); } }
    public string DateLabelText { get => dateLabelText; set { if (string.Equals(dateLabelText, value, StringComparison.Ordinal)) return; dateLabelText = value; OnPropertyChanged(nameof(HelpText)); OnPropertyChanged(); } }


    // Accebility for the text
    public string HelpText => "Bevakning " + DateLabelText + ".";
    /// <summary>
    /// Fixed margin, with a new Thickness built on every read.
    /// </summary>
    public Thickness MarginThickness => new(43, -10, 0, 3);
    /// <summary>
    /// Begins with a space and joins the parts with " den ", so the parts "Bevakning", "A" and "B"
    /// give " Bevakning A den B.".
    /// </summary>
    public string MonitorAccessibility => $" {FirstLabelText} {SecondLabelText} den {AcessibilityLabelText}.";

    /// <summary>
    /// CallerMemberName fills in the calling property's name, so setters pass an argument only when
    /// notifying a different property.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
