/*
 * Builds the template for the row of day buttons on the spot price page. Each button shows a day
 * item's SpotDayName and, when tapped, passes that item to the page view model's
 * ChangeSpotDayCommand. Two data triggers on the item's IsSelected value switch between the
 * transparent style and the bold brand-colour style.
 */
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Maui;

public partial class SpotPricePage : ObveDex.Maui.Views.ContentPageBase
{
    private DataTemplate CreateSpotDayTemplate()
    {
        // The factory runs once for each day item, building a new button with its own bindings and
        // triggers. GetStaticResource is called inside it, so a missing key throws when a button
        // is built, not when the template is created.
        return new DataTemplate(() =>
        {
            var button = new Button
            {
                IsVisible = true,
                HeightRequest = 37,
                WidthRequest = 125,
                FontSize = 14,
                TextColor = Colors.DarkBlue,
                CornerRadius = 17
            };

            button.SetBinding(Button.TextProperty, new Binding("SpotDayName"));
            // The button's binding context is the day item, so the command is looked up on the
            // nearest ancestor whose binding context is a SpotPriceViewModel.
            button.SetBinding(Button.CommandProperty, new Binding(
                "ChangeSpotDayCommand",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SpotPriceViewModel))));
            // The "." path passes the day item itself as the command parameter.
            button.SetBinding(Button.CommandParameterProperty, new Binding("."));

            // If IsSelected matches neither "False" nor "True", no trigger applies and the button
            // keeps its DarkBlue text and default background.
            var notSelectedTrigger = new DataTrigger(typeof(Button))
            {
                Binding = new Binding("IsSelected"),
                Value = "False"
            };
            notSelectedTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundProperty, Value = Brush.Transparent });
            notSelectedTrigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = GetStaticResource("DarkPrimaryColor") });
            notSelectedTrigger.Setters.Add(new Setter { Property = Button.FontFamilyProperty, Value = "BelvoRioRegular" });
            button.Triggers.Add(notSelectedTrigger);

            var selectedTrigger = new DataTrigger(typeof(Button))
            {
                Binding = new Binding("IsSelected"),
                Value = "True"
            };
            selectedTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundProperty, Value = GetStaticResource("DarkPrimaryColor") });
            selectedTrigger.Setters.Add(new Setter { Property = Button.FontFamilyProperty, Value = "BelvoRioBold" });
            selectedTrigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Colors.White });
            button.Triggers.Add(selectedTrigger);

            return button;
        });
    }

    /// <summary>
    /// Page resources are checked first, then application resources. A KeyNotFoundException is
    /// thrown if neither holds the key.
    /// </summary>
    private object GetStaticResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
        {
            return value;
        }

        throw new KeyNotFoundException($"StaticResource not found for key {key}");
    }
}
