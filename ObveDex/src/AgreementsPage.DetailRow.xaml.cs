/*
 * Builds a two-column row in code that shows a name on the left and a right-aligned value, with
 * text, font, margin and color taken from the binding context.
 */
using Xamarin.Forms;

namespace ObveDex
{
	public partial class AgreementsPage
	{
		private static View CreateAgreementDetailRow()
		{
			Grid grid = new Grid();
			// Default column definitions are star-sized, so the name and value split the row width
			// equally.
			grid.ColumnDefinitions.Add(new ColumnDefinition());
			grid.ColumnDefinitions.Add(new ColumnDefinition());

			Label nameLabel = new Label();
			nameLabel.SetBinding(View.MarginProperty, "MarginBinding");
			nameLabel.SetBinding(Label.FontFamilyProperty, "NameFontFamily");
			nameLabel.FontSize = 14;
			nameLabel.SetBinding(Label.TextProperty, "Name");
			nameLabel.SetBinding(Label.TextColorProperty, "TextColor");
			grid.Children.Add(nameLabel);

			Label valueLabel = new Label();
			// Without this the value label would default to column 0 and overlap the name.
			Grid.SetColumn(valueLabel, 1);
			valueLabel.SetBinding(View.MarginProperty, "MarginBinding");
			valueLabel.SetBinding(Label.FontFamilyProperty, "ValueFontFamily");
			valueLabel.FontSize = 14;
			valueLabel.HorizontalTextAlignment = TextAlignment.End;
			valueLabel.SetBinding(Label.TextProperty, "Value");
			// Both labels bind the same margin and color paths, so one context property styles the
			// whole row.
			valueLabel.SetBinding(Label.TextColorProperty, "TextColor");
			grid.Children.Add(valueLabel);

			return grid;
		}
	}
}
