/*
 * Shows a popup that asks for an optional lower and an optional upper limit, checks them, and
 * closes with a LimitValue or with null. The view builds its view model and passes itself in, so
 * the view model's commands can close the popup. The padding and margin go into the view model
 * before it becomes the BindingContext, so ControlMaxWidth already uses them when the bindings
 * first resolve. The width of every child of MainLayout is capped by binding it to
 * ControlMaxWidth.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls.Shapes;
using System.Windows.Input;
using ObveDex.Core;
using ObveDex.Maui.Resources;
using ObveDex.Maui.ViewModels;
using Color = Microsoft.Maui.Graphics.Color;

namespace ObveDex.Maui.Controls.CustomPopups;

public partial class PopupViewWithLimits : Popup
{
    private PopupWithLimitsViewModel viewModel;

    public PopupWithLimitsViewModel ViewModel
    {
        get => viewModel;
        set
        {
            if (object.Equals(viewModel, value))
            {
                return;
            }

            viewModel = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Thickness takes a double by implicit conversion, so this gives equal padding on all four
    /// sides: 10 on iOS and 20 on every other platform.
    /// </summary>
    private readonly Thickness popupPadding = DeviceInfo.Current.Platform == DevicePlatform.iOS ? 10 : 20;
    private readonly Thickness popupMargin = new Thickness(10);

    public PopupViewWithLimits()
    {
        InitializeComponent();
        ViewModel = new PopupWithLimitsViewModel(this);

        ViewModel.MainLayoutPadding = popupPadding;
        ViewModel.MainLayoutMargin = popupMargin;

        BindingContext = ViewModel;

        // Every child must be a View, or Cast throws InvalidCastException. The BindingContext is
        // already set here, so each new binding resolves at once.
        foreach (var lab in MainLayout.Children.Cast<View>())
        {
            lab.SetBinding(MaximumWidthRequestProperty, nameof(ViewModel.ControlMaxWidth));
        }
    }
}

public class PopupWithLimitsViewModel : BaseViewModel
{
    private Popup _popup;
    private ValidatableObject<string> lowerVal;
    private ValidatableObject<string> upperVal;
    private string acceptButtonText;
    private ICommand clickCommand;
    private ICommand cancelCommand;
    private string errorText;
    private bool showError;

    public PopupWithLimitsViewModel(Popup popup)
    {
        // Each limit may be empty or a number from 2 to 999. LowerVal must be assigned before
        // UpperVal is built, because UpperVal's third rule holds a reference to this LowerVal
        // object, which would otherwise be null. Replacing LowerVal later does not update that
        // reference.
        LowerVal = new ValidatableObject<string>(new List<IValidationRule<string>>
        {
            new IsEmptyOrNumberRule<string>(Strings.Monitor_Modal_Value_Only_Number),
            new IsEmptyOrInRangeRule<string>(2, 999, Strings.Monitor_Modal_Value_More_Than_Two)
        });
        UpperVal = new ValidatableObject<string>(new List<IValidationRule<string>>
        {
            new IsEmptyOrNumberRule<string>(Strings.Monitor_Modal_Value_Only_Number),
            new IsEmptyOrInRangeRule<string>(2, 999, Strings.Monitor_Modal_Value_More_Than_Two),
            new IsLowerThanRuleInversely<string>(LowerVal, Strings.Monitor_Modal_Value_Lower_Is_Higher)
        });
        _popup = popup;
    }

    public ICommand ButtonClickedCommand =>
        clickCommand ??= new Command(() =>
        {
            // The upper value is validated first. If it fails, the method returns before the lower
            // value is validated at all.
            if (!UpperVal.Validate())
            {
                return;
            }

            if (!LowerVal.Validate())
            {
                return;
            }

            // At least one limit must be filled in. For example, lower "5" with upper "" passes
            // and closes the popup, while two empty fields show the error and keep the popup open.
            if ((string.IsNullOrEmpty(LowerVal.Value) &&
                 string.IsNullOrEmpty(UpperVal.Value)))
            {
                this.ShowError = true;
                this.ErrorText = Strings.Monitor_Modal_Value_Error;
                return;
            }

            var val = new LimitValue
            {
                LowerVal = this.LowerVal.Value,
                UpperVal = this.UpperVal.Value
            };
            // The LimitValue becomes the popup's result for the caller. Cancel closes with null
            // instead, so a caller can tell the two outcomes apart.
            _popup.Close(val);
        });

    public ICommand ButtonCancelCommand =>
        cancelCommand ?? (cancelCommand = new Command(() => { _popup.Close(null); }));

    #region Properties

    public ValidatableObject<string> LowerVal
    {
        get => lowerVal;
        set
        {
            if (object.Equals(lowerVal, value))
            {
                return;
            }

            lowerVal = value;
            // The getter returns the same cached command, so this notification only makes bindings
            // read it again.
            OnPropertyChanged( "ButtonClickedCommand");
            OnPropertyChanged();
        }
    }

    public ValidatableObject<string> UpperVal
    {
        get => upperVal;
        set
        {
            if (object.Equals(upperVal, value))
            {
                return;
            }

            upperVal = value;

            OnPropertyChanged( "ButtonClickedCommand");
            OnPropertyChanged();
        }
    }

    public string AcceptButtonText
    {
        get => acceptButtonText;
        set
        {
            if (string.Equals(acceptButtonText, value, StringComparison.Ordinal))
            {
                return;
            }

            acceptButtonText = value;
            // AcceptButtonHelpText is derived from this text, so its bindings are told to refresh
            // as well.
            OnPropertyChanged("AcceptButtonHelpText");
            OnPropertyChanged();
        }
    }

    public string AcceptButtonHelpText
    {
        get { return (AcceptButtonText + ". Knapp. Sparar värden och stänger popup."); }
    }

    /// <summary>
    /// MainDisplayInfo.Width is in physical pixels. The padding and both sides of the margin are
    /// scaled into pixels and subtracted, then the result is divided by density to get
    /// device-independent units. Example: width 1080, density 2.75, padding 20 (horizontal 40) and
    /// margin 10 (horizontal 20, doubled to 40) give (1080 − 110 − 110) / 2.75 ≈ 312.7.
    /// </summary>
    public double ControlMaxWidth =>
        ((DeviceDisplay.MainDisplayInfo.Width -
          (MainLayoutPadding.HorizontalThickness * DeviceDisplay.MainDisplayInfo.Density) -
          (MainLayoutMargin.HorizontalThickness * 2 * DeviceDisplay.MainDisplayInfo.Density)) / DeviceDisplay.MainDisplayInfo.Density);

    public string ErrorText
    {
        get => errorText;
        set
        {
            if (string.Equals(errorText, value, StringComparison.Ordinal))
            {
                return;
            }

            errorText = value;
            OnPropertyChanged();
        }
    }

    public bool ShowError
    {
        get => showError;
        set
        {
            if (this.showError == value)
                return;

            showError = value;
            OnPropertyChanged();
        }
    }

    private Thickness _mainLayoutPadding = 0;

    public Thickness MainLayoutPadding
    {
        get
        {
            return _mainLayoutPadding;
        }

        set
        {
            // Thickness equality compares all four sides, so only a real change raises
            // notifications, including the one for ControlMaxWidth.
            if (_mainLayoutPadding == value) return;

            _mainLayoutPadding = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(ControlMaxWidth));
        }
    }

    private Thickness _mainLayoutMargin = 0;

    public Thickness MainLayoutMargin
    {
        get
        {
            return _mainLayoutMargin;
        }
        set
        {
            if (_mainLayoutMargin == value) return;

            _mainLayoutMargin = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(ControlMaxWidth));
        }
    }

    #endregion
}
