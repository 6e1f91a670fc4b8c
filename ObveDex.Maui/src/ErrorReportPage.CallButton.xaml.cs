/*
 * Builds the error-report call button in code, setting its icon, label, accessibility hint and
 * click command, and returns it as a plain object.
 */
using Microsoft.Maui.Controls;
using ObveDex.Maui.Controls;
using ObveDex.Maui.Resources;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui
{
    public partial class ErrorReportPage : ContentPageBase
    {
        private object LoadErrorReportCallButtonTemplate()
        {
            var button = new RoundedImageTextButton
            {
                VerticalOptions = LayoutOptions.Start,
                IconFamily = "FontAwesome6Pro"
            };

            AutomationProperties.SetIsInAccessibleTree(button, true);
            SemanticProperties.SetHint(button, "Ring och anmäl fel. Knapp.");

            object icon = null;
            // Page resources are checked first, then application resources; if neither holds the
            // key, the icon is set to null.
            if (!Resources.TryGetValue("PhoneIcon", out icon))
            {
                Application.Current?.Resources.TryGetValue("PhoneIcon", out icon);
            }
            button.SetValue(RoundedImageTextButton.IconProperty, icon);

            button.SetValue(RoundedImageTextButton.TextProperty, Strings.Call_Error_Report);
            // The path resolves against the button's inherited binding context, so the command is
            // found only if that context exposes this property.
            button.SetBinding(RoundedImageTextButton.ClickCommandProperty, nameof(ErrorReportViewModel.ErrorReportCommand));

            return button;
        }
    }
}
