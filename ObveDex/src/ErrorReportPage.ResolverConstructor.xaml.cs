/*
 * Builds an error-report page whose form fields bind by path to a view model obtained from
 * Resolver. After the XAML loads, a fallback form is built in code only when no content was
 * produced, and the binding context is set afterwards. The form has a description editor, a phone
 * entry, a phone error label and a send button.
 */
using ObveDex.ViewModels;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Views\\ErrorReport\\ErrorReportPage.xaml")]
    public partial class ErrorReportPage : ContentPage
    {
        public ErrorReportPage()
        {
            InitializeComponent();

            // The fallback form is wrapped in a ScrollView.
            if (Content == null)
                Content = new ScrollView { Content = CreateErrorReportForm() };

            // The form's string-path bindings resolve against this context once it is assigned.
            BindingContext = Resolver.Resolve<ErrorReportViewModel>();
            // The next page's back button shows no title.
            NavigationPage.SetBackButtonTitle(this, "");
        }

        private View CreateErrorReportForm()
        {
            var descriptionEditor = new Editor();
            descriptionEditor.SetBinding(Editor.TextProperty, "ErrorReportFormItem.Description", BindingMode.TwoWay);

            var phoneEntry = new Entry();
            phoneEntry.SetBinding(Entry.TextProperty, "ErrorReportFormItem.Phone.Value", BindingMode.TwoWay);

            // Every phone text change runs PhoneTextChangedCommand.
            var phoneTextChangedBehavior = new EventToCommandBehavior { EventName = "TextChanged" };
            phoneTextChangedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "PhoneTextChangedCommand");
            phoneEntry.Behaviors.Add(phoneTextChangedBehavior);

            var phoneErrorLabel = new Label();
            // The inverted converter shows the error label only while IsValid is false.
            phoneErrorLabel.SetBinding(VisualElement.IsVisibleProperty, "ErrorReportFormItem.Phone.IsValid", BindingMode.TwoWay, new InvertedBoolConverter());
            phoneErrorLabel.SetBinding(Label.TextProperty, "ErrorReportFormItem.Phone.Error");

            var sendButton = new Button();
            sendButton.SetBinding(Button.CommandProperty, "ErrorReportCommand");

            return new StackLayout
            {
                Children =
                {
                    descriptionEditor,
                    phoneEntry,
                    phoneErrorLabel,
                    sendButton
                }
            };
        }
    }
}
