/*
 * Builds the login screen in code from entries, buttons and a busy indicator, all bound to the
 * view model. Each entry takes a view-model property as its BindingContext and two-way binds its
 * text to that object's Value.
 */
using ObveDex.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage(LoginViewModel viewModel)
        {
            InitializeComponent();
            // Assigned after the controls exist, so their bindings resolve against it.
            BindingContext = viewModel;
        }

        private void InitializeComponent()
        {
            this.SetBinding(IsBusyProperty, nameof(LoginViewModel.IsBusy));

            var usernameEntry = new Entry { Placeholder = "Användarnamn" };
            usernameEntry.SetBinding(BindingContextProperty, nameof(LoginViewModel.Username));
            usernameEntry.SetBinding(Entry.TextProperty, "Value", BindingMode.TwoWay);
            var usernameError = CreateErrorLabel(nameof(LoginViewModel.Username));

            var passwordEntry = new Entry { Placeholder = "Lösenord", IsPassword = true };
            passwordEntry.SetBinding(BindingContextProperty, nameof(LoginViewModel.Password));
            passwordEntry.SetBinding(Entry.TextProperty, "Value", BindingMode.TwoWay);
            var passwordError = CreateErrorLabel(nameof(LoginViewModel.Password));

            var loginButton = new Button { Text = "Logga in" };
            loginButton.SetBinding(Button.CommandProperty, nameof(LoginViewModel.LoginCommand));

            var forgotPasswordButton = new Button { Text = "Glömt lösenord?" };
            forgotPasswordButton.SetBinding(Button.CommandProperty, nameof(LoginViewModel.ForgotPasswordCommand));

            LoginUserCredentialsFrame = new StackLayout
            {
                Children = { usernameEntry, usernameError, passwordEntry, passwordError, loginButton, forgotPasswordButton }
            };

            var personalNumberEntry = new Entry { Placeholder = "Personnummer", Keyboard = Keyboard.Numeric };
            personalNumberEntry.SetBinding(BindingContextProperty, nameof(LoginViewModel.PNr));
            personalNumberEntry.SetBinding(Entry.TextProperty, "Value", BindingMode.TwoWay);
            var personalNumberError = CreateErrorLabel(nameof(LoginViewModel.PNr));

            var loginBankIdButton = new Button { Text = "Logga in med Mobilt BankID" };
            loginBankIdButton.SetBinding(Button.CommandProperty, nameof(LoginViewModel.LoginBankIdCommand));

            LoginMobiltBankIDFrame = new StackLayout
            {
                Children = { personalNumberEntry, personalNumberError, loginBankIdButton }
            };

            var busyIndicator = new ActivityIndicator();
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(LoginViewModel.IsBusy));
            busyIndicator.SetBinding(IsVisibleProperty, nameof(LoginViewModel.IsBusy));

            var busyLabel = new Label { Text = "Loggar in...", HorizontalOptions = LayoutOptions.Center };
            busyLabel.SetBinding(IsVisibleProperty, nameof(LoginViewModel.IsBusy));

            var cancelBankIdButton = new Button { Text = "Avbryt" };
            cancelBankIdButton.SetBinding(IsVisibleProperty, nameof(LoginViewModel.IsBankIdBusy));
            cancelBankIdButton.SetBinding(Button.CommandProperty, nameof(LoginViewModel.CancelBankIdCommand));

            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Padding = new Thickness(20),
                    Children = { LoginUserCredentialsFrame, LoginMobiltBankIDFrame, busyIndicator, busyLabel, cancelBankIdButton }
                }
            };
        }

        private static Label CreateErrorLabel(string propertyName)
        {
            var label = new Label { TextColor = Color.Red, IsVisible = false };
            label.SetBinding(Label.TextProperty, propertyName + ".Error");

            // The label starts hidden and this trigger shows it only while IsValid is false.
            var invalidTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding(propertyName + ".IsValid"),
                Value = false
            };
            invalidTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            label.Triggers.Add(invalidTrigger);

            return label;
        }
    }
}
