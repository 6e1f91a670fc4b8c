/*
 * Shows a general yes/no popup that closes with true when accepted and false when cancelled. The
 * constructor copies the headline, description, button texts, icon and single-button flag into a
 * view model that holds the popup, and only then sets it as the BindingContext. The description is
 * shown through MarkdownHelper at size 14. Setters raise change notifications for the properties
 * derived from them.
 */
using System.Windows.Input;
using CommunityToolkit.Maui.Views;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Maui.Controls.CustomPopups;

public partial class StandardPopup : Popup
{
    private StandardPopupViewModel vm;

    #region Ctor

    /// <summary>
    /// The icon defaults to an empty string and two buttons are shown unless showOneButton is true.
    /// BindingContext is set last, so the bindings see all the values at once rather than updating
    /// one at a time.
    /// </summary>
    public StandardPopup(string headline, string descriptiontext, string acceptanceText, string cancelText, string icon = "", bool showOneButton = false)
    {
        InitializeComponent();
        vm = new StandardPopupViewModel(this);
        vm.DenialText = cancelText;
        vm.Icon = icon;
        vm.AcceptanceText = acceptanceText;
        vm.Headline = headline;
        vm.DescriptionText = descriptiontext;
        vm.ShowOneButton = showOneButton;
        BindingContext = vm;
    }

    #endregion
}

public class StandardPopupViewModel : BaseViewModel
{
    private Popup _popup;
    private string headline;
    private string denialText;
    private string icon;
    private string descriptionText;
    private string acceptanceText;
    private bool showOneButton;
    private ICommand _acceptCommand;
    private ICommand _cancelCommand;

    #region Ctor

    public StandardPopupViewModel(Popup popup)
    {
        _popup = popup;
    }

    #endregion

    #region Commands

    /// <summary>
    /// The command is created on first read and then reused. Closing with true lets the caller
    /// await the popup and branch on the boolean result.
    /// </summary>
    public ICommand AcceptCommand =>
        _acceptCommand ??= new Command(() =>
        { _popup.Close(true); });

    public ICommand CancelCommand =>
        _cancelCommand ??= (new Command(() => { _popup.Close(false); }));

    #endregion

    #region Properties

    public string Headline
    {
        get => headline;
        set
        {
            if (string.Equals(headline, value, StringComparison.Ordinal))
            {
                return;
            }

            headline = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The formatted string is rebuilt on every read. The DescriptionText setter raises a change
    /// for this property, so its bindings pick up new text.
    /// </summary>
    public FormattedString DescriptionTextAsMarkdown =>
      ObveDex.Maui.Helpers.MarkdownHelper.GetFormattedString(DescriptionText, 14);
    public string DenialText
    {
        get => denialText;
        set
        {
            if (string.Equals(denialText, value, StringComparison.Ordinal))
            {
                return;
            }

            denialText = value;
            // DenialHelpText is built from this text, so its bindings must be told to refresh too.
            OnPropertyChanged("DenialHelpText");
            OnPropertyChanged();
        }
    }

    public string DenialHelpText
    {
        // C# concatenation treats null as empty, so a null DenialText gives only the fixed suffix,
        // starting with ". Knapp.".
        get { return (DenialText + ". Knapp. Avbryter och stänger popup."); }
    }

    public string Icon
    {
        get => icon;
        set
        {
            if (string.Equals(icon, value, StringComparison.Ordinal))
            {
                return;
            }

            icon = value;
            OnPropertyChanged();
        }
    }

    public string DescriptionText
    {
        get => descriptionText;
        set
        {
            if (string.Equals(descriptionText, value, StringComparison.Ordinal))
            {
                return;
            }

            descriptionText = value;
            // The markdown version depends on this text, so a change is raised for it before the
            // one for this property.
            OnPropertyChanged("DescriptionTextAsMarkdown");
            OnPropertyChanged();
        }
    }

    public string AcceptanceText
    {
        get => acceptanceText;
        set
        {
            if (string.Equals(acceptanceText, value, StringComparison.Ordinal))
            {
                return;
            }

            acceptanceText = value;
            OnPropertyChanged("AcceptanceHelpText");
            OnPropertyChanged();
        }
    }

    public string AcceptanceHelpText
    {
        // Like the other help texts, this appends a fixed Swedish sentence naming the button's
        // action to the visible button text.
        get { return (AcceptanceText + ". Knapp. Godkänner och stänger popup."); }
    }

    public bool ShowOneButton
    {
        get => showOneButton;
        set
        {
            if (this.showOneButton == value)
                return;

            showOneButton = value;
            OnPropertyChanged();
        }
    }

    #endregion
}
