/*
 * Code-behind for the agreements page. It builds the page from its XAML, switches the page to a
 * "Swiping" visual state while the bottom sheet is dragged, and looks up resources in the page
 * first and then in the application. It also builds an item template that shows a name, value and
 * unit in a grid, with an optional separator line below.
 */
using Maui.Skeleton;
using Microsoft.Maui.Controls.Shapes;
using ObveDex.Core.Authentication;
using ObveDex.Core;
using ObveDex.Core.Models;
using ObveDex.Core.Remote;
using ObveDex.Maui.ViewModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace ObveDex.Maui;
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class AgreementsPage
{
	#pragma warning disable CS0108
	/// <summary>
	/// Casts BindingContext on each read, so a binding context of another type throws
	/// InvalidCastException.
	/// </summary>
	public new AgreementsPageViewModel ViewModel => (AgreementsPageViewModel)BindingContext;
	#pragma warning restore CS0108

	public AgreementsPage()
	{
		InitializeComponent();
	}

	private void BottomSheet_OnSwipeChanged(object sender, PanUpdatedEventArgs e)
	{
		// Both Running and Completed updates select "Swiping"; Started and Canceled leave the
		// visual state unchanged.
		if (e.StatusType is GestureStatus.Running or GestureStatus.Completed)
			VisualStateManager.GoToState(this, "Swiping");
	}

	private object FindResource(string key)
	{
		// Page resources win over application resources with the same key; null is returned when
		// neither has it or there is no current application.
		if (Resources.TryGetValue(key, out var value))
			return value;
		return Application.Current?.Resources.TryGetValue(key, out value) == true ? value : null;
	}

	/// <summary>
	/// The factory runs for each realized item, so every row gets fresh views whose bindings
	/// resolve against that item.
	/// </summary>
	private DataTemplate CreateArticleItemTemplate() => new DataTemplate(() =>
	{
		var root = new StackLayout();

		var grid = new Grid
		{
			Padding = new Thickness(14, 0, 15, 0),
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Auto),
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Auto)
			}
		};

		var nameLabel = new Label
		{
			VerticalOptions = LayoutOptions.Center,
			HorizontalOptions = LayoutOptions.End
		};
		nameLabel.SetBinding(SemanticProperties.DescriptionProperty, "AgreementExpandedAccessibility");
		nameLabel.SetBinding(View.MarginProperty, "MarginBinding");
		nameLabel.SetBinding(Label.FontFamilyProperty, "NameFontFamily");
		nameLabel.SetBinding(Label.FontSizeProperty, "FontSize");
		nameLabel.SetBinding(Label.TextProperty, "Name");
		// A missing converter resource gives a null cast and a binding without conversion.
		nameLabel.SetBinding(Label.TextColorProperty, "TextColor", converter: (IValueConverter)FindResource("StringToColorConverter"));
		grid.Children.Add(nameLabel);

		// The negative left margin lets the value overlap into the name column.
		var valueLabel = new Label
		{
			FontFamily = "SKSansBlack",
			FontSize = 16,
			Margin = new Thickness(-16, 0, 0, 0),
			HorizontalTextAlignment = TextAlignment.End,
			VerticalOptions = LayoutOptions.End,
			HorizontalOptions = LayoutOptions.EndAndExpand
		};
		// Only the name label stays in the accessibility tree and carries the spoken description.
		AutomationProperties.SetIsInAccessibleTree(valueLabel, false);
		Grid.SetColumn(valueLabel, 1);
		valueLabel.SetBinding(Label.TextProperty, "Value");
		valueLabel.SetBinding(Label.TextColorProperty, "TextColor", converter: (IValueConverter)FindResource("StringToColorConverter"));
		grid.Children.Add(valueLabel);

		var unitLabel = new Label
		{
			VerticalOptions = LayoutOptions.Center,
			HorizontalTextAlignment = TextAlignment.End
		};
		AutomationProperties.SetIsInAccessibleTree(unitLabel, false);
		Grid.SetColumn(unitLabel, 2);
		unitLabel.SetBinding(View.MarginProperty, "MarginBinding");
		unitLabel.SetBinding(Label.FontFamilyProperty, "ValueFontFamily");
		unitLabel.SetBinding(Label.FontSizeProperty, "FontSize");
		unitLabel.SetBinding(Label.TextProperty, "ArticleUnit");
		unitLabel.SetBinding(Label.TextColorProperty, "TextColor", converter: (IValueConverter)FindResource("StringToColorConverter"));
		grid.Children.Add(unitLabel);

		root.Children.Add(grid);

		var line = new BoxView
		{
			Margin = new Thickness(16, 5, 16, 0),
			VerticalOptions = LayoutOptions.FillAndExpand,
			HeightRequest = 1
		};
		line.SetBinding(VisualElement.IsVisibleProperty, "ShowLine");
		// The default color is kept when the resource is absent or not a Color.
		if (FindResource("LineColor") is Color lineColor)
			line.Color = lineColor;
		root.Children.Add(line);

		return root;
	});
}
