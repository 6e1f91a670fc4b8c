/*
 * Builds the toggle card entirely in code: a three-column grid with icon or logo over a value on
 * the left, title and description in the middle and a switch on the right, every part bound to the
 * widget's own properties. IsNotGray drives colours through data triggers from CreateTrigger, and
 * GetResourceColor gives null for keys the application lacks.
 */
using System;
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;

namespace ObveDex.Maui.Controls;

public partial class SwitchWidget : ContentView
{
    SwitchWidget rootLayout;
    StackLayout frameRoot;

    private void InitializeComponent()
    {
        var frame = new StackLayout
        {
            Margin = new Thickness(8, 8, 8, 8),
            Padding = new Thickness(8, 16, 8, 8),
        };

        var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
        NameScope.SetNameScope(this, nameScope);
        nameScope.RegisterName("rootLayout", this);
        nameScope.RegisterName("frameRoot", frame);
        rootLayout = this;
        frameRoot = frame;

        BackgroundColor = Colors.Transparent;
        frame.BackgroundColor = GetResourceColor("PlainWhite");
        frame.Triggers.Add(CreateTrigger(typeof(StackLayout), "IsNotGray", "True"));
        frame.Triggers.Add(CreateTrigger(typeof(StackLayout), "IsNotGray", "False"));

        var grid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(2, GridUnitType.Star)),
                new ColumnDefinition(GridLength.Star),
            },
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Star),
            },
        };

        // Left column: icon or logo above the value
        var leftStack = new StackLayout { HorizontalOptions = LayoutOptions.Center };
        Grid.SetColumn(leftStack, 0);
        Grid.SetRowSpan(leftStack, 2);

        var iconLabel = new Label
        {
            Margin = new Thickness(0, 8, 0, 10),
            HorizontalOptions = LayoutOptions.Center,
            FontSize = 24,
        };
        Grid.SetColumn(iconLabel, 0);
        Grid.SetRow(iconLabel, 0);
        iconLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowLogo", converter: new InvertedBoolConverter(), source: this));
        iconLabel.SetBinding(Label.TextProperty, new Binding("Icon", source: this));
        iconLabel.SetBinding(Label.FontFamilyProperty, new Binding("IconFamily", source: this));
        iconLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor", source: this));
        iconLabel.Triggers.Add(CreateTrigger(typeof(Label), "IsNotGray", "True", Label.TextColorProperty, GetResourceColor("PrimaryColor")));
        iconLabel.Triggers.Add(CreateTrigger(typeof(Label), "IsNotGray", "False", Label.TextColorProperty, Microsoft.Maui.Graphics.Color.FromArgb("#727578")));
        leftStack.Children.Add(iconLabel);

        var logoImage = new Image
        {
            Margin = new Thickness(0, -8, -8, -8),
            WidthRequest = 100,
            VerticalOptions = LayoutOptions.End,
            HorizontalOptions = LayoutOptions.End,
        };
        Grid.SetColumn(logoImage, 0);
        Grid.SetRow(logoImage, 0);
        logoImage.SetBinding(Image.SourceProperty, new Binding("Logo", source: this));
        logoImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowLogo", source: this));
        leftStack.Children.Add(logoImage);

        var valueLabel = new Label { HorizontalOptions = LayoutOptions.Start };
        Grid.SetRow(valueLabel, 1);
        Grid.SetColumn(valueLabel, 0);
        valueLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowValue", source: this));
        valueLabel.Triggers.Add(CreateTrigger(typeof(Label), "IsNotGray", "True", Label.TextColorProperty, Microsoft.Maui.Graphics.Color.FromArgb("#3C1053")));
        valueLabel.Triggers.Add(CreateTrigger(typeof(Label), "IsNotGray", "False", Label.TextColorProperty, Microsoft.Maui.Graphics.Color.FromArgb("#727578")));

        var valueSpan = new Span { FontSize = 16, FontFamily = "SKSansBlack" };
        valueSpan.SetBinding(Span.TextProperty, new Binding("Value", source: this));
        valueSpan.SetBinding(Span.TextColorProperty, new Binding("TextColor", source: this));

        var spaceSpan = new Span { Text = " ", FontSize = 14, FontFamily = "SKSansRegular" };
        spaceSpan.SetBinding(Span.TextColorProperty, new Binding("TextColor", source: this));

        var unitSpan = new Span { FontSize = 14, FontFamily = "SKSansRegular" };
        unitSpan.SetBinding(Span.TextProperty, new Binding("Unit", source: this));
        unitSpan.SetBinding(Span.TextColorProperty, new Binding("TextColor", source: this));

        var formattedValue = new FormattedString();
        formattedValue.Spans.Add(valueSpan);
        formattedValue.Spans.Add(spaceSpan);
        formattedValue.Spans.Add(unitSpan);
        valueLabel.FormattedText = formattedValue;
        leftStack.Children.Add(valueLabel);

        grid.Children.Add(leftStack);

        // Middle column: title and description
        var textStack = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Margin = new Thickness(24, 0, -40, 0),
        };
        Grid.SetColumn(textStack, 1);
        Grid.SetRowSpan(textStack, 2);

        var titleLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Start,
            FontSize = 16,
            FontFamily = "SKSansBold",
        };
        Grid.SetRow(titleLabel, 0);
        Grid.SetColumn(titleLabel, 1);
        titleLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor", source: this));
        titleLabel.SetBinding(Label.TextProperty, new Binding("TextTitle", source: this));
        titleLabel.Triggers.Add(CreateTrigger(typeof(Label), "IsNotGray", "True", Label.TextColorProperty, GetResourceColor("PrimaryColor")));
        titleLabel.Triggers.Add(CreateTrigger(typeof(Label), "IsNotGray", "False", Label.TextColorProperty, Microsoft.Maui.Graphics.Color.FromArgb("#727578")));
        textStack.Children.Add(titleLabel);

        var descriptionLabel = new Label
        {
            Margin = new Thickness(0, 4, 0, 0),
            VerticalOptions = LayoutOptions.End,
            HorizontalOptions = LayoutOptions.Fill,
            FontSize = 14,
            LineHeight = 1.2,
            FontFamily = "SKSansRegular",
        };
        Grid.SetRow(descriptionLabel, 1);
        Grid.SetColumn(descriptionLabel, 1);
        descriptionLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor", source: this));
        descriptionLabel.SetBinding(Label.TextProperty, new Binding("TextDescription", source: this));
        descriptionLabel.Triggers.Add(CreateTrigger(typeof(Label), "IsNotGray", "True", Label.TextColorProperty, Microsoft.Maui.Graphics.Color.FromArgb("#3C1053")));
        descriptionLabel.Triggers.Add(CreateTrigger(typeof(Label), "IsNotGray", "False", Label.TextColorProperty, Microsoft.Maui.Graphics.Color.FromArgb("#727578")));
        textStack.Children.Add(descriptionLabel);

        grid.Children.Add(textStack);

        // Right column: the toggle
        var toggleSwitch = new CustomSwitch
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.End,
            Margin = new Thickness(16, 12, 0, 8),
            OnColor = Microsoft.Maui.Graphics.Color.FromArgb("#C9B1D0"),
        };
        Grid.SetColumn(toggleSwitch, 2);
        Grid.SetRowSpan(toggleSwitch, 2);
        toggleSwitch.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsNotGray", source: this));
        toggleSwitch.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNotGray", source: this));
        toggleSwitch.SwitchOffColor = GetResourceColor("BackgroundGrey");
        toggleSwitch.SwitchOnColor = GetResourceColor("PrimaryColor");
        toggleSwitch.SwitchThumbColor = GetResourceColor("PlainWhite");
        toggleSwitch.SetBinding(Switch.IsToggledProperty, new Binding("IsToggled", BindingMode.TwoWay, source: this));

        var toggledBehavior = new EventToCommandBehavior { EventName = "Toggled" };
        toggledBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("Command", source: this));
        toggleSwitch.Behaviors.Add(toggledBehavior);

        toggleSwitch.Triggers.Add(CreateTrigger(typeof(CustomSwitch), "IsToggled", "True", Switch.ThumbColorProperty, GetResourceColor("PrimaryColor")));
        toggleSwitch.Triggers.Add(CreateTrigger(typeof(CustomSwitch), "IsToggled", "False", Switch.ThumbColorProperty, Microsoft.Maui.Graphics.Color.FromArgb("#F3F3F3")));
        toggleSwitch.Triggers.Add(CreateTrigger(typeof(CustomSwitch), "IsToggled", "True", CustomSwitch.SwitchOffColorProperty, GetResourceColor("PrimaryColor")));
        toggleSwitch.Triggers.Add(CreateTrigger(typeof(CustomSwitch), "IsToggled", "False", CustomSwitch.SwitchOffColorProperty, Microsoft.Maui.Graphics.Color.FromArgb("#272726")));
        grid.Children.Add(toggleSwitch);

        // Transparent button over the card so a tap runs the command too
        var overlayButton = new Button
        {
            BackgroundColor = Colors.Transparent,
            BorderColor = Colors.Transparent,
        };
        AutomationProperties.SetIsInAccessibleTree(overlayButton, false);
        Grid.SetColumnSpan(overlayButton, 2);
        Grid.SetRowSpan(overlayButton, 2);
        overlayButton.SetBinding(Button.CommandProperty, new Binding("Command", source: this));
        grid.Children.Add(overlayButton);

        frame.Children.Add(grid);
        Content = frame;
    }

    private DataTrigger CreateTrigger(Type targetType, string path, string value, BindableProperty property = null, object setterValue = null)
    {
        var trigger = new DataTrigger(targetType)
        {
            Binding = new Binding(path, source: this),
            Value = value,
        };
        if (property != null)
        {
            trigger.Setters.Add(new Setter { Property = property, Value = setterValue });
        }
        return trigger;
    }

    private static Color GetResourceColor(string key)
    {
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value))
        {
            return (Color)value;
        }
        return null;
    }
}
