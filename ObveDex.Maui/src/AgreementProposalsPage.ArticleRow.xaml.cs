/*
 * Builds, in code, the visual row that shows one article in the agreement proposals list: a
 * three-column grid with a name, a value and a unit label, each bound to properties of the row's
 * data item. LoadDataTemplate creates the grid and its bindings. FindResource supplies the shared
 * color converter those bindings use, looking first in parentValues and then in the application
 * resources.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace ObveDex.Maui;

public partial class AgreementProposalsPage : ObveDex.Maui.Views.ContentPageBase
{
	private sealed partial class ArticleRowTemplate
	{
		internal object LoadDataTemplate()
		{
			var grid = new Grid { Padding = new Thickness(10, 0, 10, -4) };
			// Columns are Auto, Star, Auto, so the name and unit take only the width they need and
			// the value fills whatever is left.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

			var nameLabel = new Label();
			Grid.SetColumn(nameLabel, 0);
			nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
			nameLabel.SetBinding(View.MarginProperty, new Binding("MarginBinding"));
			nameLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSize"));
			nameLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor", converter: (IValueConverter)FindResource("StringToColorConverter")));
			// Screen readers get only this description for the row, because the value and unit
			// labels are taken out of the accessibility tree below.
			nameLabel.SetBinding(SemanticProperties.DescriptionProperty, new Binding("AgreementExpandedAccessibility"));
			grid.Children.Add(nameLabel);

			var valueLabel = new Label();
			Grid.SetColumn(valueLabel, 1);
			valueLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSize"));
			valueLabel.SetBinding(View.MarginProperty, new Binding("MarginBinding"));
			valueLabel.FontFamily = "BelvoRioBlack";
			valueLabel.SetBinding(Label.TextProperty, new Binding("Value"));
			valueLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor", converter: (IValueConverter)FindResource("StringToColorConverter")));
			// With its end alignment, the value sits against the unit column rather than the name.
			valueLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
			valueLabel.HorizontalTextAlignment = TextAlignment.End;
			AutomationProperties.SetIsInAccessibleTree(valueLabel, false);
			grid.Children.Add(valueLabel);

			var unitLabel = new Label();
			Grid.SetColumn(unitLabel, 2);
			unitLabel.SetBinding(View.MarginProperty, new Binding("MarginBinding"));
			// The unit keeps a fixed size of 14, while the other two labels bind FontSize.
			unitLabel.FontSize = 14;
			unitLabel.HorizontalTextAlignment = TextAlignment.End;
			unitLabel.FontFamily = "BelvoRioRegular";
			AutomationProperties.SetIsInAccessibleTree(unitLabel, false);
			unitLabel.SetBinding(Label.TextProperty, new Binding("ArticleUnit"));
			unitLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor", converter: (IValueConverter)FindResource("StringToColorConverter")));
			grid.Children.Add(unitLabel);

			return grid;
		}

		private object FindResource(string key)
		{
			// Entries are checked in order, and the first VisualElement holding the key wins over
			// later ones and over the application resources.
			foreach (var parent in parentValues)
			{
				if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value))
					return value;
			}

			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
				return appValue;

			// A null result reaches the casts in LoadDataTemplate as a null converter.
			return null;
		}
	}
}
