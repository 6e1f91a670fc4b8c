/*
 * Runs the login screen. It checks the personal-number, username and password inputs and signs the
 * user in either with a username and password or through BankID, then hands the result to
 * App.SetMainPage. OnInitialize first tries a silent login of the last user when the device is
 * online and no operation is running. The BankID flow has several steps: authorize with the
 * personal number, launch the BankID app by URL, await the authorization check, let the user pick
 * an account when several are linked, then complete the login. IsBusy and IsBankIdBusy are raised
 * while a login runs and are cleared in finally blocks or by the cancel command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Forms;
using System.Windows.Input;
using Xamarin.Essentials;
using ObveDex.Core;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.Dtos;
using ObveDex.Resources;

namespace ObveDex.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        /// <summary>
        /// Each command is built on first access and cached here, so every binding reads the same
        /// instance.
        /// </summary>
        ICommand forgotPasswordCommand;
        ICommand loginCommand;
        ICommand loginBankIdCommand;
        ICommand cancelBankIdCommand;
        
        /// <summary>
        /// Raised only during the BankID flow, in addition to IsBusy, so the view can show
        /// BankID-specific state.
        /// </summary>
        bool isBankIdBusy;
        /// <summary>
        /// Wrappers that pair an input value with the validation rules given in the constructor.
        /// </summary>
        ValidatableObject<string> pNr;
        ValidatableObject<string> username;
        ValidatableObject<string> password;
        bool rememberMeBankId;

        readonly ILoginBankIdService loginBankIdService;
        readonly ILoginService loginService;

        /// <summary>
        /// Each input gets a non-empty rule, and the personal number also gets a format rule.
        /// </summary>
        public LoginViewModel()
        {
            PNr = new ValidatableObject<string>(new List<IValidationRule<string>>()
            {
                new IsNotNullOrEmptyRule<string>(Strings.Missing_PNr),
                new IsValidPNrRule<string>(Strings.Not_Valid_PNr),
            });

            Username = new ValidatableObject<string>(new List<IValidationRule<string>>()
            {
                new IsNotNullOrEmptyRule<string>(Strings.Missing_Username),
            });

            Password = new ValidatableObject<string>(new List<IValidationRule<string>>()
            {
                new IsNotNullOrEmptyRule<string>(Strings.Missing_Password),
            });

            // The services are resolved once from the shared container and kept for the life of
            // the view model.
            loginService = ComponentContainer.Current.Resolve<ILoginService>();
            loginBankIdService = ComponentContainer.Current.Resolve<ILoginBankIdService>();
        }

        /// <summary>
        /// Because this is async void, any exception must be caught inside, which the outer try
        /// does.
        /// </summary>
        public async override void OnInitialize()
        {
            base.OnInitialize();
            // Silent login is skipped when another operation is running or there is no network.
            if (IsBusy)
                return;
            if (!NetStatusHelper.IsConnected)
                return;

            IsBusy = true;
            try
            {
                // True means the stored last user was signed in again without any input.
                bool isLoggedIn = await loginService.LoginLastUserAsync();
                // Analytics is wrapped separately so that a logging failure is swallowed and does
                // not stop the navigation below.
                try
                {
                    var bundle = new Dictionary<string, string>();
                    FirebaseAnalyticsService.LogEvent("login", "method", "username_silent");
                    if (!isLoggedIn)
                    {
                        FirebaseAnalyticsService.LogEvent("login", "method", "username_silent_failed");
                    }
                }
                catch (Exception ex)
                {
                }
                // On failure no navigation happens and the login form stays on screen.
                if (isLoggedIn)
                {
                    App.SetMainPage(true);
                }
            }
            catch (Exception ex)
            {
                ex.Print();
            }
            finally
            {
                // Clearing IsBusy here lets the login commands run again whatever the outcome.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Opens the password-reset page in the system browser with custom toolbar and control
        /// colours.
        /// </summary>
        public ICommand ForgotPasswordCommand => forgotPasswordCommand ?? (forgotPasswordCommand = new Command(async () =>
        {
            var uri = new Uri("https://minasidor.kundportal.example/login?forgotPassword=1&appversion=1");

            await Browser.OpenAsync(uri, new BrowserLaunchOptions
            {
                TitleMode = BrowserTitleMode.Default,
                LaunchMode = BrowserLaunchMode.SystemPreferred,
                PreferredControlColor = System.Drawing.Color.White,
                PreferredToolbarColor = System.Drawing.Color.FromArgb(60, 16, 83)
            });
        }));

        public ICommand LoginCommand => loginCommand ?? (loginCommand = new Command(async () =>
        {
            // Checks run in this order: network, busy flag, then validation. The password is
            // validated only after the username passes.
            if (!NetStatusHelper.IsConnected)
            {
                this.ShowNoNetworkError(null, null);
                return;
            }

            if (IsBusy)
                return;

            if (!Username.Validate())
            {
                return;
            }

            if (!Password.Validate())
            {
                return;
            }

            try
            {
                IsBusy = true;

                // The boolean result is passed unchanged to App.SetMainPage.
                bool res = await loginService.LoginAsync(Username.Value, Password.Value);
                
                try
                {
                    FirebaseAnalyticsService.LogEvent("login", "method", "username");
                }
                catch (Exception ex)
                {
                }

                App.SetMainPage(res);
            }
            catch (Exception ex)
            {
                // This catch handles exceptions from LoginAsync or SetMainPage: the failure is
                // logged and shown in an error dialog.
                FirebaseAnalyticsService.LogEvent("login", "method", "username_failed");
                ShowExceptionDialog(ex, true, true);
            }
            finally
            {
                IsBusy = false;
            }
        }));

        public ICommand LoginBankIdCommand => loginBankIdCommand ?? (loginBankIdCommand = new Command(async () =>
        {
            if (!NetStatusHelper.IsConnected)
            {
                this.ShowNoNetworkError(null, null);
                return;
            }

            // Stops if the personal number is empty or fails the format rule.
            if (!PNr.Validate())
                return;

            try
            {
                IsBusy = true;
                IsBankIdBusy = true;

                // The returned object carries the order reference and the linked user list used in
                // the steps below.
                AuthenticateBankIdDto authObject = await loginBankIdService.AuthorizeBankIdAsync(PNr.Value);

                // Android and other platforms use different app identifiers and different BankID
                // launch URLs.
                string appBundle = Device.RuntimePlatform == "Android" ? "com.lannozas" : "se.lannoza.lannoza";
                string url = appBundle + "://";
                var redirect = HttpUtility.UrlEncode(url, System.Text.Encoding.UTF8);

                string bankIdUrl = Device.RuntimePlatform == "Android" ? "bankid:///?autostarttoken=null&redirect=true" : string.Format("https://app.bankid.com?autostarttoken={0}&redirect={1}", "null", "null");
                // If the BankID app cannot be opened, the alert asks the user to use another
                // device, and the flow still goes on to await the check below.
                if (await Launcher.CanOpenAsync(bankIdUrl))
                {
                    await Launcher.OpenAsync(bankIdUrl);
                }
                else
                {
                    ShowAlert(Strings.BankID_Open_Other_Device, Strings.BankID_Missing_Title, "Ok");
                }
                
                // The flow waits here for the service's authorization check on this order
                // reference before an account is chosen.
                BankIdAuthInfoDto check = await loginBankIdService.CheckBankIdAuthorizationAsync(authObject.BankIdOrderRef);
                int userId = await SelectUserToLoginAsync(authObject);
                // -1 is the sentinel from SelectUserToLoginAsync for a cancelled or empty
                // selection.
                if (userId == -1)
                {
                    // Cancelling tells the service to drop the request, and the return still runs
                    // the finally block.
                    CancelBankIdCommand?.Execute(null);
                    return;
                }

                // Completes the login with the chosen user id and the same order reference.
                bool success = await loginBankIdService.BankIdLoginAsync(userId, authObject.BankIdOrderRef);
                try
                {
                    FirebaseAnalyticsService.LogEvent("login", "method", "bankid");
                }
                catch (Exception ex)
                {
                }
                App.SetMainPage(success);
            }
            catch (Exception ex)
            {
                // This catch handles exceptions from any BankID step: the failure is logged and
                // shown in an error dialog.
                FirebaseAnalyticsService.LogEvent("login", "method", "bankid_failed");
                ShowExceptionDialog(ex, true, true);
            }
            finally
            {
                IsBusy = false;
                IsBankIdBusy = false;
            }
        }));

        /// <summary>
        /// Clears both flags at once, apart from the running BankID command, which clears them
        /// again in its finally block.
        /// </summary>
        public ICommand CancelBankIdCommand => cancelBankIdCommand ?? (cancelBankIdCommand = new Command(async () =>
        {
            loginBankIdService.CancelBankIdRequest();
            IsBusy = false;
            IsBankIdBusy = false;
        }));

        /// <summary>
        /// Defaults to the first linked user. When more than one user is linked, a dialog lists
        /// labels built as "Full Name (user1)", with a line break before the bracket on Android.
        /// The label that comes back is matched to a user by building the same string again, so the
        /// label format must match in both places.
        /// </summary>
        async Task<int> SelectUserToLoginAsync(AuthenticateBankIdDto authObject)
        {
            int userId = authObject.UserList.FirstOrDefault().UserId;
            if (authObject.UserList.Count > 1)
            {
                var res = await ShowSimpleDialogAsync(Strings.Gen_Login_As, Strings.Gen_Cancel, null, authObject.UserList.Select(x => new DialogItem
                {
                    Icon = "user",
                    Text = (Device.RuntimePlatform == "Android" ? $"{x.UserFullname}\n({x.UserName})" : $"{x.UserFullname} ({x.UserName})"),
                    Id = (Device.RuntimePlatform == "Android" ? $"{x.UserFullname}\n({x.UserName})" : $"{x.UserFullname} ({x.UserName})")
                }).ToArray(), false);
                // Returns -1 when the dialog gives an empty answer or the cancel label.
                if (string.IsNullOrEmpty(res) || res == Strings.Gen_Cancel)
                {
                    return -1;
                }
                else
                {
                    // If two users produce the same label, the first match wins.
                    userId = authObject.UserList.FirstOrDefault(x => (Device.RuntimePlatform == "Android" ? $"{x.UserFullname}\n({x.UserName})" : $"{x.UserFullname} ({x.UserName})") == res).UserId;
                }
            }

            return userId;
        }

        /// <summary>
        /// Each property setter goes through SetProperty so that bound views get change
        /// notifications.
        /// </summary>
        public bool IsBankIdBusy
        {
            get => isBankIdBusy;
            set => SetProperty(ref isBankIdBusy, value);
        }

        public ValidatableObject<string> PNr
        {
            get => pNr;
            set => SetProperty(ref pNr, value);
        }

        public ValidatableObject<string> Username
        {
            get => username;
            set => SetProperty(ref username, value);
        }

        public ValidatableObject<string> Password
        {
            get => password;
            set => SetProperty(ref password, value);
        }

        /// <summary>
        /// Backed by the field named rememberMeBankId.
        /// </summary>
        public bool RememberMe
        {
            get => rememberMeBankId;
            set => SetProperty(ref rememberMeBankId, value);
        }
    }
}
