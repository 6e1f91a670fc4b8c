using Microsoft.Maui.Platform;
using ObveDex.Core;
using ObveDex.Core.Models;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui
{
    public partial class AgreementSubscribePage : ContentPageBase
    {
        public AgreementSubscribePage(AgreementSubscribeViewModel viewModel)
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
            if (BindingContext is AgreementSubscribeViewModel viewModel)
            {
                if (viewModel.IsBusy)
                {
                    return true;
                }
            }

            return base.OnBackButtonPressed();
        }

        private void Close_Keyboard(object sender, EventArgs e)
        {
#if ANDROID
            if (Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.CurrentFocus is not null)
            {
                Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.HideKeyboard(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.CurrentFocus);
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
            MainThread.BeginInvokeOnMainThread(() =>
            {
                LoginUserCredentialsFrame.IsVisible = false;
                LoginMobiltBankIDFrame.IsVisible = true;
            });
        }

        private void UserCredentials_Clicked(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                LoginMobiltBankIDFrame.IsVisible = false;
                LoginUserCredentialsFrame.IsVisible = true;
            });
        }

        #region *** Methods ***    
        //--------------------------------------------------------------------------
        void Grid_Tapped(System.Object sender, Microsoft.Maui.Controls.TappedEventArgs e)
        {
            var vm = (AddonItemViewModel)((Layout)sender).BindingContext;        

            // Only act if Grid is enabled (an exception happend otherwise that cannot be catched!?!)
            if (vm.IsFirstNonAddedAddon ||
                vm.IsAddonSigned)
            {
                vm.ShowAddonInfoCommand.Execute(null);
            }
        }
        #endregion
    }
}
