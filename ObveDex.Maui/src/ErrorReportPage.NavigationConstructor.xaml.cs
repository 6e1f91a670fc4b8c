/*
 * Builds the error-report page with a view model that holds the page's Navigation, and defines a
 * template that shows each ErrorOption as a white icon-and-title button row.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using ObveDex.Maui.Controls;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ErrorReportPage : ContentPageBase
{
    public ErrorReportPage()
    {
        // Set before InitializeComponent so compiled XAML bindings resolve against this view model
        // as soon as they are created.
        BindingContext = new ErrorReportPageViewModel(Navigation);
        InitializeComponent();
    }

    private static DataTemplate CreateErrorOptionTemplate()
    {
        // The factory runs once per displayed item, so each row gets its own button and layout.
        return new DataTemplate(() =>
        {
            // Looked up on every instantiation, so the VersionColor resource must exist and be a
            // Color.
            var versionColor = (Color)Application.Current.Resources["VersionColor"];

            var optionButton = new MultiIconButton
            {
                BackgroundColor = Colors.White,
                ElementOneFamily = "FontAwesome6Pro",
                ElementOneColor = versionColor,
                ElementTwoColor = versionColor,
                ElementTwoFamily = "SKSansRegular"
            };
            // These bindings resolve against each row's ErrorOption, while the SetValue calls
            // apply the same styling to every row.
            optionButton.SetBinding(MultiIconButton.HelpTextProperty, nameof(ErrorOption.HelpText));
            optionButton.SetValue(MultiIconButton.ElementOneMarginProperty, new Thickness(0, 0, -40, 0));
            optionButton.SetBinding(MultiIconButton.ElementOneAsTextProperty, nameof(ErrorOption.IconSource));
            optionButton.SetValue(MultiIconButton.ElementOneFontSizeProperty, 24d);
            optionButton.SetValue(MultiIconButton.ElementOneHorizontalOptionsProperty, LayoutOptions.Start);
            optionButton.SetValue(MultiIconButton.ElementTwoMarginProperty, new Thickness(21, 0, -160, 0));
            optionButton.SetBinding(MultiIconButton.ElementTwoAsTextProperty, nameof(ErrorOption.Title));
            optionButton.SetValue(MultiIconButton.ElementTwoFontSizeProperty, 14d);

            // The 5-unit bottom padding separates consecutive rows.
            var optionLayout = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0, 0, 0, 5),
                Spacing = 0,
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Colors.White
            };
            optionLayout.Children.Add(optionButton);
            return optionLayout;
        });
    }
}
