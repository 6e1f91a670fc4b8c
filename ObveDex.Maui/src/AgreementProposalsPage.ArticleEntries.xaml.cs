/*
 * Builds each article row as three side-by-side text entries whose text, margin and color bind by
 * property name to the row's ArticleItemViewModel.
 */
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class AgreementProposalsPage : ContentPageBase
{
    private static DataTemplate CreateArticleRowTemplate()
    {
        // The factory lambda runs for every row the list creates, so each row gets its own three
        // Entry instances, and the name-based bindings resolve against that row's binding context.
        return new DataTemplate(() =>
        {
            var nameEntry = new Entry();
            nameEntry.SetBinding(Entry.TextProperty, nameof(ArticleItemViewModel.Name));
            nameEntry.SetBinding(View.MarginProperty, nameof(ArticleItemViewModel.MarginBinding));
            nameEntry.SetBinding(Entry.FontSizeProperty, nameof(ArticleItemViewModel.FontSize));
            nameEntry.SetBinding(Entry.TextColorProperty, nameof(ArticleItemViewModel.TextColor));
            // Only the name entry carries an accessibility description; the value and unit entries
            // have none.
            nameEntry.SetBinding(SemanticProperties.DescriptionProperty, nameof(ArticleItemViewModel.AgreementExpandedAccessibility));

            var valueEntry = new Entry();
            valueEntry.SetBinding(Entry.FontSizeProperty, nameof(ArticleItemViewModel.FontSize));
            valueEntry.SetBinding(View.MarginProperty, nameof(ArticleItemViewModel.MarginBinding));
            valueEntry.SetBinding(Entry.TextProperty, nameof(ArticleItemViewModel.Value));
            valueEntry.SetBinding(Entry.TextColorProperty, nameof(ArticleItemViewModel.TextColor));

            // Unlike the other two, the unit entry binds no font size, so it keeps the Entry
            // default.
            var unitEntry = new Entry();
            unitEntry.SetBinding(View.MarginProperty, nameof(ArticleItemViewModel.MarginBinding));
            unitEntry.SetBinding(Entry.TextProperty, nameof(ArticleItemViewModel.ArticleUnit));
            unitEntry.SetBinding(Entry.TextColorProperty, nameof(ArticleItemViewModel.TextColor));

            return new HorizontalStackLayout
            {
                Children =
                {
                    nameEntry,
                    valueEntry,
                    unitEntry
                }
            };
        });
    }
}
