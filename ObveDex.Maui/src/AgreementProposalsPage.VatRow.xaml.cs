/*
 * Builds one row of the VAT row template in code: a three-column grid whose labels show the item's
 * Name, VatValue and ArticleUnit. All three labels bind MarginBinding and turn TextColor into a
 * color through StringToColorConverter, and the name and value labels also bind FontSize.
 * FindStaticResource supplies that converter by searching parentValues first and the application's
 * resources after.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace ObveDex.Maui;

// Class: AgreementProposalsPage
// Base Class: ContentPageBase (ObveDex.Maui.Views)
public partial class AgreementProposalsPage : ObveDex.Maui.Views.ContentPageBase
{
    private sealed partial class VatRowTemplate
    {
        internal object LoadDataTemplate()
        {
            Grid grid = new Grid();
            grid.Padding = new Thickness(10, 0, 10, -6);
            // Auto, Star, Auto: name and unit take their natural width and the value column fills
            // what is left, so the value ends up beside the unit.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            Label nameLabel = new Label();
            nameLabel.SetBinding(Label.TextProperty, "Name");
            nameLabel.SetBinding(Label.FontSizeProperty, "FontSize");
            nameLabel.SetBinding(View.MarginProperty, "MarginBinding");
            // The resource must be an IValueConverter, or this cast throws when the row is built.
            nameLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor", converter: (IValueConverter)FindStaticResource("StringToColorConverter")));
            // Only the name label stays in the accessible tree, described by
            // AgreementExpandedAccessibility; the value and unit labels are hidden from screen
            // readers.
            nameLabel.SetBinding(SemanticProperties.DescriptionProperty, "AgreementExpandedAccessibility");
            grid.Children.Add(nameLabel);

            Label vatLabel = new Label();
            Grid.SetColumn(vatLabel, 1);
            vatLabel.SetBinding(Label.FontSizeProperty, "FontSize");
            vatLabel.SetBinding(View.MarginProperty, "MarginBinding");
            vatLabel.FontFamily = "SKSansBlack";
            vatLabel.SetBinding(Label.TextProperty, "VatValue");
            vatLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor", converter: (IValueConverter)FindStaticResource("StringToColorConverter")));
            vatLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
            vatLabel.HorizontalTextAlignment = TextAlignment.End;
            AutomationProperties.SetIsInAccessibleTree(vatLabel, false);
            grid.Children.Add(vatLabel);

            Label unitLabel = new Label();
            Grid.SetColumn(unitLabel, 2);
            unitLabel.SetBinding(View.MarginProperty, "MarginBinding");
            unitLabel.FontSize = 14;
            unitLabel.HorizontalTextAlignment = TextAlignment.End;
            unitLabel.FontFamily = "SKSansRegular";
            AutomationProperties.SetIsInAccessibleTree(unitLabel, false);
            unitLabel.SetBinding(Label.TextProperty, "ArticleUnit");
            unitLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor", converter: (IValueConverter)FindStaticResource("StringToColorConverter")));
            grid.Children.Add(unitLabel);

            return grid;
        }

        /// <summary>
        /// Returns the first match among the VisualElements in parentValues, skipping entries that
        /// are not VisualElements, then tries the application's resources.
        /// </summary>
        private object FindStaticResource(string key)
        {
            foreach (object parent in parentValues)
            {
                if (parent is VisualElement element && element.Resources.TryGetValue(key, out object value))
                    return value;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                return appValue;

            // A missing key fails when the template is built, since LoadDataTemplate looks the
            // converter up at once rather than when a binding runs.
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
