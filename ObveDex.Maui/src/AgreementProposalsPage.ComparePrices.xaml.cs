/*
 * Builds, in code, the item template for article rows in the agreement proposals page's price
 * comparison. Each item is a vertical stack of three labels whose bindings resolve against the
 * item's binding context, using paths named after ArticleItemViewModel members.
 */
namespace ObveDex.Maui;

using ViewModels;
using Views;
using ObveDex.Core;
using ObveDex.Core.Models.Service;

[XamlFilePath("Views\\Agreements\\AgreementProposalsPage.xaml")]
public partial class AgreementProposalsPage : ContentPageBase
{
    #region Properties

    /// <summary>
    /// Static, so every page shares one template; it keeps the factory method and builds a fresh
    /// label stack for each item it is applied to.
    /// </summary>
    public static DataTemplate ArticleItemTemplate { get; } = new DataTemplate(CreateArticleItemView);

    #endregion

    private static View CreateArticleItemView()
    {
        var nameLabel = new Label();
        nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(ArticleItemViewModel.Name), BindingMode.TwoWay));
        nameLabel.SetBinding(View.MarginProperty, new Binding(nameof(ArticleItemViewModel.MarginBinding)));
        nameLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(ArticleItemViewModel.TextColor)));
        // Screen readers announce this expanded description for the name label instead of its
        // visible text.
        nameLabel.SetBinding(SemanticProperties.DescriptionProperty, new Binding(nameof(ArticleItemViewModel.ComparePricesExpandedAccessibility)));

        var vatLabel = new Label();
        vatLabel.SetBinding(View.MarginProperty, new Binding(nameof(ArticleItemViewModel.MarginBinding)));
        vatLabel.SetBinding(Label.TextProperty, new Binding(nameof(ArticleItemViewModel.VatValue), BindingMode.TwoWay));
        vatLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(ArticleItemViewModel.TextColor)));

        var unitLabel = new Label();
        unitLabel.SetBinding(View.MarginProperty, new Binding(nameof(ArticleItemViewModel.MarginBinding)));
        unitLabel.SetBinding(Label.TextProperty, new Binding(nameof(ArticleItemViewModel.ArticleUnit), BindingMode.TwoWay));
        unitLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(ArticleItemViewModel.TextColor)));

        // Child order fixes the on-screen order: name first, then VAT value, then unit.
        return new VerticalStackLayout
        {
            Children = { nameLabel, vatLabel, unitLabel }
        };
    }
}
