/*
 * Builds the row template for add-on items on the subscribe page, entirely in code. Each row is a
 * ViewCell holding a one-row grid whose checkbox, name, price and info button bind to members of
 * AddonItemViewModel, and a tap on the grid runs the item's check command.
 */
using ObveDex.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgreementSubscribePage : ContentPage
    {
        private DataTemplate CreateAddonItemTemplate()
        {
            // The factory lambda runs for each cell the template creates, so every row gets its
            // own controls and bindings.
            return new DataTemplate(() =>
            {
                // The name column takes the remaining width, while the other three columns size to
                // their content.
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };

                var tapGesture = new TapGestureRecognizer();
                // Binding paths are plain member names, resolved against each row's binding
                // context.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, nameof(AddonItemViewModel.CheckAddonCommand));
                grid.GestureRecognizers.Add(tapGesture);

                var checkBox = new CheckBox { VerticalOptions = LayoutOptions.Center };
                checkBox.SetBinding(CheckBox.IsCheckedProperty, nameof(AddonItemViewModel.Checked));
                // Arguments are column then row, so the checkbox goes in column 0, row 0.
                grid.Children.Add(checkBox, 0, 0);

                var nameLabel = new Label { VerticalOptions = LayoutOptions.Center };
                nameLabel.SetBinding(Label.TextProperty, nameof(AddonItemViewModel.AddOnProductFriendlyName));
                grid.Children.Add(nameLabel, 1, 0);

                var priceLabel = new Label { VerticalOptions = LayoutOptions.Center };
                priceLabel.SetBinding(Label.TextProperty, nameof(AddonItemViewModel.DisplayPrice));
                grid.Children.Add(priceLabel, 2, 0);

                var infoButton = new Button { Text = "i", VerticalOptions = LayoutOptions.Center };
                infoButton.SetBinding(Button.CommandProperty, nameof(AddonItemViewModel.ShowInfoCommand));
                grid.Children.Add(infoButton, 3, 0);

                return new ViewCell { View = grid };
            });
        }
    }
}
