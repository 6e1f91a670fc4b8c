/*
 * Builds one row of the widget lists in code: a SwitchWidget bound to the item's properties,
 * followed by a thin divider. The toggle command is read from the view model of the element named
 * EditHomePageRoot, found through _scope0, while the item itself is passed as the command
 * parameter. FindResource looks up the divider colour in the parentValues elements first and then
 * in the application resources.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using ObveDex.Maui.Controls;

namespace ObveDex.Maui
{
    public partial class EditHomePage : ObveDex.Maui.Views.ContentPageBase
    {
        private sealed partial class WidgetRowTemplate
        {
            internal object LoadDataTemplate()
            {
                var layout = new StackLayout();

                var switchWidget = new SwitchWidget();
                // Bindings without a source resolve against the row's binding context, which is
                // the list item.
                switchWidget.SetBinding(SwitchWidget.IsToggledProperty, new Binding("IsToggled"));
                switchWidget.SetBinding(SwitchWidget.ShowValueProperty, new Binding("ShowValue"));
                switchWidget.SetBinding(SwitchWidget.IconProperty, new Binding("Icon"));
                switchWidget.SetBinding(SwitchWidget.LogoProperty, new Binding("Logo"));
                switchWidget.SetBinding(SwitchWidget.ShowLogoProperty, new Binding("ShowLogo"));
                switchWidget.IconFamily = "FontAwesome6Pro";
                switchWidget.SetBinding(SwitchWidget.ValueProperty, new Binding("Value"));
                switchWidget.SetBinding(SwitchWidget.UnitProperty, new Binding("Unit"));
                switchWidget.SetBinding(SwitchWidget.TextTitleProperty, new Binding("TextTitle"));
                switchWidget.SetBinding(SwitchWidget.TextDescriptionProperty, new Binding("TextDescription"));
                switchWidget.SetBinding(SwitchWidget.IsNotGrayProperty, new Binding("IsNotGray"));
                // The command belongs to the page rather than the item, so the binding goes
                // through the named root and its BindingContext.
                switchWidget.SetBinding(SwitchWidget.ClickCommandProperty,
                    new Binding("BindingContext.ToggleWidgetCommand", source: _scope0.FindByName("EditHomePageRoot")));
                switchWidget.SetBinding(SwitchWidget.ClickCommandParameterProperty, new Binding("."));
                layout.Children.Add(switchWidget);

                var divider = new BoxView
                {
                    BackgroundColor = (Color)FindResource("PrimaryColor"),
                    HeightRequest = 1d,
                    Margin = new Thickness(16d, 0d, 16d, 0d)
                };
                // The inverted converter hides the divider for the item whose IsLastItem is true,
                // so no line follows the final row.
                divider.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("IsLastItem", converter: new InvertedBoolConverter()));
                layout.Children.Add(divider);

                return layout;
            }

            private object FindResource(string key)
            {
                // Searches the elements in parentValues in order and returns the first match, so a
                // nearer resource wins over the application one; a key found nowhere gives null.
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value))
                        return value;
                }

                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;

                return null;
            }
        }
    }
}
