/*
 * Builds the per-item template for profile options: each item shows its name and current number
 * above a stepper whose bounds and increment come from the item's Limits, and whose value changes
 * are routed to the item's update command.
 */
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;
using CommunityToolkit.Maui.Behaviors;
using MvvmHelpers;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Color = Microsoft.Maui.Graphics.Color;

namespace ObveDex.Maui;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class HomeProfilePage : ContentPageBase
{
    private static DataTemplate CreateOptionItemTemplate()
    {
        // The factory lambda runs once per rendered item, so each item gets its own labels,
        // stepper and behavior instance.
        return new DataTemplate(() =>
        {
            var nameLabel = new Label();
            nameLabel.SetBinding(Label.TextProperty, nameof(HomeProfileOptionItemViewModel.Name));

            var valueLabel = new Label();
            valueLabel.SetBinding(Label.TextProperty, nameof(HomeProfileOptionItemViewModel.ValueNumber));

            var stepper = new Stepper();
            // Nested paths resolve against the item's Limits property, so the stepper's range and
            // increment follow each item's own limits.
            stepper.SetBinding(Stepper.MaximumProperty, "Limits.Max");
            stepper.SetBinding(Stepper.MinimumProperty, "Limits.Min");
            stepper.SetBinding(Stepper.ValueProperty, nameof(HomeProfileOptionItemViewModel.ValueNumber));
            stepper.SetBinding(Stepper.IncrementProperty, "Limits.Step");

            var valueChangedBehavior = new EventToCommandBehavior
            {
                EventName = nameof(Stepper.ValueChanged)
            };
            // The command binding resolves on the item view model, so ValueChanged invokes that
            // item's UpdateValueCommand.
            valueChangedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, nameof(HomeProfileOptionItemViewModel.UpdateValueCommand));
            stepper.Behaviors.Add(valueChangedBehavior);

            return new VerticalStackLayout
            {
                Children = { nameLabel, valueLabel, stepper }
            };
        });
    }
}
