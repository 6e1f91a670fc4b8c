/*
 * Builds one list row in code: a four-column grid with a paid-status icon, an expiry date, an
 * amount with a fixed " kr" suffix, and a download icon. Labels bind to property names on the
 * row's binding context, so nothing shows until an item with those properties is assigned. The
 * method itself reads no data. Fonts and the download glyph come from dynamic resources, so they
 * follow whichever resource dictionary is in scope.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ObveDex.Views;
using ObveDex.Logics;
using ObveDex.Models;
using Unity;
using ObveDex.Core.Services.Responses;

namespace ObveDex
{
    public partial class AgreementsPage : ContentPage
    {
        private sealed partial class AgreementRowTemplate
        {
            /// <summary>
            /// Each call returns a new, separate Grid typed as object. No state is shared between
            /// rows.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(5),
                    HeightRequest = 26,
                    VerticalOptions = LayoutOptions.Start
                };
                // The star weights 21:30:30:18 add up to 99, so each column gets that share of the
                // width left after the 5-unit padding. For example, 198 units left gives 42, 60,
                // 60 and 36.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(21, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(18, GridUnitType.Star) });

                var paidIconLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(paidIconLabel, 0);
                paidIconLabel.SetDynamicResource(Label.FontFamilyProperty, "FontAwesomeProSolid");
                // The glyph text and its colour both come from the item. The text shows as an icon
                // only because the font family above is set to the icon font resource.
                paidIconLabel.SetBinding(Label.TextProperty, "IsPaidIcon");
                paidIconLabel.SetBinding(Label.TextColorProperty, "IconColor");
                grid.Children.Add(paidIconLabel);

                var expiryDateLabel = new Label
                {
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(expiryDateLabel, 1);
                expiryDateLabel.SetBinding(Label.TextProperty, "ExpiryDate");
                grid.Children.Add(expiryDateLabel);

                var amountSpan = new Span
                {
                    FontSize = 14,
                    TextColor = Color.Black
                };
                // Only the number is bound. The currency span below is static, so " kr" still
                // appears when DisplayAmount is null or empty.
                amountSpan.SetBinding(Span.TextProperty, "DisplayAmount");
                var currencySpan = new Span
                {
                    FontSize = 14,
                    Text = " kr",
                    TextColor = Color.Black
                };
                var amountText = new FormattedString();
                amountText.Spans.Add(amountSpan);
                amountText.Spans.Add(currencySpan);

                // The 15-unit right margin keeps the end-aligned amount clear of the download
                // column, and MaxLines = 1 stops long amounts from wrapping within the 26-unit row
                // height.
                var amountLabel = new Label
                {
                    Margin = new Thickness(0, 0, 15, 0),
                    HorizontalOptions = LayoutOptions.End,
                    HorizontalTextAlignment = TextAlignment.End,
                    MaxLines = 1,
                    VerticalOptions = LayoutOptions.Center,
                    FormattedText = amountText
                };
                Grid.SetColumn(amountLabel, 2);
                grid.Children.Add(amountLabel);

                // The negative right margin lets the icon reach 10 units into the grid's right
                // padding.
                var downloadLabel = new Label
                {
                    Margin = new Thickness(0, 0, -10, 0),
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(downloadLabel, 3);
                downloadLabel.SetDynamicResource(Label.FontFamilyProperty, "FontAwesomeProRegular");
                // Only visibility depends on the item. The glyph and colour are fixed resources,
                // so every row shows the same icon when HasPDF is true.
                downloadLabel.SetBinding(VisualElement.IsVisibleProperty, "HasPDF");
                downloadLabel.SetDynamicResource(Label.TextProperty, "DownloadFileIcon");
                downloadLabel.SetDynamicResource(Label.TextColorProperty, "FontColorPurple");
                grid.Children.Add(downloadLabel);

                return grid;
            }
        }
    }
}
