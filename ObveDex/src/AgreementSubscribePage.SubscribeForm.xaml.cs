/*
 * Builds the subscription form in code as a scrolling stack: an add-ons list, a terms-acceptance
 * row, two sign-in sections and busy indicators. Every control binds by property name against the
 * page's binding context. DataTriggers from AddTrigger override a property while a bound value
 * matches, so controls turn off during IsBusy, and LoggedInWithUserCredentials decides which
 * sign-in section shows. Entries created by CreateValidatableEntry rebind their own context to a
 * validatable sub-object, while CreateErrorLabel keeps the page context and uses dotted paths into
 * the same object.
 */
using ObveDex.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgreementSubscribePage : ContentPage
    {
        private View CreateSubscribeContent()
        {
            var addonsLayout = new StackLayout();
            addonsLayout.SetBinding(IsVisibleProperty, nameof(AgreementSubscribeViewModel.AddonsExist));
            // BindableLayout creates one child per item in Addons, and the layout is hidden
            // entirely when AddonsExist is false.
            addonsLayout.SetBinding(BindableLayout.ItemsSourceProperty, nameof(AgreementSubscribeViewModel.Addons));

            var termsCheckBox = new CheckBox();
            // The trigger sets IsEnabled to false only while IsBusy equals true, and the
            // DataTrigger restores the earlier value once the condition stops matching.
            AddTrigger(termsCheckBox, nameof(AgreementSubscribeViewModel.IsBusy), true, IsEnabledProperty, false);
            AddTrigger(termsCheckBox, nameof(AgreementSubscribeViewModel.ShowTermsValidation), true, CheckBox.ColorProperty, Color.Red);
            // TwoWay lets ticking the box write TermsAccepted back, and lets a change made by the
            // view model move the tick.
            termsCheckBox.SetBinding(CheckBox.IsCheckedProperty, nameof(AgreementSubscribeViewModel.TermsAccepted), BindingMode.TwoWay);

            var termsToggle = new TapGestureRecognizer();
            // Tapping the label runs the ToggleTermsAccepted command instead of touching the
            // checkbox directly, so the change reaches the checkbox only through the TwoWay
            // binding.
            termsToggle.SetBinding(TapGestureRecognizer.CommandProperty, nameof(AgreementSubscribeViewModel.ToggleTermsAccepted));
            var termsLabel = new Label();
            termsLabel.GestureRecognizers.Add(termsToggle);

            var readTermsButton = new Button();
            readTermsButton.SetBinding(Button.CommandProperty, nameof(AgreementSubscribeViewModel.ReadTermsCommand));

            var termsValidationLabel = new Label();
            termsValidationLabel.SetBinding(IsVisibleProperty, nameof(AgreementSubscribeViewModel.ShowTermsValidation));

            var termsLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            termsLayout.Children.Add(termsCheckBox);
            termsLayout.Children.Add(termsLabel);

            var bankIdLayout = new StackLayout();
            AddTrigger(bankIdLayout, nameof(AgreementSubscribeViewModel.IsBusy), true, IsEnabledProperty, false);
            bankIdLayout.Children.Add(CreateValidatableEntry(nameof(AgreementSubscribeViewModel.PNr), false));
            bankIdLayout.Children.Add(CreateErrorLabel(nameof(AgreementSubscribeViewModel.PNr)));
            var signBankIdButton = new Button();
            signBankIdButton.SetBinding(Button.CommandProperty, nameof(AgreementSubscribeViewModel.SignBankIdCommand));
            bankIdLayout.Children.Add(signBankIdButton);
            // This hides bankIdLayout when LoggedInWithUserCredentials is true, which is the
            // inverse of the IsVisible binding on credentialsLayout below, so only one sign-in
            // section shows at a time.
            AddTrigger(bankIdLayout, nameof(AgreementSubscribeViewModel.LoggedInWithUserCredentials), true, IsVisibleProperty, false);

            var credentialsLayout = new StackLayout();
            credentialsLayout.SetBinding(IsVisibleProperty, nameof(AgreementSubscribeViewModel.LoggedInWithUserCredentials));

            var cancelBankIdSubscribeButton = new Button();
            cancelBankIdSubscribeButton.SetBinding(Button.CommandProperty, nameof(AgreementSubscribeViewModel.CancelSubscribeCommand));
            AddTrigger(cancelBankIdSubscribeButton, nameof(AgreementSubscribeViewModel.IsBusy), true, IsEnabledProperty, false);
            // The button is added to bankIdLayout even though it is declared after
            // credentialsLayout, so it hides and shows with the personal-number section.
            bankIdLayout.Children.Add(cancelBankIdSubscribeButton);

            credentialsLayout.Children.Add(CreateValidatableEntry(nameof(AgreementSubscribeViewModel.Username), false));
            credentialsLayout.Children.Add(CreateErrorLabel(nameof(AgreementSubscribeViewModel.Username)));
            credentialsLayout.Children.Add(CreateValidatableEntry(nameof(AgreementSubscribeViewModel.Password), true));
            credentialsLayout.Children.Add(CreateErrorLabel(nameof(AgreementSubscribeViewModel.Password)));

            var signUserCredentialsButton = new Button();
            signUserCredentialsButton.SetBinding(Button.CommandProperty, nameof(AgreementSubscribeViewModel.SignUserCredentialsCommand));
            credentialsLayout.Children.Add(signUserCredentialsButton);

            var cancelCredentialsSubscribeButton = new Button();
            cancelCredentialsSubscribeButton.SetBinding(Button.CommandProperty, nameof(AgreementSubscribeViewModel.CancelSubscribeCommand));
            AddTrigger(cancelCredentialsSubscribeButton, nameof(AgreementSubscribeViewModel.IsBusy), true, IsEnabledProperty, false);
            credentialsLayout.Children.Add(cancelCredentialsSubscribeButton);

            var busyIndicator = new ActivityIndicator();
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(AgreementSubscribeViewModel.IsBusy));
            // Both bindings are needed: IsRunning alone animates the indicator but leaves it
            // taking space when idle.
            busyIndicator.SetBinding(IsVisibleProperty, nameof(AgreementSubscribeViewModel.IsBusy));

            var bankIdBusyLayout = new StackLayout();
            bankIdBusyLayout.SetBinding(IsVisibleProperty, nameof(AgreementSubscribeViewModel.IsBankIdBusy));
            var bankIdBusyIndicator = new ActivityIndicator();
            bankIdBusyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(AgreementSubscribeViewModel.IsBankIdBusy));
            bankIdBusyLayout.Children.Add(bankIdBusyIndicator);
            var cancelBankIdButton = new Button();
            cancelBankIdButton.SetBinding(Button.CommandProperty, nameof(AgreementSubscribeViewModel.CancelBankIdCommand));
            bankIdBusyLayout.Children.Add(cancelBankIdButton);

            var content = new StackLayout();
            // The outer stack gets its own IsBusy trigger on top of those on individual controls,
            // which sets its IsEnabled to false while busy.
            AddTrigger(content, nameof(AgreementSubscribeViewModel.IsBusy), true, IsEnabledProperty, false);
            content.Children.Add(addonsLayout);
            content.Children.Add(termsLayout);
            content.Children.Add(readTermsButton);
            content.Children.Add(termsValidationLabel);
            content.Children.Add(bankIdLayout);
            content.Children.Add(credentialsLayout);
            content.Children.Add(busyIndicator);
            content.Children.Add(bankIdBusyLayout);

            // The ScrollView lets the whole stack scroll when it is taller than the page.
            return new ScrollView { Content = content };
        }

        private static Entry CreateValidatableEntry(string validatablePath, bool isPassword)
        {
            var entry = new Entry { IsPassword = isPassword };
            // Binding BindingContext to the named property makes the "Value" path below resolve
            // against that object; for example "Username" makes Text read and write
            // Username.Value.
            entry.SetBinding(BindingContextProperty, validatablePath);
            entry.SetBinding(Entry.TextProperty, "Value", BindingMode.TwoWay);
            return entry;
        }

        private static Label CreateErrorLabel(string validatablePath)
        {
            var label = new Label { IsVisible = false };
            // The label keeps the inherited context, so it needs the full dotted path; for example
            // "Password" gives "Password.Error" here and "Password.IsValid" in the trigger.
            label.SetBinding(Label.TextProperty, validatablePath + ".Error");
            // The label starts hidden and appears only while IsValid equals false, showing Error
            // as its text.
            AddTrigger(label, validatablePath + ".IsValid", false, IsVisibleProperty, true);
            return label;
        }

        private static void AddTrigger(VisualElement element, string path, object value, BindableProperty property, object propertyValue)
        {
            // The trigger is built for the element's runtime type and applies its setter while the
            // value at path equals value.
            var trigger = new DataTrigger(element.GetType()) { Binding = new Binding(path), Value = value };
            trigger.Setters.Add(new Setter { Property = property, Value = propertyValue });
            element.Triggers.Add(trigger);
        }
    }
}
