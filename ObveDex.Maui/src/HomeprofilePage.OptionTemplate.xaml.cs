/*
 * Builds in code the data template for each option item on the home profile page. Every item gets
 * a header, four alternative input controls and a red underline, and each of these is shown or
 * hidden by a boolean on HomeProfileOptionItemViewModel, so one template serves every kind of
 * input. Changes go back through the item's UpdateValueCommand, which EventToCommandBehavior fires
 * when a picker's selection changes or when the number entry loses focus. The builders are static
 * and return new controls on each call, so items never share views.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using CommunityToolkit.Maui.Behaviors;
using ObveDex.Maui.Controls;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Maui;

public partial class HomeProfilePage : ObveDex.Maui.Views.ContentPageBase
{
    private static DataTemplate CreateOptionHeaderTemplate()
    {
        return new DataTemplate(() => CreateOptionHeader());
    }

    private static DataTemplate CreateOptionItemTemplate()
    {
        return new DataTemplate(() =>
        {
            var layout = new VerticalStackLayout { Spacing = 8 };
            // The layout's visibility is bound to the item, so the bindable layout can hold every
            // option and hide the ones the item marks as invisible.
            layout.SetBinding(VisualElement.IsVisibleProperty, nameof(HomeProfileOptionItemViewModel.IsVisible));
            layout.Children.Add(CreateOptionHeader());
            layout.Children.Add(CreateSingleSelect());
            layout.Children.Add(CreateLimitSelect());
            layout.Children.Add(CreateMultipleSelect());
            layout.Children.Add(CreateNumberEntry());

            // A one-unit red line under the controls that shows only while the item reports
            // missing input.
            var missingInputIndicator = new BoxView { HeightRequest = 1, Color = Colors.Red };
            missingInputIndicator.SetBinding(VisualElement.IsVisibleProperty, nameof(HomeProfileOptionItemViewModel.IsMissingInput));
            layout.Children.Add(missingInputIndicator);

            return layout;
        });
    }

    private static View CreateOptionHeader()
    {
        var header = new HorizontalStackLayout { Spacing = 6 };

        // The asterisk shows only for required options.
        var requiredLabel = new Label { Text = "*" };
        requiredLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(HomeProfileOptionItemViewModel.IsRequired));

        var icon = new Image();
        icon.SetBinding(Image.SourceProperty, nameof(HomeProfileOptionItemViewModel.Icon));

        var nameLabel = new Label();
        nameLabel.SetBinding(Label.TextProperty, nameof(HomeProfileOptionItemViewModel.Name));

        header.Children.Add(requiredLabel);
        header.Children.Add(icon);
        header.Children.Add(nameLabel);
        return header;
    }

    private static View CreateSingleSelect()
    {
        var picker = new Picker();
        picker.SetBinding(VisualElement.IsVisibleProperty, nameof(HomeProfileOptionItemViewModel.ShowSingleSelect));
        picker.SetBinding(Picker.ItemsSourceProperty, nameof(HomeProfileOptionItemViewModel.PossibleValues));
        // Each entry in PossibleValues is shown by its Name.
        picker.ItemDisplayBinding = new Binding(nameof(PossibleValueItemViewModel.Name));
        picker.SetBinding(Picker.TitleProperty, nameof(HomeProfileOptionItemViewModel.Name));
        // SelectedPropertyItem is bound to SelectedIndex, so it is read and written as a position
        // in PossibleValues.
        picker.SetBinding(Picker.SelectedIndexProperty, nameof(HomeProfileOptionItemViewModel.SelectedPropertyItem));
        // The "." path passes the item view model itself as the command parameter when the
        // selection changes.
        picker.Behaviors.Add(CreateUpdateBehavior(nameof(Picker.SelectedIndexChanged), "."));
        return picker;
    }

    private static View CreateLimitSelect()
    {
        var picker = new Picker();
        picker.SetBinding(VisualElement.IsVisibleProperty, nameof(HomeProfileOptionItemViewModel.ShowLimit));
        picker.SetBinding(Picker.ItemsSourceProperty, nameof(HomeProfileOptionItemViewModel.LimitValues));
        // Unlike the single select, this picker binds the selected item itself rather than its
        // index, and it shows LimitValues by their string form because it has no display binding.
        picker.SetBinding(Picker.SelectedItemProperty, nameof(HomeProfileOptionItemViewModel.SelectedLimit));
        picker.Behaviors.Add(CreateUpdateBehavior(nameof(Picker.SelectedIndexChanged), "."));
        return picker;
    }

    private static View CreateMultipleSelect()
    {
        var multiPicker = new MultiSelectPicker();
        multiPicker.SetBinding(VisualElement.IsVisibleProperty, nameof(HomeProfileOptionItemViewModel.ShowMultipleSelect));
        multiPicker.SetBinding(MultiSelectPicker.ItemsSourceProperty, nameof(HomeProfileOptionItemViewModel.PossibleValuesMultiPicker));
        // Selection is bound through the selected indices. No update command is attached here, so
        // changes reach the item only through that binding.
        multiPicker.SetBinding(MultiSelectPicker.SelectedIndicesProperty, nameof(HomeProfileOptionItemViewModel.SelectedValuesMultiPicker));
        return multiPicker;
    }

    private static View CreateNumberEntry()
    {
        var container = new VerticalStackLayout { Spacing = 4 };
        // The whole entry block hides with ShowEntry. The entry and the unit label below repeat
        // the same visibility binding.
        container.SetBinding(VisualElement.IsVisibleProperty, nameof(HomeProfileOptionItemViewModel.ShowEntry));

        var row = new HorizontalStackLayout { Spacing = 6 };

        var entry = new Entry { Keyboard = Keyboard.Numeric };
        // The value is pushed when the entry loses focus, not on each keystroke.
        var updateBehavior = new EventToCommandBehavior { EventName = nameof(Entry.Unfocused) };
        updateBehavior.SetBinding(EventToCommandBehavior.CommandProperty, nameof(HomeProfileOptionItemViewModel.UpdateValueCommand));
        // MaxLimits caps the number of characters that can be typed.
        entry.SetBinding(Entry.MaxLengthProperty, nameof(HomeProfileOptionItemViewModel.MaxLimits));
        // The text binds into the nested ValidateNumber object, which also carries the validity
        // flag and the error message bound below.
        entry.SetBinding(Entry.TextProperty, "ValidateNumber.Value");

        var validationBehavior = new NumericValidationBehavior();
        // The validator's upper bound comes from the item's Limits.Max.
        validationBehavior.SetBinding(NumericValidationBehavior.MaximumValueProperty, "Limits.Max");

        // Here the parameter is the ValidateNumber object, not the whole item as in the picker
        // behaviours.
        updateBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, nameof(HomeProfileOptionItemViewModel.ValidateNumber));
        entry.Behaviors.Add(updateBehavior);
        entry.SetBinding(VisualElement.IsVisibleProperty, nameof(HomeProfileOptionItemViewModel.ShowEntry));

        var unitLabel = new Label { VerticalOptions = LayoutOptions.Center };
        unitLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(HomeProfileOptionItemViewModel.ShowEntry));
        unitLabel.SetBinding(Label.TextProperty, nameof(HomeProfileOptionItemViewModel.Unit));

        // Links the validator's validity with ValidateNumber.IsValid, the same object that the
        // entry text and the command parameter use.
        validationBehavior.SetBinding(ValidationBehavior.IsValidProperty, "ValidateNumber.IsValid");
        entry.Behaviors.Add(validationBehavior);

        var errorLabel = new Label { TextColor = Colors.Red };
        // The error text sits under the entry and unit row and comes from ValidateNumber.Error.
        errorLabel.SetBinding(Label.TextProperty, "ValidateNumber.Error");

        row.Children.Add(entry);
        row.Children.Add(unitLabel);
        container.Children.Add(row);
        container.Children.Add(errorLabel);
        return container;
    }

    /// <summary>
    /// Shared by both pickers. The named event runs the bound UpdateValueCommand, and parameterPath
    /// is bound as the command parameter.
    /// </summary>
    private static EventToCommandBehavior CreateUpdateBehavior(string eventName, string parameterPath)
    {
        var behavior = new EventToCommandBehavior { EventName = eventName };
        behavior.SetBinding(EventToCommandBehavior.CommandProperty, nameof(HomeProfileOptionItemViewModel.UpdateValueCommand));
        behavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, parameterPath);
        return behavior;
    }
}
