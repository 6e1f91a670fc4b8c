/*
 * Builds, in code, the visual tree for one invoice row and returns it wrapped in a single-row root
 * grid. Each label binds to properties of the row's own binding context, named after
 * InvoiceItemViewModel, while the tap command is bound through the page itself. Every label gets
 * its own DataTrigger that swaps its text color for the error color when HasExpired matches.
 * Colors are looked up by key when the row is built, first in the page resources and then in the
 * application resources, so a missing key throws during construction rather than at render time.
 */
#pragma warning disable
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Maui
{
    public partial class InvoicesPage : global::ObveDex.Maui.Views.ContentPageBase
    {
        /// <summary>
        /// Creates a fresh element tree on each call and returns it typed as object. The inner grid
        /// has four equal star columns: expiry date, amount, status and a PDF icon.
        /// </summary>
        private object LoadInvoiceItemTemplate()
        {
            var rootGrid = new Grid();
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var itemGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // The command path starts at the page (source: this), because the row's own context is
            // the item, not the page view model. The parameter "." passes that item itself, so the
            // handler receives the tapped invoice.
            var tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.InvoiceSelectedCommand", source: this));
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            itemGrid.GestureRecognizers.Add(tapGesture);

            var expiryLabel = new Label
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                FontFamily = "SKSansRegular",
                FontSize = 14,
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(expiryLabel, 0);
            expiryLabel.SetBinding(SemanticProperties.DescriptionProperty, nameof(InvoiceItemViewModel.ExpiredDateAccessibility));
            expiryLabel.SetBinding(Label.TextProperty, nameof(InvoiceItemViewModel.ExpiryDate));
            expiryLabel.TextColor = (Color)GetStaticResource("FontColorPurple");
            expiryLabel.VerticalOptions = LayoutOptions.Center;
            // Called once per label, so each label gets a separate trigger and setter instance.
            expiryLabel.Triggers.Add(CreateExpiredTrigger());
            itemGrid.Children.Add(expiryLabel);

            var amountLabel = new Label();
            amountLabel.SetBinding(SemanticProperties.DescriptionProperty, nameof(InvoiceItemViewModel.AmountAccessibility));
            Grid.SetColumn(amountLabel, 1);
            amountLabel.Margin = new Thickness(0);
            amountLabel.TextColor = (Color)GetStaticResource("FontColorPurple");
            amountLabel.HorizontalOptions = LayoutOptions.End;
            amountLabel.VerticalOptions = LayoutOptions.Center;
            amountLabel.Triggers.Add(CreateExpiredTrigger());
            // The amount is split into spans: the bound DisplayAmount in the heavier font,
            // followed by a fixed " kr" suffix in the regular font.
            var amountSpan = new Span
            {
                FontFamily = "SKSansBlack",
                FontSize = 16
            };
            amountSpan.SetBinding(Span.TextProperty, "DisplayAmount");
            var currencySpan = new Span
            {
                Text = " kr",
                FontFamily = "SKSansRegular",
                FontSize = 14
            };
            var amountText = new FormattedString();
            amountText.Spans.Add(amountSpan);
            amountText.Spans.Add(currencySpan);
            amountLabel.FormattedText = amountText;
            itemGrid.Children.Add(amountLabel);

            var statusLabel = new Label();
            statusLabel.SetBinding(SemanticProperties.DescriptionProperty, nameof(InvoiceItemViewModel.StatusAccessibility));
            Grid.SetColumn(statusLabel, 2);
            statusLabel.Padding = new Thickness(0, 0, 0, 0);
            statusLabel.Margin = new Thickness(0);
            statusLabel.FontFamily = "SKSansRegular";
            statusLabel.FontSize = 14;
            statusLabel.HorizontalOptions = LayoutOptions.End;
            statusLabel.SetBinding(Label.TextProperty, nameof(InvoiceItemViewModel.StatusTranslated));
            statusLabel.TextColor = (Color)GetStaticResource("Purple75");
            statusLabel.VerticalOptions = LayoutOptions.Center;
            statusLabel.Triggers.Add(CreateExpiredTrigger());
            itemGrid.Children.Add(statusLabel);

            // No column is set, so the separator lands in column 0. The 50 top margin shifts it
            // down from the centered text, and the -300 right margin lets it reach beyond that
            // column.
            var separator = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1,
                Color = new Color(0.7647059f, 0.70980394f, 0.80784315f, 1f),
                Margin = new Thickness(0, 50, -300, 0),
                VerticalOptions = LayoutOptions.Center
            };
            itemGrid.Children.Add(separator);

            var pdfLabel = new Label();
            Grid.SetColumn(pdfLabel, 3);
            pdfLabel.Padding = new Thickness(0, 0, 0, 0);
            pdfLabel.FontSize = 14;
            pdfLabel.Margin = new Thickness(0, 0, 16, 0);
            // The icon is shown only when HasPDF is true; its text and accessibility description
            // are fixed rather than bound.
            pdfLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(InvoiceItemViewModel.HasPDF));
            pdfLabel.FontFamily = "FontAwesome6Pro";
            pdfLabel.HorizontalOptions = LayoutOptions.End;
            pdfLabel.Text = "\uF570";
            SemanticProperties.SetDescription(pdfLabel, "Knapp. Öppna din PDF");
            pdfLabel.TextColor = (Color)GetStaticResource("DarkPrimaryColor");
            pdfLabel.VerticalOptions = LayoutOptions.Center;
            pdfLabel.Triggers.Add(CreateExpiredTrigger());
            itemGrid.Children.Add(pdfLabel);

            rootGrid.Children.Add(itemGrid);
            return rootGrid;
        }

        /// <summary>
        /// When HasExpired matches, the setter overrides TextColor. When it stops matching, the
        /// label returns to the color assigned in the builder. The setter's value is resolved once,
        /// when the trigger is created.
        /// </summary>
        private DataTrigger CreateExpiredTrigger()
        {
            var trigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("HasExpired"),
                Value = "True"
            };
            trigger.Setters.Add(new Setter
            {
                Property = Label.TextColorProperty,
                Value = GetStaticResource("ErrorColor")
            });
            return trigger;
        }

        /// <summary>
        /// Lookup order is the page Resources, then Application.Current.Resources, each skipped if
        /// null. For example, "ErrorColor" defined only at app level falls through to the second
        /// check. A key found in neither throws KeyNotFoundException, which aborts building the
        /// row.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
#pragma warning restore
