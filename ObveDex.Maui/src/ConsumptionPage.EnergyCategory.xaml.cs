/*
 * Builds the item template for one energy category. A fixed 30-unit icon column sits beside a star
 * column that holds the name with its kWh value, and below that a horizontal bar whose width comes
 * from the item, followed by its percentage. Colors are resolved by key through GetResourceColor
 * each time the template creates an item.
 */
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class ConsumptionPage : ContentPageBase
{
    /// <summary>
    /// The lambda runs once per item created. It calls the instance method GetResourceColor, so the
    /// template cannot be built in a static context. For example, an item with Name 'Heating',
    /// Value 120 and Percentage 35 shows 'Heating  120 kWh' above a bar of the bound Width followed
    /// by '35%'.
    /// </summary>
    private DataTemplate CreateEnergyCategoryItemTemplate() => new DataTemplate(() =>
    {
        var grid = new Grid
        {
            Margin = new Thickness(0, 16, 0, 0),
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(30)),
                new ColumnDefinition(GridLength.Star)
            }
        };

        var iconLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center,
            FontSize = 24,
            FontFamily = "FontAwesome6Pro",
            TextColor = GetResourceColor("PrimaryColor")
        };
        // The icon glyph is decorative, so it is removed from the accessibility tree.
        AutomationProperties.SetIsInAccessibleTree(iconLabel, false);
        iconLabel.SetBinding(Label.TextProperty, nameof(EnergyCategoryItemViewModel.Icon));
        grid.Children.Add(iconLabel);

        var textStack = new StackLayout
        {
            HorizontalOptions = LayoutOptions.StartAndExpand,
            Margin = new Thickness(16, 0, 0, 0)
        };
        Grid.SetColumn(textStack, 1);

        var darkPrimaryColor = GetResourceColor("DarkPrimaryColor");

        var nameSpan = new Span { TextColor = darkPrimaryColor, FontSize = 16, FontFamily = "SKSansBold" };
        nameSpan.SetBinding(Span.TextProperty, nameof(EnergyCategoryItemViewModel.Name));

        var valueSpan = new Span { TextColor = darkPrimaryColor, FontSize = 16, FontFamily = "SKSansBlack" };
        valueSpan.SetBinding(Span.TextProperty, nameof(EnergyCategoryItemViewModel.Value));

        // Name and value share one label through spans, with two spaces between them and a smaller
        // unit span at the end.
        var nameLabel = new Label
        {
            BackgroundColor = Colors.Transparent,
            FormattedText = new FormattedString
            {
                Spans =
                {
                    nameSpan,
                    new Span { Text = "  ", TextColor = darkPrimaryColor, FontSize = 16, FontFamily = "SKSansBold" },
                    valueSpan,
                    new Span { Text = " kWh", TextColor = darkPrimaryColor, FontSize = 14, FontFamily = "SKSansRegular" }
                }
            }
        };
        textStack.Children.Add(nameLabel);

        var barStack = new StackLayout
        {
            HorizontalOptions = LayoutOptions.StartAndExpand,
            Orientation = StackOrientation.Horizontal,
            Spacing = 11
        };

        // The bar's length comes entirely from the item's Width value; its color and height are
        // fixed.
        var bar = new BoxView
        {
            CornerRadius = new CornerRadius(20),
            Color = Color.FromArgb("#8246AF"),
            HeightRequest = 12
        };
        bar.SetBinding(VisualElement.WidthRequestProperty, nameof(EnergyCategoryItemViewModel.Width));
        barStack.Children.Add(bar);

        var percentageSpan = new Span();
        percentageSpan.SetBinding(Span.TextProperty, nameof(EnergyCategoryItemViewModel.Percentage));

        var percentageLabel = new Label
        {
            FontSize = 16,
            FontFamily = "SKSansRegular",
            TextColor = Color.FromArgb("#666666"),
            FormattedText = new FormattedString
            {
                Spans =
                {
                    percentageSpan,
                    new Span { Text = "%" }
                }
            }
        };
        barStack.Children.Add(percentageLabel);

        textStack.Children.Add(barStack);
        grid.Children.Add(textStack);

        return grid;
    });

    /// <summary>
    /// Looks in the page's own resources first and then in the application's, so a page resource
    /// overrides an application resource with the same key. A missing key, or a value that is not a
    /// Color, returns null, and the Color properties above then receive null.
    /// </summary>
    private Color GetResourceColor(string key)
    {
        if (Resources.TryGetValue(key, out var value) || Application.Current.Resources.TryGetValue(key, out value))
            return value as Color;

        return null;
    }
}
