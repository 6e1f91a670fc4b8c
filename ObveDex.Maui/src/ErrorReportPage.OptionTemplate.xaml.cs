/*
 * Builds the item template for the page's list of error options: each item becomes a vertical
 * stack holding a white multi-element button above a thin separator. The button's icon, title and
 * help text are bound to the item, and a fixed arrow sits at its end. Fonts, colours and the arrow
 * icon come from resources found through GetResource.
 */
using ObveDex.Maui.Controls;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class ErrorReportPage : ContentPageBase
{
    private DataTemplate CreateErrorOptionTemplate()
    {
        // The factory runs for every item view it creates, so each item gets its own stack, button
        // and separator instead of sharing instances.
        return new DataTemplate(() =>
        {
            var header = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0, 0, 0, 6),
                Spacing = 0,
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Colors.Transparent,
            };

            var button = new MultiIconButton
            {
                BackgroundColor = Colors.White,
            };
            button.SetBinding(MultiIconButton.HelpTextProperty, new Binding("HelpText"));
            button.SetValue(MultiIconButton.ElementOneMarginProperty, new Thickness(0, 0, -40, 0));
            button.SetBinding(MultiIconButton.ElementOneAsTextProperty, new Binding("IconSource"));
            button.ElementOneFamily = "FontAwesome6Pro";
            button.SetValue(MultiIconButton.ElementOneFontSizeProperty, 24d);
            button.ElementOneColor = (Color)GetResource("PrimaryColor");
            button.SetValue(MultiIconButton.ElementOneHorizontalOptionsProperty, LayoutOptions.Start);
            button.SetValue(MultiIconButton.ElementTwoMarginProperty, new Thickness(20, 0, -160, 0));
            button.SetBinding(MultiIconButton.ElementTwoAsTextProperty, new Binding("Title"));
            button.ElementTwoFamily = "SKSansRegular";
            button.SetValue(MultiIconButton.ElementTwoFontSizeProperty, 14d);
            button.ElementTwoColor = (Color)GetResource("DarkPrimaryColor");
            button.ElementFiveFamily = "FontAwesome6Pro";
            button.ElementFiveAsIconValue = GetResource("ArrowIcon");
            button.SetValue(MultiIconButton.ElementFiveMarginProperty, new Thickness(0, 0, 12, 0));
            button.SetValue(MultiIconButton.ElementFiveHorizontalOptionsProperty, LayoutOptions.End);
            button.ElementFiveColor = (Color)GetResource("PrimaryColor");
            button.ElementFiveIconSize = 24d;
            // The command is read from the page's binding context rather than the item's, which is
            // why the source is ErrorReportRoot; the "." binding then passes the whole item as the
            // command parameter.
            button.SetBinding(MultiIconButton.ClickCommandProperty, new Binding("BindingContext.SelectOtherPlaceErrorOptionCommand", source: ErrorReportRoot));
            button.SetBinding(MultiIconButton.ClickCommandParameterProperty, new Binding("."));
            header.Children.Add(button);

            var separator = new BoxView();
            // The inverted converter hides the separator on the item whose
            // IsLastItemOtherPlaceOption is true.
            separator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLastItemOtherPlaceOption", converter: (IValueConverter)GetResource("InvertedBoolConverter")));
            separator.HeightRequest = 1;
            separator.Margin = new Thickness(0, 6, 10, 0);
            separator.Color = (Color)GetResource("PrimaryColor");
            header.Children.Add(separator);

            return header;
        });
    }

    /// <summary>
    /// Page resources take priority over application resources; the result is null when the key is
    /// not in the page and there is no current application.
    /// </summary>
    private object GetResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        return Application.Current?.Resources[key];
    }
}
