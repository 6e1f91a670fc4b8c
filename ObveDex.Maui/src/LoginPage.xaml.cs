using CommunityToolkit.Mvvm.Messaging;
#if ANDROID
using Microsoft.Maui.Platform;
#endif
using ObveDex.Core.Services;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class LoginPage : ContentPageBase
{
	public LoginPage(LoginViewModel viewModel)
	{
		InitializeComponent();

        BindingContext = viewModel;
        WeakReferenceMessenger.Default.Register<ClearLoginForm>(this, (r,m) =>
        {
            PasswordEntry.Text.Value = string.Empty;
            UsernameEntry.Text.Value = string.Empty;
        });
    }

	private void ChangeWayOfLogin_Clicked(object sender, EventArgs e)
	{
        MainThread.BeginInvokeOnMainThread(() =>
        {
            LoginUserCredentialsFrame.IsVisible = false;
            ServerDisturbancesFrame.IsVisible = true;
            LoginMobiltBankIDFrame.IsVisible = true;
            LoginScrollView.InvalidateMeasure();
        });
    }

    private void Close_Keyboard(object sender, EventArgs e)
    {
#if ANDROID
        if (Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.CurrentFocus != null)
        {
            Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.HideKeyboard(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.CurrentFocus);
        }
#else
        (sender as VisualElement)?.Unfocus();
#endif
    }

    private void UsernameEntry_Completed(object sender, EventArgs e)
    {
        Close_Keyboard(sender, e);
        PasswordEntry.Focus();
    }

    private void UserCredentials_Clicked(object sender, EventArgs e)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            LoginMobiltBankIDFrame.IsVisible = false;
            ServerDisturbancesFrame.IsVisible = false;
            LoginUserCredentialsFrame.IsVisible = true;
        });
    }
}
