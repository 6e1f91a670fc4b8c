/*
 * Builds the view for one checkpoint row: a white grid holding an icon label and a title label,
 * both bound by path to the row's data context (IconId, Title, IsBold). Data triggers on IsBold
 * switch both labels to bold font families and the DarkPrimaryColor resource.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class ErrorReportPage : ContentPageBase {
    private sealed partial class CheckPointTemplate {
        /// <summary>
        /// Each call creates new controls, so no view instance is shared between rows.
        /// </summary>
        internal object LoadDataTemplate() {
            Grid grid = new Grid() {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Colors.White,
                Margin = new Thickness(0, 0, 0, 0),
            };
            Label IconId = new Label() {
                FontSize = 18,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(8, 6, 0, 0),
                FontFamily = "FontAwesome6Pro",
            };
            Grid.SetColumn(IconId, 0);
            // Keeps the icon glyph out of screen reader output, so only the title is announced.
            AutomationProperties.SetIsInAccessibleTree(IconId, false);
            // The binding has no Source, so it resolves against the label's inherited
            // BindingContext, which is the row's item.
            IconId.SetBinding(Label.TextProperty, new Binding() {
                Path = "IconId",
            });
            DataTrigger dt = new DataTrigger(typeof(Label)) {
                Binding = new Binding() {
                    Path = "IsBold",
                },
                Value = "True",
            };
            // The colour is read once, when the template is built; the resource indexer throws if
            // the key is missing.
            dt.Setters.Add(new Setter() {
                Property = Label.TextColorProperty,
                Value = Application.Current.Resources["DarkPrimaryColor"],
            });
            // When IsBold stops matching, the trigger's setters are undone and FontAwesome6Pro and
            // the default colour come back.
            dt.Setters.Add(new Setter() {
                Property = Label.FontFamilyProperty,
                Value = "FontAwesome6Pro-Solid",
            });
            IconId.Triggers.Add(dt);
            grid.Children.Add(IconId);
            Label Title = new Label() {
                FontSize = 16,
                Margin = new Thickness(28, 4, 0, 5),
            };
            Grid.SetColumn(Title, 1);
            Title.SetBinding(Label.TextProperty, new Binding() {
                Path = "Title",
            });
            DataTrigger titleTrigger = new DataTrigger(typeof(Label)) {
                Binding = new Binding() {
                    Path = "IsBold",
                },
                Value = "True",
            };
            titleTrigger.Setters.Add(new Setter() {
                Property = Label.FontFamilyProperty,
                Value = "SKSansBold",
            });
            titleTrigger.Setters.Add(new Setter() {
                Property = Label.TextColorProperty,
                Value = Application.Current.Resources["DarkPrimaryColor"],
            });
            Title.Triggers.Add(titleTrigger);
            grid.Children.Add(Title);
            return grid;
        }
    }
}
