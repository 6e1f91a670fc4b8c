/*
 * Builds the monitor list page. The page takes its view model, and the look of each list entry is
 * assembled in code rather than markup. For every item in the bindable layout named monitors,
 * LoadDataTemplate builds a card from the item's data: a name button, an on/off switch, lower and
 * upper limit rows, a change button and a separator. Commands that must reach the page's view
 * model rather than the item are bound through the element named MonitorPageRoot, which
 * FindReference finds in the page's name scope. Colors and converters come from FindResource,
 * which checks the page's own resources before the application's.
 */
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui.Controls.Internals;
using ObveDex.Maui.Controls;
using ObveDex.Maui.Resources;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class MonitorPage : ContentPageBase
{
    public MonitorPage(MonitorViewModel viewModel)
    {
        InitializeComponent();
        // The template object keeps the page in parentValues so the factory can look up page
        // resources and named elements later. The DataTemplate calls LoadDataTemplate to produce a
        // fresh view tree for each item.
        BindableLayout.SetItemTemplate(monitors, new DataTemplate(new MonitorItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate));
        // Item cards hold their own item as binding context, so they reach this view model only
        // through the page's BindingContext path.
        BindingContext = viewModel;
    }

    private sealed partial class MonitorItemTemplate
    {
        /// <summary>
        /// Objects searched in order by FindResource and FindReference; the constructor puts only
        /// the page here. A null array counts as empty, so lookups then fall through to application
        /// resources or to null.
        /// </summary>
        internal object[] parentValues;

        /// <summary>
        /// Builds a new tree on every call, so no view is shared between items, and returns the
        /// outer StackLayout. Every string path in the bindings below resolves against that item's
        /// binding context unless a source is given.
        /// </summary>
        internal object LoadDataTemplate()
        {
            var root = new StackLayout();
            // Each card gets its own name scope, so names registered inside one card cannot clash
            // with another card's names or with the page's.
            NameScope.SetNameScope(root, new NameScope());

            var container = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Colors.White
            };
            // The whole card is hidden when the item's CanHaveMonitor is false; its padding also
            // comes from the item.
            container.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanHaveMonitor"));
            container.SetBinding(Microsoft.Maui.Controls.Layout.PaddingProperty, new Binding("Thickness"));

            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Colors.White
            };

            var nameButton = new MultiIconButton
            {
                WidthRequest = 250,
                BackgroundColor = Colors.White
            };
            nameButton.SetBinding(MultiIconButton.HelpTextProperty, new Binding("HelpText"));
            // The negative left margin pulls the icon 10 units left; the text element below gets a
            // negative right margin of 40.
            nameButton.SetValue(MultiIconButton.ElementOneMarginProperty, new Thickness(-10, 0, 0, 0));
            nameButton.SetValue(MultiIconButton.ElementOneHorizontalOptionsProperty, LayoutOptions.Start);
            nameButton.ElementOneAsIconValue = FindResource("HouseSuccessIcon");
            nameButton.ElementOneFamily = "FontAwesome6Pro";
            nameButton.SetValue(MultiIconButton.ElementOneIconSizeProperty, 20d);
            nameButton.SetValue(MultiIconButton.ElementTwoFontSizeProperty, 16d);
            nameButton.SetValue(MultiIconButton.ElementTwoHorizontalOptionsProperty, LayoutOptions.Start);
            nameButton.SetValue(MultiIconButton.ElementTwoMarginProperty, new Thickness(0, 0, -40, 0));
            nameButton.SetBinding(MultiIconButton.ElementTwoAsTextProperty, new Binding("Name"));
            nameButton.ElementTwoFamily = "SKSansRegular";
            header.Children.Add(nameButton);

            // HorizontalOptions EndAndExpand pushes the switch to the right end of the header,
            // past the name button's 250-unit width request.
            var activeSwitch = new CustomSwitch
            {
                IsEnabled = true,
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                OnColor = new Color(0.7882353f, 0.69411767f, 0.8156863f, 1f)
            };
            Grid.SetRow(activeSwitch, 0);
            Grid.SetColumn(activeSwitch, 0);
            // Two-way, so flipping the switch writes Active back to the item. The details block
            // below binds IsVisible to the same Active, so the limit rows and change button show
            // only while the switch is on.
            activeSwitch.SetBinding(Switch.IsToggledProperty, new Binding("Active", BindingMode.TwoWay));
            SemanticProperties.SetDescription(activeSwitch, "ändra bevakning");
            // If the converter key is found in neither dictionary, FindResource returns null and
            // the binding runs without a converter.
            activeSwitch.SetBinding(Switch.ThumbColorProperty, new Binding("SwitchColor", converter: (IValueConverter)FindResource("StringToColorConverter")));
            activeSwitch.SwitchOffColor = (Color)FindResource("BackgroundGrey");
            activeSwitch.SwitchOnColor = (Color)FindResource("PrimaryColor");
            activeSwitch.SwitchThumbColor = (Color)FindResource("PlainWhite");

            var toggledBehavior = new EventToCommandBehavior { EventName = "Toggled" };
            // The source is the element named MonitorPageRoot in the page's name scope, and the
            // path goes through its BindingContext, so the command comes from the page's view
            // model, not the item. The '.' parameter binding passes the item itself, telling the
            // command which entry was toggled.
            toggledBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("BindingContext.ToggleChangedCommand", source: FindReference("MonitorPageRoot")));
            toggledBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding("."));
            activeSwitch.Behaviors.Add(toggledBehavior);
            header.Children.Add(activeSwitch);
            container.Children.Add(header);

            var details = new StackLayout();
            details.SetBinding(VisualElement.IsVisibleProperty, new Binding("Active"));

            var limits = new StackLayout { Orientation = StackOrientation.Vertical };

            var lowerLimitRow = new StackLayout
            {
                BackgroundColor = Colors.White,
                Orientation = StackOrientation.Horizontal
            };
            // The row and its value and unit labels are kept out of the accessibility tree, so the
            // title's bound description is what assistive tools get for the row.
            AutomationProperties.SetIsInAccessibleTree(lowerLimitRow, false);
            // Shown only when the item's LimitValues reports a lower limit. The upper row uses
            // HasUpperLimit the same way, so an item with neither limit shows only the change
            // button under the header.
            lowerLimitRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("LimitValues.HasLowerLimit"));
            lowerLimitRow.SetBinding(View.MarginProperty, new Binding("ThicknessForMonitorValues"));

            var lowerLimitTitle = new Label
            {
                TextColor = (Color)FindResource("DarkPrimaryColor"),
                FontFamily = "SKSansRegular",
                FontSize = 16,
                Text = Strings.Monitor_Value_Under,
                Margin = new Thickness(0, 10, 0, 5),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            AutomationProperties.SetIsInAccessibleTree(lowerLimitTitle, true);
            lowerLimitTitle.SetBinding(SemanticProperties.DescriptionProperty, new Binding("AcessibilityLowLabelText"));
            lowerLimitRow.Children.Add(lowerLimitTitle);

            var lowerLimitValue = new Label
            {
                TextColor = (Color)FindResource("DarkPrimaryColor"),
                FontFamily = "SKSansBold",
                FontSize = 16,
                Margin = new Thickness(0, 10, 0, 5)
            };
            AutomationProperties.SetIsInAccessibleTree(lowerLimitValue, false);
            // Only the number comes from the item; the words before and after it are fixed
            // localized strings.
            lowerLimitValue.SetBinding(Label.TextProperty, new Binding("LimitValues.LowerLimitString"));
            lowerLimitRow.Children.Add(lowerLimitValue);

            var lowerLimitUnit = new Label
            {
                TextColor = (Color)FindResource("DarkPrimaryColor"),
                FontFamily = "SKSansRegular",
                FontSize = 16,
                Text = Strings.Monitor_Value_Type,
                Margin = new Thickness(0, 10, 0, 5)
            };
            AutomationProperties.SetIsInAccessibleTree(lowerLimitUnit, false);
            lowerLimitRow.Children.Add(lowerLimitUnit);
            limits.Children.Add(lowerLimitRow);

            // Mirrors the lower-limit row, with the upper limit's visibility flag, texts and
            // accessibility description.
            var upperLimitRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            upperLimitRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("LimitValues.HasUpperLimit"));
            upperLimitRow.SetBinding(View.MarginProperty, new Binding("ThicknessForMonitorValues"));

            var upperLimitTitle = new Label
            {
                TextColor = (Color)FindResource("DarkPrimaryColor"),
                FontFamily = "SKSansRegular",
                FontSize = 16,
                Text = Strings.Monitor_Value_Over,
                Margin = new Thickness(0, 10, 0, 5),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            AutomationProperties.SetIsInAccessibleTree(upperLimitTitle, true);
            upperLimitTitle.SetBinding(SemanticProperties.DescriptionProperty, new Binding("AcessibilityHighLabelText"));
            upperLimitRow.Children.Add(upperLimitTitle);

            var upperLimitValue = new Label
            {
                TextColor = (Color)FindResource("DarkPrimaryColor"),
                FontFamily = "SKSansBold",
                FontSize = 16,
                Margin = new Thickness(0, 10, 0, 5)
            };
            AutomationProperties.SetIsInAccessibleTree(upperLimitValue, false);
            upperLimitValue.SetBinding(Label.TextProperty, new Binding("LimitValues.UpperLimitString"));
            upperLimitRow.Children.Add(upperLimitValue);

            var upperLimitUnit = new Label
            {
                TextColor = (Color)FindResource("DarkPrimaryColor"),
                FontFamily = "SKSansRegular",
                FontSize = 16,
                Text = Strings.Monitor_Value_Type,
                Margin = new Thickness(0, 10, 0, 5)
            };
            AutomationProperties.SetIsInAccessibleTree(upperLimitUnit, false);
            upperLimitRow.Children.Add(upperLimitUnit);
            limits.Children.Add(upperLimitRow);

            var buttonRow = new StackLayout { Margin = new Thickness(0, 10, 0, 10) };
            var changeButton = new MonitorButton();
            changeButton.SetValue(StandardButton.HelpTextProperty, "Ändra gränsvärden. Knapp., Öppnar Popup");
            changeButton.SetValue(StandardButton.TextProperty, Strings.Monitor_Change_Button);
            // Same pattern as the switch: the command is taken from the page's view model and
            // receives the item as its parameter.
            changeButton.SetBinding(StandardButton.ClickCommandProperty, new Binding("BindingContext.ChangeLimitValues", source: FindReference("MonitorPageRoot")));
            changeButton.SetBinding(StandardButton.ClickCommandParameterProperty, new Binding("."));
            buttonRow.Children.Add(changeButton);
            limits.Children.Add(buttonRow);
            details.Children.Add(limits);
            container.Children.Add(details);

            var separator = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1,
                Color = new Color(0.7647059f, 0.70980394f, 0.80784315f, 1f),
                Margin = new Thickness(5, 5, 0, 5)
            };
            // The separator is hidden on the entry whose IsLastItem is true, through the converter
            // registered as InvertedBoolConverter.
            separator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLastItem", converter: (IValueConverter)FindResource("InvertedBoolConverter")));
            container.Children.Add(separator);
            root.Children.Add(container);
            return root;
        }

        /// <summary>
        /// Returns the first match for key. The page's own ResourceDictionary is checked first,
        /// then the application's. Only each listed element's own Resources is read, not those of
        /// its ancestors. A key found nowhere gives null.
        /// </summary>
        private object FindResource(string key)
        {
            foreach (var parent in parentValues ?? Array.Empty<object>())
            {
                if (parent is VisualElement provider
                    && provider.Resources.TryGetValue(key, out var value))
                    return value;
            }

            // Application.Current can be null, for example outside a running app; the
            // null-conditional makes that case fall through to null instead of throwing.
            if (Application.Current?.Resources is ResourceDictionary appResources
                && appResources.TryGetValue(key, out var appValue))
                return appValue;

            return null;
        }

        /// <summary>
        /// Finds a named element through the name scope attached to each object in parentValues,
        /// and returns null if no scope holds the name. Each card's own name scope set in
        /// LoadDataTemplate is not searched, only the page's.
        /// </summary>
        private object FindReference(string name)
        {
            foreach (var parent in parentValues ?? Array.Empty<object>())
            {
                // Objects without an attached name scope are skipped; the first scope that knows
                // the name wins.
                if (parent is BindableObject bindable
                    && NameScope.GetNameScope(bindable) is INameScope scope
                    && scope.FindByName(name) is object found)
                    return found;
            }

            return null;
        }
    }
}
