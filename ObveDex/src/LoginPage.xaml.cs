/*
 * Swaps the login page between its two sign-in frames: each handler fades the shown frame out over
 * 150 ms, hides it, then shows the other frame and fades it in, all on the main thread.
 */
using ObveDex.Core;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using ObveDex.Core.Views;

namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private void MobiltBankID_Clicked(object sender, EventArgs e)
        {
            // Hiding only after the awaited fade lets the outgoing frame animate out first; the
            // incoming frame is made visible before FadeTo(1) so its fade-in can be seen.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await LoginUserCredentialsFrame.FadeTo(0, 150);
                LoginUserCredentialsFrame.IsVisible = false;
                LoginMobiltBankIDFrame.IsVisible = true;
                await LoginMobiltBankIDFrame.FadeTo(1, 150);
            });

        }

        private void UserCredentials_Clicked(object sender, EventArgs e)
        {
            
            // Mirrors the handler above with the two frames' roles swapped.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await LoginMobiltBankIDFrame.FadeTo(0, 150);
                LoginMobiltBankIDFrame.IsVisible = false;
                LoginUserCredentialsFrame.IsVisible = true;
                await LoginUserCredentialsFrame.FadeTo(1, 150);
            });
        }
    }
}
