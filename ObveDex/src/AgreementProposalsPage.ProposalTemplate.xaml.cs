/*
 * Builds, in code, the visual tree for one agreement proposal. The tree is an Expander whose
 * header shows the bound title and estimated monthly price. Its body lists the variable and
 * monthly costs with their article rows, the comparison prices, the contract period and a sign
 * button. Every call creates fresh elements, and all bindings without an explicit source resolve
 * against the BindingContext the expander passes down. Header colours and the arrow glyph follow
 * the expander's IsExpanded state through paired data triggers. The three nested item templates
 * receive the same root, and FindResource looks in root's resources before falling back to the
 * application's.
 */
using ObveDex.Resources;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace ObveDex {

    public partial class AgreementProposalsPage : ContentPage {

        private sealed partial class ProposalTemplate {

            /// <summary>
            /// Returns object so the method can serve as a DataTemplate factory delegate, the same
            /// way the nested templates below are wired. Each call builds an independent tree, and
            /// only root is shared between calls.
            /// </summary>
            internal object LoadDataTemplate() {
                // The expander is created first because the header's data triggers below use it as
                // their binding source for IsExpanded.
                var expander = new Expander { StyleId = "ExpanderPropopalDetails" };

                // Header: title with expand arrow and estimated monthly price
                var headerGrid = new Grid { ColumnSpacing = 0 };
                // The two star columns split the header width 60 to 40, so a 300-unit-wide header
                // gives 180 to the title block and 120 to the price label.
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) });
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });

                // The initial background matches the collapsed trigger's colour, so the header
                // looks the same before and after the trigger first applies.
                var titleLayout = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(16, 10, 10, 10),
                    BackgroundColor = (Color)FindResource("DarkPrimaryColor")
                };
                // One trigger per state: when open the title block turns AccentPink, matching the
                // price label beside it, and when closed it goes back to DarkPrimaryColor.
                var layoutExpandedTrigger = new DataTrigger(typeof(StackLayout)) {
                    Binding = new Binding("IsExpanded", source: expander),
                    Value = "True"
                };
                // The resource value is handed to the Setter uncast, unlike the initializer above,
                // which casts it to Color.
                layoutExpandedTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = FindResource("AccentPink") });
                titleLayout.Triggers.Add(layoutExpandedTrigger);
                var layoutCollapsedTrigger = new DataTrigger(typeof(StackLayout)) {
                    Binding = new Binding("IsExpanded", source: expander),
                    Value = "False"
                };
                layoutCollapsedTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = FindResource("DarkPrimaryColor") });
                titleLayout.Triggers.Add(layoutCollapsedTrigger);

                // No Text is assigned here; the arrow's glyph comes only from the two triggers
                // that follow, which pick one of two glyph strings by IsExpanded.
                var arrowLabel = new Label {
                    Margin = new Thickness(0, 1, 5, 0),
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = Color.White,
                    FontSize = 18,
                    FontFamily = (string)FindResource("FontAwesomeProSolid")
                };
                var arrowExpandedTrigger = new DataTrigger(typeof(Label)) {
                    Binding = new Binding("IsExpanded", source: expander),
                    Value = "True"
                };
                arrowExpandedTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "\uF078" });
                arrowLabel.Triggers.Add(arrowExpandedTrigger);
                var arrowCollapsedTrigger = new DataTrigger(typeof(Label)) {
                    Binding = new Binding("IsExpanded", source: expander),
                    Value = "False"
                };
                arrowCollapsedTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "\uF054" });
                arrowLabel.Triggers.Add(arrowCollapsedTrigger);
                titleLayout.Children.Add(arrowLabel);

                var titleLabel = new Label {
                    FontFamily = (string)FindResource("GothamMediumFont"),
                    FontSize = 16,
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = Color.White
                };
                // The path "Title" has no source, so it is read from whichever proposal object is
                // the inherited BindingContext.
                titleLabel.SetBinding(Label.TextProperty, "Title");
                titleLayout.Children.Add(titleLabel);
                // The title block is added without a column setting, so it sits in column 0.
                headerGrid.Children.Add(titleLayout);

                var monthlyPriceLabel = new Label {
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 14,
                    TextColor = Color.White,
                    Padding = new Thickness(8, 10, 12, 10),
                    FontFamily = (string)FindResource("GothamMediumFont"),
                    BackgroundColor = (Color)FindResource("AccentPink")
                };
                // Column 1 is the 40% column, placing the price to the right of the title block.
                Grid.SetColumn(monthlyPriceLabel, 1);
                monthlyPriceLabel.SetBinding(Label.TextProperty, "EstimatedMonthlyPrice");
                headerGrid.Children.Add(monthlyPriceLabel);
                expander.Header = headerGrid;

                // Content: proposal details
                var content = new StackLayout { Spacing = 0 };

                var descriptionLayout = new StackLayout {
                    Spacing = 0,
                    Padding = new Thickness(10, 10, 0, 0),
                    BackgroundColor = Color.White
                };
                var descriptionLabel = new Label();
                // The font size is set only on iOS and Android; other platforms keep the label's
                // default size.
                if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
                    descriptionLabel.FontSize = 14;
                descriptionLabel.SetBinding(Label.TextProperty, "Description");
                descriptionLabel.BackgroundColor = Color.White;
                descriptionLayout.Children.Add(descriptionLabel);
                content.Children.Add(descriptionLayout);

                var variableCostGrid = new Grid {
                    BackgroundColor = Color.White,
                    Padding = new Thickness(10, 15, 10, 0)
                };
                // The two equal star columns put the title on the left half, while the value,
                // aligned to End, sits flush right on the other half.
                variableCostGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                variableCostGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                var variableCostTitle = new Label {
                    Text = Strings.Price_Kwh,
                    FontSize = 14,
                    TextColor = Color.Black,
                    FontFamily = (string)FindResource("GothamMediumFont")
                };
                variableCostGrid.Children.Add(variableCostTitle);
                var variableCostValue = new Label { FontSize = 14 };
                Grid.SetColumn(variableCostValue, 1);
                variableCostValue.SetBinding(Label.TextProperty, "VariableCost");
                variableCostValue.TextColor = Color.Black;
                variableCostValue.HorizontalTextAlignment = TextAlignment.End;
                variableCostValue.FontFamily = (string)FindResource("GothamMediumFont");
                variableCostGrid.Children.Add(variableCostValue);
                content.Children.Add(variableCostGrid);

                var variableCostArticles = new StackLayout();
                // BindableLayout creates one child per element of the item's VariableCostArticles
                // collection, using the template set below. Each child's BindingContext becomes
                // that element.
                variableCostArticles.SetBinding(BindableLayout.ItemsSourceProperty, "VariableCostArticles");
                variableCostArticles.Margin = new Thickness(0);
                variableCostArticles.Padding = new Thickness(0, 0, 0, 16);
                variableCostArticles.BackgroundColor = Color.White;
                // The nested template receives the same root so its resource and element lookups
                // resolve the same way as this template's.
                var variableCostArticleTemplate = new VariableCostArticleTemplate { root = root };
                BindableLayout.SetItemTemplate(variableCostArticles, new DataTemplate(variableCostArticleTemplate.LoadDataTemplate));
                content.Children.Add(variableCostArticles);

                var monthlyCostGrid = new Grid {
                    BackgroundColor = Color.White,
                    Padding = new Thickness(10, 0, 10, 0)
                };
                // The Auto column sizes to the measured title text, and the star column takes
                // whatever width remains for the right-aligned value.
                monthlyCostGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                monthlyCostGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                var monthlyCostTitle = new Label {
                    Text = Strings.Monthly_Pay,
                    FontSize = 14,
                    TextColor = Color.Black,
                    FontFamily = (string)FindResource("GothamMediumFont")
                };
                monthlyCostGrid.Children.Add(monthlyCostTitle);
                var monthlyCostValue = new Label { FontSize = 14 };
                Grid.SetColumn(monthlyCostValue, 1);
                monthlyCostValue.SetBinding(Label.TextProperty, "MonthlyCost");
                monthlyCostValue.TextColor = Color.Black;
                monthlyCostValue.HorizontalTextAlignment = TextAlignment.End;
                monthlyCostValue.FontFamily = (string)FindResource("GothamMediumFont");
                monthlyCostGrid.Children.Add(monthlyCostValue);
                content.Children.Add(monthlyCostGrid);

                var monthlyCostArticles = new StackLayout();
                // This is built the same way as the variable-cost article list but is bound to
                // MonthlyCostArticles and uses its own item template.
                monthlyCostArticles.SetBinding(BindableLayout.ItemsSourceProperty, "MonthlyCostArticles");
                monthlyCostArticles.Margin = new Thickness(0);
                monthlyCostArticles.Padding = new Thickness(0, 0, 0, 16);
                monthlyCostArticles.BackgroundColor = Color.White;
                var monthlyCostArticleTemplate = new MonthlyCostArticleTemplate { root = root };
                BindableLayout.SetItemTemplate(monthlyCostArticles, new DataTemplate(monthlyCostArticleTemplate.LoadDataTemplate));
                content.Children.Add(monthlyCostArticles);

                var comparePriceTitle = new Label {
                    Padding = new Thickness(10, 0, 0, 0),
                    Text = Strings.Compare_Price,
                    FontSize = 14,
                    BackgroundColor = Color.White,
                    FontFamily = (string)FindResource("GothamMediumFont")
                };
                content.Children.Add(comparePriceTitle);

                var comparePrices = new StackLayout();
                // ComparePrices is expanded row by row in the same way through
                // ComparePriceTemplate.
                comparePrices.SetBinding(BindableLayout.ItemsSourceProperty, "ComparePrices");
                comparePrices.Margin = new Thickness(0, 0, 0, 0);
                comparePrices.Padding = new Thickness(0, 0, 0, 15);
                comparePrices.BackgroundColor = Color.White;
                var comparePriceTemplate = new ComparePriceTemplate { root = root };
                BindableLayout.SetItemTemplate(comparePrices, new DataTemplate(comparePriceTemplate.LoadDataTemplate));
                content.Children.Add(comparePrices);

                // Contract period and sign button
                var contractLayout = new StackLayout {
                    Spacing = 10,
                    Padding = new Thickness(10)
                };
                // ColumnDefinitions without a width default to star, so the title and value halves
                // get equal shares.
                var periodGrid = new Grid();
                periodGrid.ColumnDefinitions.Add(new ColumnDefinition());
                periodGrid.ColumnDefinitions.Add(new ColumnDefinition());
                var periodTitle = new Label {
                    Text = Strings.Gen_Contract_Period,
                    TextColor = Color.Black,
                    FontSize = 14,
                    FontFamily = (string)FindResource("GothamMediumFont"),
                    VerticalOptions = LayoutOptions.Center
                };
                periodGrid.Children.Add(periodTitle);
                var periodValue = new Label {
                    FontSize = 14,
                    TextColor = Color.Black
                };
                Grid.SetColumn(periodValue, 1);
                Grid.SetColumnSpan(periodValue, 2);
                periodValue.SetBinding(Label.TextProperty, "PeriodLength");
                periodValue.HorizontalTextAlignment = TextAlignment.End;
                periodGrid.Children.Add(periodValue);
                contractLayout.Children.Add(periodGrid);

                var signFrame = new Frame {
                    Padding = new Thickness(12),
                    HasShadow = false,
                    HorizontalOptions = LayoutOptions.Fill,
                    BackgroundColor = Color.White,
                    BorderColor = (Color)FindResource("PrimaryColor")
                };
                // The rounded corner radius is applied only on iOS and Android, matching the
                // platform check used for the description font.
                if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
                    signFrame.CornerRadius = 22;
                var signTap = new TapGestureRecognizer();
                // The command is not read from the proposal itself. The binding's source is the
                // element root finds by the name "MainProposalRoot", and the path goes through
                // that element's BindingContext to RenewAgreementCommand.
                signTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.RenewAgreementCommand", source: root.FindByName<object>("MainProposalRoot")));
                // The path "." passes the whole bound proposal object as the command parameter, so
                // the command knows which proposal was tapped.
                signTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                // The tap recognizer sits on the frame, so a tap anywhere inside the bordered
                // area, icon or text, triggers the command.
                signFrame.GestureRecognizers.Add(signTap);

                var signLayout = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                // The icon text and colour both come from resources, so the glyph can be changed
                // by resource key without touching this code.
                var signIcon = new Label {
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 19,
                    Text = (string)FindResource("AgreementIcon"),
                    FontFamily = (string)FindResource("FontAwesomeProRegular"),
                    TextColor = (Color)FindResource("Accent")
                };
                signLayout.Children.Add(signIcon);
                var signLabel = new Label {
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 16,
                    Text = Strings.Gen_Sign_Contract,
                    FontFamily = (string)FindResource("GothamMediumFont"),
                    TextColor = (Color)FindResource("Accent")
                };
                signLayout.Children.Add(signLabel);
                signFrame.Content = signLayout;
                contractLayout.Children.Add(signFrame);
                content.Children.Add(contractLayout);

                // The content is attached last, after every row has been added; the expander shows
                // or hides this whole stack as one unit.
                expander.Content = content;
                return expander;
            }

            /// <summary>
            /// Looks in root's own Resources first, skipping that step when the dictionary is null,
            /// then reads Application.Current.Resources by indexer with no check. A key missing
            /// from both dictionaries is not replaced by a default here. Callers cast the result to
            /// Color or string, so a value of the wrong type fails at the cast.
            /// </summary>
            private object FindResource(string key) {
                if (root.Resources != null && root.Resources.TryGetValue(key, out var value))
                    return value;
                return Application.Current.Resources[key];
            }
        }
    }
}
