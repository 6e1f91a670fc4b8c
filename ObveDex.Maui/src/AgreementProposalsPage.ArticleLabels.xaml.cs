/*
 * Builds the item template for the article list, in which each item becomes a horizontal row of
 * three labels showing an article's name, value and unit. Text, margin and colour come from bound
 * properties of the item's view model.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;
using ObveDex.Core.Extensions;
using ObveDex.Core.Models.Packages;

namespace ObveDex.Maui;

public partial class AgreementProposalsPage : ObveDex.Maui.Views.ContentPageBase
{
    private static DataTemplate CreateArticleItemTemplate()
    {
        // The factory runs each time template content is created, so every row gets its own
        // labels. Bindings resolve against the BindingContext the host list assigns, which is
        // expected to be an ArticleItemViewModel.
        return new DataTemplate(() =>
        {
            var nameLabel = new Label();
            // The nameof paths are plain property-name strings, so renaming a view model property
            // keeps them in step.
            nameLabel.SetBinding(Label.TextProperty, nameof(ArticleItemViewModel.Name));
            nameLabel.SetBinding(View.MarginProperty, nameof(ArticleItemViewModel.MarginBinding));
            nameLabel.SetBinding(Label.FontSizeProperty, nameof(ArticleItemViewModel.FontSize));
            nameLabel.SetBinding(Label.TextColorProperty, nameof(ArticleItemViewModel.TextColor));
            // Only the name label carries a screen-reader description.
            nameLabel.SetBinding(SemanticProperties.DescriptionProperty, nameof(ArticleItemViewModel.AgreementExpandedAccessibility));

            var valueLabel = new Label();
            valueLabel.SetBinding(View.MarginProperty, nameof(ArticleItemViewModel.MarginBinding));
            valueLabel.SetBinding(Label.FontSizeProperty, nameof(ArticleItemViewModel.FontSize));
            valueLabel.SetBinding(Label.TextProperty, nameof(ArticleItemViewModel.Value));
            valueLabel.SetBinding(Label.TextColorProperty, nameof(ArticleItemViewModel.TextColor));

            var unitLabel = new Label();
            unitLabel.SetBinding(View.MarginProperty, nameof(ArticleItemViewModel.MarginBinding));
            unitLabel.SetBinding(Label.TextProperty, nameof(ArticleItemViewModel.ArticleUnit));
            unitLabel.SetBinding(Label.TextColorProperty, nameof(ArticleItemViewModel.TextColor));

            // Children are laid out left to right in the order they were added: name, value, unit.
            return new HorizontalStackLayout
            {
                Children = { nameLabel, valueLabel, unitLabel }
            };
        });
    }
}
