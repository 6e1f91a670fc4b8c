/*
 * Backs the page shown once a device is onboarded. Each time the page appears, it asks the
 * smart-control service to refresh its data and logs an analytics event. Its command pops the page
 * off Shell's navigation stack.
 */
using System.Windows.Input;
using MvvmHelpers;
using ObveDex.Core;
using ObveDex.Core.Interfaces.Services;

namespace ObveDex.Maui.ViewModels
{
    public class DeviceConfirmationViewModel : BaseViewModel
    {
        private ICommand openHomePageCommand;
        private readonly ISmartControlService _smartControlService;

        public DeviceConfirmationViewModel(ISmartControlService smartControlService)
        {
            _smartControlService = smartControlService;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            _smartControlService.UpdateSmartControlData();
            FirebaseAnalyticsService.LogEvent("smartcontrol", "method", "onboarded_device");
        }

        /// <summary>
        /// The command is built on first access and cached in the field, so every binding gets the
        /// same instance.
        /// </summary>
        public ICommand OpenHomePageCommand => openHomePageCommand ?? (openHomePageCommand = new Microsoft.Maui.Controls.Command(() =>
        {
            Microsoft.Maui.Controls.Shell.Current.Navigation.PopAsync().ConfigureAwait(false);
        }));
    }
}
