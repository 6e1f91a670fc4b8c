/*
 * Builds, in code, the visual card for one agreement. It is a three-row grid: a green header with
 * an icon and a title, a white list of articles, and a grey footer with the contract period and a
 * renew button. Nearly every binding is relative to the card's binding context, which is the
 * agreement item. The renew command is the exception: it comes from the page content's context.
 * Styling values are resolved through GetStaticResource, which checks page resources before
 * application resources.
 */
using Newtonsoft.Json;
using ObveDex.Controls;
using ObveDex.Core.ViewModels.Agreements;
using ObveDex.CustomHttpClient;
using ObveDex.Resources;
using ObveDex.Webservices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgreementsPage : ContentPage
    {
        public AgreementsPage()
        {
            InitializeComponent();            
        }

        private object LoadAgreementTemplate()
        {
            // Three Auto rows, each sized to its content: the header in row 0, the articles in row
            // 1 and the footer in row 2.
            var agreementGrid = new Grid { RowSpacing = 0 };
            agreementGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            agreementGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            agreementGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var headerGrid = new Grid { ColumnSpacing = 0 };
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // The (Color) casts on resource lookups require the key to exist, because unboxing the
            // null returned for a missing key throws. A missing font key only yields a null
            // FontFamily.
            var headerIconLabel = new Label
            {
                Padding = new Thickness(13, 10, 0, 0),
                BackgroundColor = (Color)GetStaticResource("HeaderGreenColor"),
                FontFamily = (string)GetStaticResource("FontAwesomeProSolid"),
                FontSize = 24
            };
            headerIconLabel.SetBinding(Label.TextProperty, "AgreementHeaderIcon");
            headerIconLabel.TextColor = Color.White;
            headerGrid.Children.Add(headerIconLabel);

            var titleLabel = new Label
            {
                Padding = new Thickness(10),
                BackgroundColor = (Color)GetStaticResource("HeaderGreenColor"),
                FontFamily = (string)GetStaticResource("GothamMediumFont"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            // Column 1 is Star, so the title fills whatever width the auto-sized icon column
            // leaves.
            Grid.SetColumn(titleLabel, 1);
            titleLabel.SetBinding(Label.TextProperty, "Title");
            titleLabel.TextColor = Color.White;
            titleLabel.VerticalTextAlignment = TextAlignment.Center;
            headerGrid.Children.Add(titleLabel);

            // The header grid has no row set, so it lands in row 0.
            agreementGrid.Children.Add(headerGrid);

            var articlesControl = new ItemsControl
            {
                Margin = new Thickness(13, 10),
                BackgroundColor = Color.White
            };
            Grid.SetRow(articlesControl, 1);
            articlesControl.SetBinding(ItemsControl.ItemsSourceProperty, "Articles");
            articlesControl.Spacing = 5;
            // Each article is rendered by a view built by LoadArticleTemplate through
            // DataTemplate's factory constructor.
            articlesControl.SetValue(ItemsControl.ItemTemplateProperty, new DataTemplate(LoadArticleTemplate));
            agreementGrid.Children.Add(articlesControl);

            var footerGrid = new Grid
            {
                Padding = new Thickness(13, 10),
                BackgroundColor = (Color)GetStaticResource("BackgroundGrey"),
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            // The footer is a 2×2 grid. The caption and the right-aligned period share row 0, and
            // the button spans both columns in row 1.
            Grid.SetRow(footerGrid, 2);
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            footerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            footerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var periodCaptionLabel = new Label
            {
                FontFamily = (string)GetStaticResource("GothamMediumFont"),
                FontSize = 14,
                Text = Strings.Gen_Contract_Period,
                TextColor = Color.Black
            };
            footerGrid.Children.Add(periodCaptionLabel);

            var periodLabel = new Label
            {
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.End
            };
            Grid.SetColumn(periodLabel, 1);
            periodLabel.SetBinding(Label.TextProperty, "Period");
            periodLabel.TextColor = Color.Black;
            footerGrid.Children.Add(periodLabel);

            var renewButton = new RoundedImageTextButton
            {
                Margin = new Thickness(0, 10, 0, 2)
            };
            Grid.SetRow(renewButton, 1);
            Grid.SetColumnSpan(renewButton, 2);
            // The command is read from MainContent's binding context rather than the card's, since
            // the card's context is the agreement. The "." binding passes that agreement as the
            // command parameter.
            renewButton.SetBinding(RoundedImageTextButton.ClickCommandProperty, new Binding("BindingContext.RenewAgreementClickCommand", source: MainContent));
            renewButton.SetBinding(RoundedImageTextButton.ClickCommandParameterProperty, ".");
            renewButton.HorizontalOptions = LayoutOptions.Fill;
            renewButton.SetValue(RoundedImageTextButton.IconProperty, GetStaticResource("AgreementIcon"));
            renewButton.IconFamily = (string)GetStaticResource("FontAwesomeProRegular");
            // The button collapses out of the footer whenever the agreement's CanRenewAgreement is
            // false.
            renewButton.SetBinding(IsVisibleProperty, "CanRenewAgreement");
            renewButton.SetValue(RoundedImageTextButton.TextProperty, Strings.Sign_Agreement_New);
            footerGrid.Children.Add(renewButton);

            agreementGrid.Children.Add(footerGrid);

            return agreementGrid;
        }

        /// <summary>
        /// Looks in the page's Resources first and falls back to the application's. It returns null
        /// when neither has the key, or when there is no current application.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
