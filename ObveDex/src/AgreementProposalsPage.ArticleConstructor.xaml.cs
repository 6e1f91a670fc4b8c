/*
 * Builds the row template for a Xamarin.Forms list of articles: each row shows the item's name on
 * the left and its right-aligned value on the right, both in the item's text color. The
 * constructor only loads the page's compiled XAML.
 */
using ObveDex.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgreementProposalsPage : ContentPage
    {
        public AgreementProposalsPage()
        {
            InitializeComponent();
        }

        private static DataTemplate CreateArticleItemTemplate()
        {
            // The factory lambda runs once per row created, so each row gets its own grid and
            // labels, bound to that row's ArticleItemViewModel context.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Padding = new Thickness(10, 0, 10, -4)
                };
                // Star widths split the space 65:35; a 300-wide row minus 20 padding gives 182 and
                // 98.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35, GridUnitType.Star) });

                var nameLabel = new Label
                {
                    FontSize = 14
                };
                Grid.SetColumn(nameLabel, 0);
                nameLabel.SetBinding(Label.TextProperty, nameof(ArticleItemViewModel.Name));
                nameLabel.SetBinding(Label.TextColorProperty, nameof(ArticleItemViewModel.TextColor));
                grid.Children.Add(nameLabel);

                var valueLabel = new Label
                {
                    FontSize = 14,
                    HorizontalTextAlignment = TextAlignment.End
                };
                Grid.SetColumn(valueLabel, 1);
                valueLabel.SetBinding(Label.TextProperty, nameof(ArticleItemViewModel.Value));
                // Both labels bind the same TextColor, so the name and value change color
                // together.
                valueLabel.SetBinding(Label.TextColorProperty, nameof(ArticleItemViewModel.TextColor));
                grid.Children.Add(valueLabel);

                return grid;
            });
        }
    }
}
