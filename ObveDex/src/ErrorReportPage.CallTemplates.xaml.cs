/*
 * Builds an error-report page whose binding context comes from ViewModelLocator, and defines two
 * data templates that each produce an icon-and-label RoundedImageTextButton bound to
 * ErrorReportCommand. Icons and the icon font are looked up through FindStaticResource, which
 * checks the page's resources, then the application's, and throws if neither has the key.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using ObveDex.Controls;
using ObveDex.Resources;

namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorReportPage : ContentPage
    {
        public ErrorReportPage()
        {
            InitializeComponent();

            // Both templates bind to ErrorReportCommand by name only, so it resolves against
            // whatever binding context each generated button inherits.
            BindingContext = ViewModelLocator.ErrorReportViewModel;
        }

        private DataTemplate CreateCallErrorReportTemplate()
        {
            // The factory runs on every instantiation of the template, so each use gets its own
            // new button.
            return new DataTemplate(() =>
            {
                var button = new RoundedImageTextButton();
                AutomationProperties.SetIsInAccessibleTree(button, true);
                AutomationProperties.SetHelpText(button, "Ring och anmäl fel. Knapp.");
                button.VerticalOptions = LayoutOptions.Start;
                // A missing key throws KeyNotFoundException when a button is created, not when the
                // template is defined.
                button.SetValue(RoundedImageTextButton.IconProperty, FindStaticResource("PhoneIcon"));
                button.IconFamily = (string)FindStaticResource("FontAwesomeProRegular");
                button.SetValue(RoundedImageTextButton.TextProperty, Strings.Call_Error_Report);
                button.SetBinding(RoundedImageTextButton.ClickCommandProperty, "ErrorReportCommand");
                return button;
            });
        }

        private DataTemplate CreateWebpageErrorReportTemplate()
        {
            return new DataTemplate(() =>
            {
                var button = new RoundedImageTextButton();
                AutomationProperties.SetIsInAccessibleTree(button, true);
                AutomationProperties.SetHelpText(button, "Läs mer om problemet på hemsidan. Knapp.");
                button.VerticalOptions = LayoutOptions.Start;
                // Here the icon is a literal glyph, not a resource, so it displays correctly only
                // with the icon font set on the next line.
                button.SetValue(RoundedImageTextButton.IconProperty, "\uF35D");
                button.IconFamily = (string)FindStaticResource("FontAwesomeProRegular");
                button.SetValue(RoundedImageTextButton.TextProperty, Strings.Webpage_Error_Report);
                button.SetBinding(RoundedImageTextButton.ClickCommandProperty, "ErrorReportCommand");
                return button;
            });
        }

        private object FindStaticResource(string key)
        {
            // A key found in the page's own dictionary takes precedence over the same key at
            // application level.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            // Reached when both dictionaries are null or lack the key.
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
