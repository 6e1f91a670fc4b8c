/*
 * Builds, in code, the view for one article item on the agreement proposals page: a three-column
 * grid whose name, value and unit labels bind by path to ArticleItemViewModel properties of the
 * binding context. All three labels get their text color through one converter, looked up by key
 * first in the page's resources and then in the application's.
 */
namespace ObveDex.Maui;

using CommunityToolkit.Maui.Layouts;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObveDex.Core;
using ObveDex.Core.ApplicationStates;
using ObveDex.Core.Exceptions;
using ObveDex.Maui.Animations;
using ObveDex.Maui.Controls;
using ObveDex.Maui.Exceptions;
using ObveDex.Maui.Resources;
using ObveDex.Maui.Services;
using ObveDex.Maui.Services.DataSource;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;
using Syncfusion.Maui.TabView;

[XamlFilePath("Views\\Agreements\\AgreementProposalsPage.xaml")]
public partial class AgreementProposalsPage : ContentPageBase
{
    private View CreateArticleItemView()
    {
        // The converter is looked up once and shared by all three text-color bindings; if the key
        // is not found, null is passed and those bindings carry no converter.
        var textColorConverter = FindValueConverter("StringToColorConverter");

        // Name and unit columns size to their content, and the star value column takes the
        // remaining width.
        var grid = new Grid
        {
            BackgroundColor = Colors.White,
            Padding = new Thickness(10, 0, 10, 0),
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Auto },
            },
        };

        var nameLabel = new Label();
        nameLabel.SetBinding(Label.TextProperty, nameof(ArticleItemViewModel.Name));
        nameLabel.SetBinding(View.MarginProperty, nameof(ArticleItemViewModel.MarginBinding));
        nameLabel.SetBinding(Label.FontSizeProperty, nameof(ArticleItemViewModel.FontSize));
        nameLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(ArticleItemViewModel.TextColor), converter: textColorConverter));
        // This description is the only accessible text in the grid, because the value and unit
        // labels are removed from the accessibility tree below.
        nameLabel.SetBinding(SemanticProperties.DescriptionProperty, nameof(ArticleItemViewModel.AgreementExpandedAccessibility));
        grid.Children.Add(nameLabel);

        var valueLabel = new Label
        {
            FontFamily = "SKSansBlack",
            HorizontalOptions = LayoutOptions.EndAndExpand,
            HorizontalTextAlignment = TextAlignment.End,
        };
        // The name label never gets a column set, so it stays in column 0.
        Grid.SetColumn(valueLabel, 1);
        valueLabel.SetBinding(View.MarginProperty, nameof(ArticleItemViewModel.MarginBinding));
        valueLabel.SetBinding(Label.FontSizeProperty, nameof(ArticleItemViewModel.FontSize));
        valueLabel.SetBinding(Label.TextProperty, nameof(ArticleItemViewModel.Value));
        valueLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(ArticleItemViewModel.TextColor), converter: textColorConverter));
        valueLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, false);
        grid.Children.Add(valueLabel);

        // Unlike the other two labels, this one has a fixed font size of 14 and no FontSize
        // binding.
        var unitLabel = new Label
        {
            BackgroundColor = Colors.White,
            VerticalOptions = LayoutOptions.Center,
            FontSize = 14,
            HorizontalTextAlignment = TextAlignment.End,
            FontFamily = "SKSansRegular",
        };
        Grid.SetColumn(unitLabel, 2);
        unitLabel.SetBinding(View.MarginProperty, nameof(ArticleItemViewModel.MarginBinding));
        unitLabel.SetBinding(Label.TextProperty, nameof(ArticleItemViewModel.ArticleUnit));
        unitLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, false);
        unitLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(ArticleItemViewModel.TextColor), converter: textColorConverter));
        grid.Children.Add(unitLabel);

        return grid;
    }

    /// <summary>
    /// Page resources are searched first, so a page entry overrides an application entry with the
    /// same key. A page entry that is not an IValueConverter yields null with no fallback to the
    /// application.
    /// </summary>
    private IValueConverter FindValueConverter(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value as IValueConverter;
        }

        // When Application.Current is null, the comparison with true is false and the method
        // returns null.
        if (Application.Current?.Resources.TryGetValue(key, out value) == true)
        {
            return value as IValueConverter;
        }

        return null;
    }
}
