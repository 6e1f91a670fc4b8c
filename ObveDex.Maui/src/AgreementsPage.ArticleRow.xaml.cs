/*
 * Builds in code the visual tree for one article row. A padded three-column grid shows the item's
 * name, value and unit, and a one-unit-high separator line follows it. Both sit in a vertical
 * StackLayout that is returned as the template content. Most of the appearance comes from bindings
 * on the row's item. The converter and the line color are resolved by key through FindResource.
 */
namespace ObveDex.Maui;

public partial class AgreementsPage
{
	private sealed partial class AgreementTemplates
	{
		internal sealed partial class ArticleRowTemplate
		{
			/// <summary>
			/// Each call creates a fresh set of views, so every row gets its own instances. The
			/// Auto/Star/Auto column widths size the name and unit to their text and give the value
			/// column the remaining width.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var column = new Microsoft.Maui.Controls.ColumnDefinition();
				var column1 = new Microsoft.Maui.Controls.ColumnDefinition();
				var column2 = new Microsoft.Maui.Controls.ColumnDefinition();
				var Label = new Microsoft.Maui.Controls.Label();
				var Label1 = new Microsoft.Maui.Controls.Label();
				var Label2 = new Microsoft.Maui.Controls.Label();
				var view = new Microsoft.Maui.Controls.Grid();
				var BoxView = new Microsoft.Maui.Controls.BoxView();
				var StackLayout = new Microsoft.Maui.Controls.StackLayout();
				view.SetValue(Microsoft.Maui.Controls.Layout.PaddingProperty, new Microsoft.Maui.Thickness(16, 0, 16, 0));
				column.SetValue(Microsoft.Maui.Controls.ColumnDefinition.WidthProperty, Microsoft.Maui.GridLength.Auto);
				view.ColumnDefinitions.Add(column);
				column1.SetValue(Microsoft.Maui.Controls.ColumnDefinition.WidthProperty, Microsoft.Maui.GridLength.Star);
				view.ColumnDefinitions.Add(column1);
				column2.SetValue(Microsoft.Maui.Controls.ColumnDefinition.WidthProperty, Microsoft.Maui.GridLength.Auto);
				view.ColumnDefinitions.Add(column2);
				// Label stays in column 0 by default because no Grid.Column is set. It is the only
				// label left in the accessibility tree and carries the bound accessible
				// description; the value and unit labels are excluded below.
				Label.SetBinding(Microsoft.Maui.Controls.SemanticProperties.DescriptionProperty, new Microsoft.Maui.Controls.Binding("AgreementExpandedAccessibility"));
				Label.SetBinding(Microsoft.Maui.Controls.View.MarginProperty, new Microsoft.Maui.Controls.Binding("MarginBinding"));
				Label.SetBinding(Microsoft.Maui.Controls.Label.FontFamilyProperty, new Microsoft.Maui.Controls.Binding("NameFontFamily"));
				Label.SetBinding(Microsoft.Maui.Controls.Label.FontSizeProperty, new Microsoft.Maui.Controls.Binding("FontSize"));
				Label.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, new Microsoft.Maui.Controls.Binding("Name"));
				// The converter is looked up again for each label. A resource under this key that
				// is not an IValueConverter makes the cast throw InvalidCastException.
				var provideValue = FindResource("StringToColorConverter");
				Label.SetBinding(Microsoft.Maui.Controls.Label.TextColorProperty, new Microsoft.Maui.Controls.Binding("TextColor", converter: (Microsoft.Maui.Controls.IValueConverter)provideValue));
				view.Children.Add(Label);
				Label1.SetValue(Microsoft.Maui.Controls.AutomationProperties.IsInAccessibleTreeProperty, (bool?)false);
				Label1.SetValue(Microsoft.Maui.Controls.Grid.ColumnProperty, 1);
				Label1.SetBinding(Microsoft.Maui.Controls.View.MarginProperty, new Microsoft.Maui.Controls.Binding("MarginBinding"));
				// Unlike the other two labels, the value label uses a fixed font family and size
				// 16 instead of bindings, and it aligns its text to the end of its column.
				Label1.SetValue(Microsoft.Maui.Controls.Label.FontFamilyProperty, "SKSansBlack");
				Label1.SetValue(Microsoft.Maui.Controls.Label.FontSizeProperty, 16.0);
				Label1.SetValue(Microsoft.Maui.Controls.Label.HorizontalTextAlignmentProperty, Microsoft.Maui.TextAlignment.End);
				Label1.SetValue(Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.EndAndExpand);
				Label1.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, new Microsoft.Maui.Controls.Binding("Value"));
				var provideValue1 = FindResource("StringToColorConverter");
				Label1.SetBinding(Microsoft.Maui.Controls.Label.TextColorProperty, new Microsoft.Maui.Controls.Binding("TextColor", converter: (Microsoft.Maui.Controls.IValueConverter)provideValue1));
				view.Children.Add(Label1);
				Label2.SetValue(Microsoft.Maui.Controls.AutomationProperties.IsInAccessibleTreeProperty, (bool?)false);
				Label2.SetValue(Microsoft.Maui.Controls.Grid.ColumnProperty, 2);
				Label2.SetBinding(Microsoft.Maui.Controls.View.MarginProperty, new Microsoft.Maui.Controls.Binding("MarginBinding"));
				Label2.SetBinding(Microsoft.Maui.Controls.Label.FontFamilyProperty, new Microsoft.Maui.Controls.Binding("ValueFontFamily"));
				Label2.SetBinding(Microsoft.Maui.Controls.Label.FontSizeProperty, new Microsoft.Maui.Controls.Binding("FontSize"));
				Label2.SetValue(Microsoft.Maui.Controls.Label.HorizontalTextAlignmentProperty, Microsoft.Maui.TextAlignment.End);
				Label2.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, new Microsoft.Maui.Controls.Binding("ArticleUnit"));
				var provideValue2 = FindResource("StringToColorConverter");
				Label2.SetBinding(Microsoft.Maui.Controls.Label.TextColorProperty, new Microsoft.Maui.Controls.Binding("TextColor", converter: (Microsoft.Maui.Controls.IValueConverter)provideValue2));
				view.Children.Add(Label2);
				StackLayout.Children.Add(view);
				// The separator shows or hides per item through ShowLine. HeightRequest 1.0 draws
				// it as a thin line, inset 16 from each side.
				BoxView.SetBinding(Microsoft.Maui.Controls.VisualElement.IsVisibleProperty, new Microsoft.Maui.Controls.Binding("ShowLine"));
				BoxView.SetValue(Microsoft.Maui.Controls.View.MarginProperty, new Microsoft.Maui.Thickness(16, 5, 16, 0));
				BoxView.SetValue(Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.FillAndExpand);
				BoxView.SetValue(Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 1.0);
				var provideValue3 = FindResource("LineColor");
				// The cast throws if the LineColor resource is not a Color.
				BoxView.Color = (Microsoft.Maui.Graphics.Color)provideValue3;
				StackLayout.Children.Add(BoxView);
				return StackLayout;
			}

			/// <summary>
			/// Searches each entry of parentValues in order, then the application's resources. The
			/// first dictionary holding the key wins, so a parent resource shadows an application
			/// resource with the same key. Providers whose dictionary has not been created are
			/// skipped without being asked. If no source has the key, a KeyNotFoundException naming
			/// it is thrown rather than returning null.
			/// </summary>
			private object FindResource(string key)
			{
				// A null parentValues goes straight to the application lookup.
				if (parentValues != null)
				{
					foreach (var parent in parentValues)
					{
						if (parent is Microsoft.Maui.Controls.IResourcesProvider provider
							&& provider.IsResourcesCreated
							&& provider.Resources.TryGetValue(key, out var resource))
						{
							return resource;
						}
					}
				}

				// Application.Current can be null outside a running app; in that case only the
				// parent search can succeed.
				var application = Microsoft.Maui.Controls.Application.Current;
				if (application != null && application.Resources.TryGetValue(key, out var appResource))
				{
					return appResource;
				}

				throw new System.Collections.Generic.KeyNotFoundException($"StaticResource not found for key {key}");
			}
		}
	}
}
