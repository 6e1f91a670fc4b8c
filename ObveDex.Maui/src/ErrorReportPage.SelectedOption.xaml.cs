/*
 * Builds, in code, the row that shows one chosen ErrorOption: the question on top, an icon and
 * wrapping title below, and a round remove button on the right spanning both rows. Page-level
 * state comes from the element named ErrorReportRoot, which FindReference finds through the name
 * scopes of parentValues; its view model supplies IsBusy and the remove command. FindResource
 * resolves converters and colours from the same parents before falling back to the application.
 */
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Maui;
using System.Text.Json;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace ObveDex.Maui;

public partial class ErrorReportPage : Views.ContentPageBase
{
	private sealed partial class SelectedOptionTemplate
	{
		internal object LoadDataTemplate()
		{
			// One grey is shared by the question, icon and title.
			var textColor = Color.FromRgb(111, 111, 112);
			var root = FindReference("ErrorReportRoot");

			var grid = new Grid
			{
				RowSpacing = 8,
				RowDefinitions =
				{
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
				},
				ColumnDefinitions =
				{
					new ColumnDefinition(GridLength.Star),
					new ColumnDefinition(GridLength.Auto),
				},
			};
			// The grid itself is left out of the accessibility tree while the question, icon and
			// button are added, so screen readers reach each part on its own.
			AutomationProperties.SetIsInAccessibleTree(grid, false);

			var questionLabel = new Label
			{
				TextColor = textColor,
				FontSize = 14,
				FontFamily = "SKSansBlack",
			};
			AutomationProperties.SetIsInAccessibleTree(questionLabel, true);
			// HelpText becomes the spoken hint for the question.
			questionLabel.SetBinding(SemanticProperties.HintProperty, new Binding(nameof(ErrorOption.HelpText)));
			questionLabel.SetBinding(Label.TextProperty, new Binding(nameof(ErrorOption.Question)));
			grid.Children.Add(questionLabel);

			var titleGrid = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition(GridLength.Auto),
					new ColumnDefinition(GridLength.Star),
				},
			};
			Grid.SetRow(titleGrid, 1);

			var iconLabel = new Label
			{
				FontSize = 18,
				TextColor = textColor,
				VerticalOptions = LayoutOptions.Start,
				FontFamily = "FontAwesome6Pro",
			};
			AutomationProperties.SetIsInAccessibleTree(iconLabel, true);
			iconLabel.SetBinding(Label.TextProperty, new Binding(nameof(ErrorOption.IconSource)));
			titleGrid.Children.Add(iconLabel);

			var titleStack = new StackLayout();
			Grid.SetColumn(titleStack, 1);

			var titleLabel = new Label
			{
				TextColor = textColor,
				FontSize = 14,
				Margin = new Thickness(5, 0, 0, 0),
				LineBreakMode = LineBreakMode.WordWrap,
				FontFamily = "SKSansBold",
			};
			titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(ErrorOption.Title)));
			titleStack.Children.Add(titleLabel);
			titleGrid.Children.Add(titleStack);
			grid.Children.Add(titleGrid);

			var removeContainer = new Grid
			{
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = 36,
				HeightRequest = 36,
			};
			Grid.SetColumn(removeContainer, 1);
			Grid.SetRowSpan(removeContainer, 2);
			// While the page's view model is busy the whole remove area is hidden, so an option
			// cannot be removed mid-operation.
			removeContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding(
				"BindingContext.IsBusy",
				converter: (IValueConverter)FindResource("InvertedBoolConverter"),
				source: root));

			var removeButton = new ImageButton
			{
				WidthRequest = 30,
				HeightRequest = 30,
				Padding = new Thickness(8),
				Margin = new Thickness(15, 0, 0, 0),
				BackgroundColor = (Color)FindResource("DarkPrimaryColor"),
				CornerRadius = 15,
				Source = new FontImageSource
				{
					Color = Colors.White,
					Glyph = "\uF00D",
					FontFamily = "FontAwesome6Pro",
				},
			};
			AutomationProperties.SetIsInAccessibleTree(removeButton, true);
			SemanticProperties.SetHint(removeButton, "Ångra senaste val");
			// The button is also hidden for options marked IsDisabled; it shows only when the page
			// is idle and the option is not disabled.
			removeButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(
				nameof(ErrorOption.IsDisabled),
				converter: (IValueConverter)FindResource("InvertedBoolConverter")));
			// The command comes from the page's view model, and the row's own ErrorOption is the
			// parameter through the "." binding.
			removeButton.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.RemoveErrorOptionCommand", source: root));
			removeButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
			removeContainer.Children.Add(removeButton);
			grid.Children.Add(removeContainer);

			return grid;
		}

		/// <summary>
		/// Returns the first match from the name scopes of the parents in order, or null when none
		/// registers the name.
		/// </summary>
		private object FindReference(string name)
		{
			foreach (var parent in parentValues)
			{
				if (parent is BindableObject bindable
					&& Microsoft.Maui.Controls.Internals.NameScope.GetNameScope(bindable)?.FindByName(name) is object found)
				{
					return found;
				}
			}
			return null;
		}

		private object FindResource(string key)
		{
			foreach (var parent in parentValues)
			{
				if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value))
				{
					return value;
				}
			}
			// Unlike the lookup in the parents, the application indexer throws
			// KeyNotFoundException when the key is absent.
			return Application.Current.Resources[key];
		}
	}
}
