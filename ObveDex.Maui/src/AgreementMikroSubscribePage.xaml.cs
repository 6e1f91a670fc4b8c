using Microsoft.Maui.Platform;
using ObveDex.Core.Models.AppItems;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class AgreementMikroSubscribePage : ContentPageBase
{
    public AgreementMikroSubscribePage(AgreementMikroSubscribeViewModel viewModel)
    {
        InitializeComponent();

        BindingContext = viewModel;
        LoginUserCredentialsFrame.IsVisible = false;
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);
    }

    protected override bool OnBackButtonPressed()
    {
        if (BindingContext is AgreementMikroSubscribeViewModel viewmodel)
        {
            if (viewmodel.IsBusy)
            {
                return true;
            }
        }
        return base.OnBackButtonPressed();
    }

    private void Close_Keyboard(object sender, EventArgs e)
    {
#if ANDROID
        if (Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.CurrentFocus != null)
        { 
            Microsoft.Maui.ApplicationModel.Platform.CurrentActivity?.HideKeyboard(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.CurrentFocus);
        }
#else
        foreach (var entry in LoginUserCredentialsFrame.Children.OfType<Entry>())
        {
            _ = entry.HideSoftInputAsync(CancellationToken.None);
        }
#endif
    }

    private void MobiltBankID_Clicked(object sender, EventArgs e)
    {
        Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
        {
            LoginUserCredentialsFrame.IsVisible = false;
            LoginMobiltBankIDFrame.IsVisible = true;
        });
    }

    private void UserCredentials_Clicked(object sender, EventArgs e)
    {
        Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
        {
            LoginMobiltBankIDFrame.IsVisible = false;
            LoginUserCredentialsFrame.IsVisible = true;
        });
    }
}
