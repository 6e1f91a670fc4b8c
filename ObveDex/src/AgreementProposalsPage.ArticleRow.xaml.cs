/*
 * Builds a reusable row template: each row is a two-column grid with the item's Name on the left
 * and its Value right-aligned on the right, both colored by the item's TextColor.
 */
using Xamarin.Forms;

namespace ObveDex {
    public partial class AgreementProposalsPage : ContentPage {
        private static DataTemplate LoadDataTemplate() {
            return new DataTemplate(() => {
                var grid = new Grid {
                    Padding = new Thickness(10, 0, 10, -4)
                };
                // Star widths split the row 65 to 35, so a 300-unit-wide row gives 195 units to
                // the name and 105 to the value.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35, GridUnitType.Star) });

                var nameLabel = new Label {
                    FontSize = 14
                };
                nameLabel.SetBinding(Label.TextProperty, "Name");
                nameLabel.SetBinding(Label.TextColorProperty, "TextColor");
                // With no column set, this label stays in column 0.
                grid.Children.Add(nameLabel);

                var valueLabel = new Label {
                    FontSize = 14,
                    HorizontalTextAlignment = TextAlignment.End
                };
                Grid.SetColumn(valueLabel, 1);
                // The binding paths are resolved by name against each row's item.
                valueLabel.SetBinding(Label.TextProperty, "Value");
                valueLabel.SetBinding(Label.TextColorProperty, "TextColor");
                grid.Children.Add(valueLabel);

                return grid;
            });
        }
    }
}
