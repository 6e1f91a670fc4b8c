/*
 * The template that draws each entry of a plain string list as a label.
 */
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class HomeProfilePage : ContentPageBase
{
    /// <summary>
    /// Static, so callers need no page instance; each call returns a new template whose factory
    /// builds a fresh label for every item.
    /// </summary>
    private static DataTemplate CreateTextItemTemplate()
    {
        return new DataTemplate(() =>
        {
            var label = new Label
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontFamily = "SKSansBold",
                FontSize = 14,
                TextColor = Colors.White
            };
            // The path "." binds to the whole item, so each label shows the item's own string
            // form.
            label.SetBinding(Label.TextProperty, ".");
            return label;
        });
    }
}
