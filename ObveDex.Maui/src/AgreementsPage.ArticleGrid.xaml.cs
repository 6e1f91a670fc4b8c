/*
 * Builds the item template for the article list on the agreements page. Each item is a grid with a
 * name, value and unit label in one row and an optional separator line in the row below. Every
 * property is bound by name to `ArticleItemViewModel`, and the paths resolve against each item's
 * binding context when the template is applied.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using ObveDex.Core.DTO;
using ObveDex.Maui.ExtensionMethods;
using ObveDex.Maui.Services;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui
{
    [XamlFilePath("Views\\Agreements\\AgreementsPage.xaml")]
    public partial class AgreementsPage : ContentPageBase
    {
        /// <summary>
        /// The factory lambda runs once per materialised item, so every row gets its own grid,
        /// labels and line.
        /// </summary>
        private static DataTemplate CreateArticleItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // The first column uses Star and takes the remaining width, so the name absorbs
                // extra space. The value and unit columns use Auto and size to their text.
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };
                // The description is set on the whole grid, so the row can be announced as one
                // unit.
                grid.SetBinding(SemanticProperties.DescriptionProperty, nameof(ArticleItemViewModel.AgreementExpandedAccessibility));

                var nameLabel = new Label();
                // The name and unit labels share margin, size and colour bindings. The value label
                // binds only text and colour and keeps the default font.
                nameLabel.SetBinding(View.MarginProperty, nameof(ArticleItemViewModel.MarginBinding));
                nameLabel.SetBinding(Label.FontFamilyProperty, nameof(ArticleItemViewModel.NameFontFamily));
                nameLabel.SetBinding(Label.FontSizeProperty, nameof(ArticleItemViewModel.FontSize));
                nameLabel.SetBinding(Label.TextProperty, nameof(ArticleItemViewModel.Name));
                nameLabel.SetBinding(Label.TextColorProperty, nameof(ArticleItemViewModel.TextColor));
                // No row is set, so the label stays in row 0.
                Grid.SetColumn(nameLabel, 0);

                var valueLabel = new Label();
                valueLabel.SetBinding(Label.TextProperty, nameof(ArticleItemViewModel.Value));
                valueLabel.SetBinding(Label.TextColorProperty, nameof(ArticleItemViewModel.TextColor));
                Grid.SetColumn(valueLabel, 1);

                var unitLabel = new Label();
                unitLabel.SetBinding(View.MarginProperty, nameof(ArticleItemViewModel.MarginBinding));
                unitLabel.SetBinding(Label.FontFamilyProperty, nameof(ArticleItemViewModel.ValueFontFamily));
                unitLabel.SetBinding(Label.FontSizeProperty, nameof(ArticleItemViewModel.FontSize));
                unitLabel.SetBinding(Label.TextProperty, nameof(ArticleItemViewModel.ArticleUnit));
                unitLabel.SetBinding(Label.TextColorProperty, nameof(ArticleItemViewModel.TextColor));
                Grid.SetColumn(unitLabel, 2);

                // The separator sits in row 1 and spans all three columns, and `ShowLine` decides
                // whether it is shown for each item.
                var line = new BoxView { HeightRequest = 1 };
                line.SetBinding(VisualElement.IsVisibleProperty, nameof(ArticleItemViewModel.ShowLine));
                Grid.SetRow(line, 1);
                Grid.SetColumnSpan(line, 3);

                grid.Children.Add(nameLabel);
                grid.Children.Add(valueLabel);
                grid.Children.Add(unitLabel);
                grid.Children.Add(line);

                return grid;
            });
        }
    }
}
