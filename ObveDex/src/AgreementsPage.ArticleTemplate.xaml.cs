/*
 * Builds the row template for the agreements list, where each item becomes a two-column grid with
 * the name on the left, the right-aligned value on the right, and margin, fonts and colour taken
 * from the item.
 */
using ObveDex.Controls;
using Xamarin.Forms;

namespace ObveDex
{
    public partial class AgreementsPage
    {
        DataTemplate LoadDataTemplate()
        {
            // The factory runs once for each displayed item, so every row gets its own labels. A
            // path string that matches no property leaves that label's default.
            return new DataTemplate(() =>
            {
                var nameLabel = new Label { FontSize = 14 };
                nameLabel.SetBinding(View.MarginProperty, "MarginBinding");
                nameLabel.SetBinding(Label.FontFamilyProperty, "NameFontFamily");
                nameLabel.SetBinding(Label.TextProperty, "Name");
                nameLabel.SetBinding(Label.TextColorProperty, "TextColor");

                var valueLabel = new Label { FontSize = 14, HorizontalTextAlignment = TextAlignment.End };
                Grid.SetColumn(valueLabel, 1);
                valueLabel.SetBinding(View.MarginProperty, "MarginBinding");
                valueLabel.SetBinding(Label.FontFamilyProperty, "ValueFontFamily");
                valueLabel.SetBinding(Label.TextProperty, "Value");
                valueLabel.SetBinding(Label.TextColorProperty, "TextColor");

                // Equal star columns split the width evenly, e.g. 300 gives 150 each. The name
                // label stays in column 0 by default.
                var grid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                    },
                    Children =
                    {
                        nameLabel,
                        valueLabel
                    }
                };
                return grid;
            });
        }
    }
}
