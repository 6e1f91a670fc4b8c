/*
 * Builds the login page: on Android a tap on the logo panel marks the username valid, the ellipse
 * is sized from the screen or window, and each appearance binds a new LoginViewModel and sets it
 * busy.
 */
using CommunityToolkit.Mvvm.Input;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class LoginPage : ContentPageBase
{
    public LoginPage()
    {
        InitializeComponent();
        if (Device.RuntimePlatform == Device.Android)
        {
            var tap = new TapGestureRecognizer()
            {
                Command = new RelayCommand(() => { (this.BindingContext as LoginViewModel).Username.IsValid = true; })
            };
            this.logoPanel.GestureRecognizers.Add(tap);
        }

        // Android uses the display width for both sides; elsewhere a 400x800 window gives an
        // ellipse 370 wide and 640 high.
        EllipseWidth = DeviceInfo.Current.Platform == DevicePlatform.Android ? DeviceDisplay.MainDisplayInfo.Width
            : Convert.ToInt32(Application.Current.MainPage.Window.Width) - 30;
        EllipseHeight = DeviceInfo.Current.Platform == DevicePlatform.Android ? DeviceDisplay.MainDisplayInfo.Width
            : Convert.ToInt32(Application.Current.MainPage.Window.Height - 160);
    }

    protected override void OnAppearing()
    {
        // A fresh view model is made on every appearance, so state from an earlier visit is
        // dropped.
        BindingContext = new LoginViewModel(Navigation);
        base.OnAppearing();
        (BindingContext as LoginViewModel).IsBusy = true;
    }
}
