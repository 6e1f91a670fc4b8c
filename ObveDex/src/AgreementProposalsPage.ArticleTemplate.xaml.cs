/*
 * Builds the row template for articles on the agreement proposals page: a two-column grid showing
 * the item's name on the left and its value right-aligned, both colored by its TextColor.
 */
namespace ObveDex
{
	using ObveDex.ViewModels;
	using Xamarin.Forms;

	public partial class AgreementProposalsPage : ContentPage
	{
		private static DataTemplate CreateArticleTemplate()
		{
			// The factory runs for each created row, so every row gets its own controls bound to
			// that row's item.
			return new DataTemplate(() =>
			{
				Grid grid = new Grid
				{
					Padding = new Thickness(10.0, 0.0, 10.0, -4.0)
				};
				// Two star columns split the width equally.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

				Label nameLabel = new Label
				{
					FontSize = 14.0
				};
				nameLabel.SetBinding(Label.TextProperty, nameof(ArticleItemViewModel.Name));
				nameLabel.SetBinding(Label.TextColorProperty, nameof(ArticleItemViewModel.TextColor));
				grid.Children.Add(nameLabel);

				Label valueLabel = new Label
				{
					FontSize = 14.0,
					HorizontalTextAlignment = TextAlignment.End
				};
				// Column 1 is the right half; the name label stays in default column 0.
				Grid.SetColumn(valueLabel, 1);
				valueLabel.SetBinding(Label.TextProperty, nameof(ArticleItemViewModel.Value));
				valueLabel.SetBinding(Label.TextColorProperty, nameof(ArticleItemViewModel.TextColor));
				grid.Children.Add(valueLabel);

				return grid;
			});
		}
	}
}
