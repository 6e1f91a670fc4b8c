/*
 * Builds in code the item template for option view models, where each item shows its name and
 * edits one number through both a slider and a stepper.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using ObveDex.Maui.Views;
using ObveDex.Maui.ViewModels;


namespace ObveDex.Maui
{

    public partial class HomeProfilePage : ContentPageBase
    {
        private static DataTemplate CreateOptionItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var nameLabel = new Label();
                nameLabel.SetBinding(Label.TextProperty, nameof(HomeProfileOptionItemViewModel.Name));

                var valueSlider = new Slider();
                valueSlider.SetBinding(Slider.MaximumProperty, "Limits.Max");
                valueSlider.SetBinding(Slider.MinimumProperty, "Limits.Min");
                // The slider and the stepper bind two-way to the same ValueNumber, so moving
                // either one updates the other through the view model.
                valueSlider.SetBinding(Slider.ValueProperty, nameof(HomeProfileOptionItemViewModel.ValueNumber), BindingMode.TwoWay);

                var valueStepper = new Stepper();
                valueStepper.SetBinding(Stepper.IncrementProperty, "Limits.Step");
                valueStepper.SetBinding(Stepper.ValueProperty, nameof(HomeProfileOptionItemViewModel.ValueNumber), BindingMode.TwoWay);

                // This command runs when the user releases the slider, not on every change during
                // a drag, and stepper taps do not run it.
                valueSlider.SetBinding(Slider.DragCompletedCommandProperty, nameof(HomeProfileOptionItemViewModel.UpdateValueCommand));

                // Children stack top to bottom in this order.
                return new VerticalStackLayout
                {
                    Children = { nameLabel, valueSlider, valueStepper }
                };
            });
        }
    }
}
