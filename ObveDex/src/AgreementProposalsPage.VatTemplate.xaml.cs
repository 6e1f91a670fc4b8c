/*
 * Builds a row template for article items as a two-column grid, with the name on the left and the
 * VAT value right-aligned on the right. Both labels take their color from the item's TextColor,
 * and their bindings resolve against each row's own binding context.
 */
using ObveDex.Core.Contracts;
using ObveDex.Models;
using ObveDex.Resources;
using ObveDex.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
    public partial class AgreementProposalsPage : ContentPage
    {
        private static DataTemplate CreateArticleItemTemplate()
        {
            // The factory lambda runs once for each created row, so every row gets its own grid
            // and labels.
            return new DataTemplate(() =>
            {
                // The bottom padding of -6 shrinks each row's bottom edge, which tightens the
                // vertical spacing between rows.
                var grid = new Grid
                {
                    Padding = new Thickness(10, 0, 10, -6)
                };
                // Two Star columns split the row width evenly between name and VAT value.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var nameLabel = new Label
                {
                    FontSize = 14
                };
                nameLabel.SetBinding(Label.TextProperty, nameof(ArticleItemViewModel.Name));
                nameLabel.SetBinding(Label.TextColorProperty, nameof(ArticleItemViewModel.TextColor));
                grid.Children.Add(nameLabel);

                var vatLabel = new Label
                {
                    FontSize = 14,
                    HorizontalTextAlignment = TextAlignment.End
                };
                // Column 1 is the second column; nameLabel stays in the default column 0.
                Grid.SetColumn(vatLabel, 1);
                vatLabel.SetBinding(Label.TextProperty, nameof(ArticleItemViewModel.VatValue));
                vatLabel.SetBinding(Label.TextColorProperty, nameof(ArticleItemViewModel.TextColor));
                grid.Children.Add(vatLabel);

                return grid;
            });
        }
    }
}
