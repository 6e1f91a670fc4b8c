/*
 * Builds, in code, a card view for one partly paid invoice and returns it as a plain object. The
 * card shows a heading, a message, caption/value rows for expiry date, amount left and OCR number,
 * and a tappable PDF button. Values come from bindings against whatever binding context the card
 * receives, which is expected to be an invoice-like item. The caption and value helpers place
 * labels in fixed grid columns, and every font, colour and style is looked up through
 * FindStaticResource, which throws if a key is missing.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace ObveDex
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    [Xamarin.Forms.Xaml.XamlFilePath("Views\\Agreements\\AgreementsPage.xaml")]
    public partial class AgreementsPage : Xamarin.Forms.ContentPage
    {
        /// <summary>
        /// The returned Frame carries no binding context of its own, so bindings such as
        /// ExpiryDate, DisplayBalance, OCR and HasPDF resolve only once the caller or a hosting
        /// list assigns an item to it.
        /// </summary>
        private object LoadPartlyPaidInvoiceTemplate()
        {
            var outerFrame = new Frame
            {
                Margin = new Thickness(0, 10, 0, 0),
                BackgroundColor = (Color)FindStaticResource("BackgroundGrey"),
                BorderColor = Color.Transparent,
                CornerRadius = 0f,
                HasShadow = false,
                IsVisible = true
            };

            // The negative margin extends the grid 10 units outward on every side of the frame's
            // content area.
            var grid = new Grid { Margin = new Thickness(-10) };
            // Captions go in column 0 and values in column 1. The star column takes the remaining
            // width, and the third auto column is reached only through spans.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // The header and message span all three columns so they are not squeezed into the
            // caption column.
            var headerStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetRow(headerStack, 0);
            Grid.SetColumn(headerStack, 0);
            Grid.SetColumnSpan(headerStack, 3);

            var warningIcon = new Label
            {
                FontFamily = (string)FindStaticResource("FontAwesomeProSolid"),
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                Text = "\uF071",
                TextColor = Color.FromHex("#F4633A")
            };
            headerStack.Children.Add(warningIcon);

            var headerLabel = new Label
            {
                Margin = new Thickness(5, 0, 0, 0),
                Padding = new Thickness(0),
                FontFamily = (string)FindStaticResource("GothamMediumFont"),
                FontSize = 18,
                Text = ObveDex.Resources.Strings.Partly_Paid_Invoices,
                TextColor = Color.Black
            };
            headerStack.Children.Add(headerLabel);
            grid.Children.Add(headerStack);

            var messageLabel = new Label
            {
                FontFamily = (string)FindStaticResource("GothamBookFont"),
                Text = ObveDex.Resources.Strings.Partly_Paid_Invoices_Message,
                TextColor = Color.Black
            };
            Grid.SetRow(messageLabel, 1);
            Grid.SetColumn(messageLabel, 0);
            Grid.SetColumnSpan(messageLabel, 3);
            grid.Children.Add(messageLabel);

            // The row numbers passed to the helpers fix the order of the three detail rows: expiry
            // in row 2, amount in row 3, OCR in row 4.
            var expirationCaption = CreateCaptionLabel(ObveDex.Resources.Strings.Expiration_Date, 2);
            grid.Children.Add(expirationCaption);

            var expirationValue = CreateValueLabel(2);
            expirationValue.SetBinding(Label.TextProperty, new Binding("ExpiryDate"));
            grid.Children.Add(expirationValue);

            var amountCaption = CreateCaptionLabel(ObveDex.Resources.Strings.Amount_Left, 3);
            grid.Children.Add(amountCaption);

            var amountValue = CreateValueLabel(3);
            // The bound balance and a fixed " kr" span are joined, so a DisplayBalance of "1 250"
            // renders as "1 250 kr". FormattedText is used so the suffix stays out of the bound
            // value.
            var balanceSpan = new Span { TextColor = Color.Black };
            balanceSpan.SetBinding(Span.TextProperty, new Binding("DisplayBalance"));
            var formattedAmount = new FormattedString();
            formattedAmount.Spans.Add(balanceSpan);
            formattedAmount.Spans.Add(new Span { Text = " kr", TextColor = Color.Black });
            amountValue.FormattedText = formattedAmount;
            grid.Children.Add(amountValue);

            var ocrCaption = CreateCaptionLabel(ObveDex.Resources.Strings.OCR_Number, 4);
            grid.Children.Add(ocrCaption);

            var ocrValue = CreateValueLabel(4);
            ocrValue.SetBinding(Label.TextProperty, new Binding("OCR"));
            grid.Children.Add(ocrValue);

            var pdfButtonFrame = new Frame
            {
                Margin = new Thickness(0, 7, 0, 7),
                Padding = new Thickness(13)
            };
            Grid.SetRow(pdfButtonFrame, 5);
            Grid.SetColumnSpan(pdfButtonFrame, 2);
            // The PDF button is shown only while the item's HasPDF is true.
            pdfButtonFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasPDF"));
            pdfButtonFrame.Style = (Style)FindStaticResource("RoundedFrameButton");

            var tapRecognizer = new TapGestureRecognizer();
            // The command is bound to the element named MainContent, not to the card's own
            // context, because the card's context is the invoice item. The command is read from
            // MainContent's BindingContext. If no element with that name is found, the binding has
            // a null source.
            tapRecognizer.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.InvoiceSelectedCommand", source: this.FindByName<Element>("MainContent")));
            // The "." path passes the card's whole binding context, the invoice item, as the
            // command parameter.
            tapRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            pdfButtonFrame.GestureRecognizers.Add(tapRecognizer);

            var buttonGrid = new Grid { WidthRequest = 335 };

            var buttonStack = new StackLayout
            {
                HeightRequest = 46,
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal
            };

            var downloadIcon = new Label
            {
                Margin = new Thickness(0, 0, 5, 0),
                FontFamily = (string)FindStaticResource("FontAwesomeProRegular"),
                FontSize = 19,
                Text = (string)FindStaticResource("DownloadFileIcon"),
                TextColor = (Color)FindStaticResource("Accent"),
                VerticalOptions = LayoutOptions.Center
            };
            buttonStack.Children.Add(downloadIcon);

            var showPdfLabel = new Label
            {
                Margin = new Thickness(0, -1, 0, 0),
                FontFamily = (string)FindStaticResource("GothamMediumFont"),
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Center,
                Text = ObveDex.Resources.Strings.Show_As_PDF,
                TextColor = (Color)FindStaticResource("Accent"),
                VerticalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumnSpan(showPdfLabel, 5);
            buttonStack.Children.Add(showPdfLabel);

            buttonGrid.Children.Add(buttonStack);
            pdfButtonFrame.Content = buttonGrid;
            grid.Children.Add(pdfButtonFrame);

            outerFrame.Content = grid;
            return outerFrame;
        }

        /// <summary>
        /// Creates a fixed-text caption label in column 0 of the given row. The caller still has to
        /// add the label to the grid.
        /// </summary>
        private Label CreateCaptionLabel(string text, int row)
        {
            var label = new Label
            {
                FontFamily = (string)FindStaticResource("GothamMediumFont"),
                FontSize = 14,
                Text = text,
                TextColor = Color.Black
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 0);
            return label;
        }

        /// <summary>
        /// Creates an empty value label in column 1 of the given row. The caller sets a binding or
        /// formatted text on it and adds it to the grid.
        /// </summary>
        private Label CreateValueLabel(int row)
        {
            var label = new Label
            {
                FontFamily = (string)FindStaticResource("GothamBookFont"),
                FontSize = 14,
                TextColor = Color.Black
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 1);
            return label;
        }

        /// <summary>
        /// Resolves a resource key the way a static resource lookup does. The page's own dictionary
        /// is checked first, then the application's dictionary if an application exists, so a page
        /// entry overrides an application entry with the same key.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            // A missing key fails immediately with the key in the message, rather than returning
            // null and failing later at a cast.
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
