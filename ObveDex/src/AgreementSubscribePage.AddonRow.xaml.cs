/*
 * Builds in code the view for one add-on row: a grid with a checkbox, a label with the product
 * name and price, and a round question-mark button. Each control binds to the row's own binding
 * context for its data and commands. The busy state is instead read from the BindingContext of
 * mainViewModel. The grid is returned as an object.
 */
using Xamarin.Forms;

namespace ObveDex
{
    public partial class AgreementSubscribePage : ContentPage
    {
        private object LoadAddonItemTemplate()
        {
            Grid g = new Grid
            {
                Padding = new Thickness(10, 4)
            };

            // All three columns are Auto, so each is only as wide as its content and the row takes
            // no extra width.
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            TapGestureRecognizer tap_recog = new TapGestureRecognizer();
            // A tap anywhere on the row runs the item's CheckAddonCommand, passing the current
            // IsBusy value from mainViewModel as the parameter.
            tap_recog.SetBinding(TapGestureRecognizer.CommandProperty, "CheckAddonCommand");
            tap_recog.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("BindingContext.IsBusy", source: mainViewModel));
            g.GestureRecognizers.Add(tap_recog);

            Controls.CustomCheckbox cb = new Controls.CustomCheckbox
            {
                Color = Color.White,
                VerticalOptions = LayoutOptions.Center
            };

            // TwoWay lets a direct tap on the checkbox write back to the item's Checked property.
            cb.SetBinding(Controls.CustomCheckbox.IsCheckedProperty, "Checked", BindingMode.TwoWay);
            // InvertedBoolConverter turns IsBusy true into IsEnabled false, so the checkbox is
            // locked while the page is busy.
            cb.SetBinding(VisualElement.IsEnabledProperty, new Binding("BindingContext.IsBusy", converter: Application.Current.Resources["InvertedBoolConverter"] as IValueConverter, source: mainViewModel));
            g.Children.Add(cb);

            Span nameSpan = new Span
            {
                FontSize = 14,
                FontFamily = (string)Application.Current.Resources["GothamMediumFont"]
            };
            nameSpan.SetBinding(Span.TextProperty, "AddOnProductFriendlyName");

            Span priceSpan = new Span
            {
                FontSize = 14,
                FontFamily = (string)Application.Current.Resources["GothamBookFont"]
            };
            priceSpan.SetBinding(Span.TextProperty, "DisplayPrice");

            // The three spans put the name and price on one line with a single space between them,
            // each in its own font.
            Label label = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                FormattedText = new FormattedString
                {
                    Spans = {
                                nameSpan,
                                new Span { Text = " " },
                                priceSpan
                            }
                }
            };
            Grid.SetColumn(label, 1);
            g.Children.Add(label);

            // A corner radius of 15 on a 30 by 30 button makes it a circle; only the padding
            // differs between iOS (4) and other platforms (3).
            ImageButton imgBtn = new ImageButton
            {
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 30,
                WidthRequest = 30,
                Padding = Device.RuntimePlatform == Device.iOS ? 4 : 3,
                CornerRadius = Device.RuntimePlatform == Device.iOS ? 15 : 15,
                BackgroundColor = Color.White,
                Source = new FontImageSource
                {
                    Glyph = (string)Application.Current.Resources["QuestionMarkIcon"],
                    Color = Color.FromRgb(106, 110, 110),
                    FontFamily = (string)Application.Current.Resources["FontAwesomeProRegular"]
                }
            };
            Grid.SetColumn(imgBtn, 2);
            imgBtn.SetBinding(ImageButton.CommandProperty, "ShowInfoCommand");
            g.Children.Add(imgBtn);

            return g;
        }
    }
}
