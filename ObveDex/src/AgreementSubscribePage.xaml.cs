/*
 * Code-behind for a page that switches between two login frames, fading one out and the other in
 * when its button is clicked. The back button is swallowed while the bound view model reports
 * busy.
 */
using ObveDex.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgreementSubscribePage : ContentPage
    {
        public AgreementSubscribePage()
        {
            InitializeComponent();
            LoginUserCredentialsFrame.IsVisible = false; // Set the frame i XML to collapsed as default
        }

        protected override bool OnBackButtonPressed()
        {
            // Any other binding context falls through to the default back behaviour.
            if (BindingContext is AgreementSubscribeViewModel)
            {
                if ((BindingContext as AgreementSubscribeViewModel).IsBusy)
                {
                    // Returning true consumes the back press, so the page cannot be left
                    // mid-operation.
                    return true;
                }
            }
            return base.OnBackButtonPressed();
        }

        private void MobiltBankID_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The fade-out is awaited before hiding, and the other frame is made visible
                // before fading in, so both animations are seen.
                await LoginUserCredentialsFrame.FadeTo(0);
                LoginUserCredentialsFrame.IsVisible = false;

                LoginMobiltBankIDFrame.IsVisible = true;
                await LoginMobiltBankIDFrame.FadeTo(1);
            });
        }

        private void UserCredentials_Clicked(object sender, EventArgs e)
        {
            // Mirrors the handler above with the frames swapped.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await LoginMobiltBankIDFrame.FadeTo(0);
                LoginMobiltBankIDFrame.IsVisible = false;

                LoginUserCredentialsFrame.IsVisible = true;
                await LoginUserCredentialsFrame.FadeTo(1);
            });
        }
    }
}
