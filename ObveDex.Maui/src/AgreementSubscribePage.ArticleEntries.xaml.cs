/*
 * Builds the row template for article items: each row is a one-row grid of three editable text
 * fields bound to an ArticleItemViewModel's name, value and unit, all tinted by its TextColor. The
 * row's screen-reader description comes from AgreementExpandedAccessibility.
 */
using ObveDex.Maui.Views;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Maui;

public partial class AgreementSubscribePage : ContentPageBase
{
    /// <summary>
    /// The lambda runs each time the template is instantiated, so every row gets its own controls,
    /// and bindings resolve against that row's item.
    /// </summary>
    private static DataTemplate CreateArticleItemTemplate() => new(() =>
    {
        var nameEntry = new Entry();
        // TwoWay writes the user's edits back to the item's Name.
        nameEntry.SetBinding(Entry.TextProperty,
            new Binding(nameof(ArticleItemViewModel.Name), BindingMode.TwoWay));
        nameEntry.SetBinding(Entry.TextColorProperty, nameof(ArticleItemViewModel.TextColor));

        var valueEntry = new Entry();
        valueEntry.SetBinding(Entry.TextProperty,
            new Binding(nameof(ArticleItemViewModel.Value), BindingMode.TwoWay));
        valueEntry.SetBinding(Entry.TextColorProperty, nameof(ArticleItemViewModel.TextColor));

        var unitEntry = new Entry();
        unitEntry.SetBinding(Entry.TextProperty,
            new Binding(nameof(ArticleItemViewModel.ArticleUnit), BindingMode.TwoWay));
        unitEntry.SetBinding(Entry.TextColorProperty, nameof(ArticleItemViewModel.TextColor));

        // The name column takes the leftover width, while value and unit size to their content.
        var grid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        grid.SetBinding(SemanticProperties.DescriptionProperty,
            nameof(ArticleItemViewModel.AgreementExpandedAccessibility));
        // The indices 0, 1 and 2 match the order of the column definitions above.
        grid.Add(nameEntry, 0);
        grid.Add(valueEntry, 1);
        grid.Add(unitEntry, 2);
        return grid;
    });
}
