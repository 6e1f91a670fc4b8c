/*
 * Exposes one command that opens a fixed web page in the system-preferred browser.
 * IsCommandExecuting acts as a busy flag, so further invocations while the page is still opening
 * are ignored.
 */
using System.Windows.Input;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace ObveDex.Maui.ViewModels
{
    public class MoreAboutHourPricePageViewModel : BaseViewModel
    {
        private ICommand readMoreAboutSpotpriceCommand;
        private bool isCommandExecuting;

        public ICommand ReadMoreAboutSpotpriceCommand
            => this.readMoreAboutSpotpriceCommand ??= new Command(async () =>
            {
                if (IsCommandExecuting)
                {
                    return;
                }

                this.IsCommandExecuting = true;
                try
                {
                    await Browser.OpenAsync("https://www.power-company.example/privat/elavtal/timpris/", BrowserLaunchMode.SystemPreferred);
                }
                finally
                {
                    // The flag is reset in finally, so a failed OpenAsync still clears it and the
                    // command can run again.
                    this.IsCommandExecuting = false;
                }
            });

        public bool IsCommandExecuting
        {
            get => this.isCommandExecuting;
            private set
            {
                if (this.isCommandExecuting == value)
                {
                    return;
                }

                this.isCommandExecuting = value;
                OnPropertyChanged(nameof(this.IsCommandExecuting));
            }
        }
    }
}
