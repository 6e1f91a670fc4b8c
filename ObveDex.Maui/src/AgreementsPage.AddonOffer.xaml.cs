/*
 * Builds the template for each add-on offer row, with every binding named after a property of
 * AddonOfferItemViewModel and resolved against the row's binding context. Each row stacks a
 * separator, a header with signed state, name and busy spinner, the bound article list and a
 * description that tapping the name can reveal.
 */
using Microsoft.Maui.Controls;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class AgreementsPage : ContentPageBase
{
    static DataTemplate CreateAddonOfferTemplate()
    {
        // The factory runs once per realized item, so every row gets its own controls and gesture
        // recognizer.
        return new DataTemplate(() =>
        {
            var separator = new BoxView { HeightRequest = 1 };
            // The separator shows only on the row flagged as the first unsigned add-on.
            separator.SetBinding(VisualElement.IsVisibleProperty, nameof(AddonOfferItemViewModel.IsFirstNonSignedAddon));

            // Disabled, so the checkbox only mirrors the signed state and cannot be toggled by the
            // user.
            var signedCheckBox = new CheckBox { IsEnabled = false };
            signedCheckBox.SetBinding(CheckBox.IsCheckedProperty, nameof(AddonOfferItemViewModel.IsAddonSigned));

            var busyIndicator = new ActivityIndicator();
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(AddonOfferItemViewModel.IsBusy));

            var showInfoTap = new TapGestureRecognizer();
            showInfoTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(AddonOfferItemViewModel.ShowAddonInfoCommand));

            var nameLabel = new Label { FontAttributes = FontAttributes.Bold };
            nameLabel.SetBinding(Label.TextProperty, nameof(AddonOfferItemViewModel.Name));
            nameLabel.GestureRecognizers.Add(showInfoTap);

            var articlesLayout = new VerticalStackLayout();
            articlesLayout.SetBinding(BindableLayout.ItemsSourceProperty, nameof(AddonOfferItemViewModel.Articles));

            var descriptionLabel = new Label();
            descriptionLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(AddonOfferItemViewModel.IsAddonInfoEnabled));
            descriptionLabel.SetBinding(Label.FormattedTextProperty, nameof(AddonOfferItemViewModel.DescriptionTextAsMarkdown));

            // The "." path passes the row's whole binding context to the command.
            showInfoTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

            // Auto columns fit the checkbox and spinner, and the star column gives the name the
            // remaining width.
            var headerGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto)
                }
            };
            headerGrid.Add(signedCheckBox, 0, 0);
            headerGrid.Add(nameLabel, 1, 0);
            headerGrid.Add(busyIndicator, 2, 0);

            return new VerticalStackLayout
            {
                Children =
                {
                    separator,
                    headerGrid,
                    articlesLayout,
                    descriptionLabel
                }
            };
        });
    }
}
