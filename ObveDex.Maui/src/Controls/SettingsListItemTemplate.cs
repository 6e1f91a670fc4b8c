/*
 * Builds one row of a settings list in code. The row holds a SwitchWidget whose display properties
 * are bound by path to the row's binding context, and a thin separator line laid over the switch's
 * bottom edge. Item data flows one way into the widget. A click runs ToggleWidgetCommand, looked
 * up through the nearest EditHomePage ancestor, with the row's item as the parameter, so the click
 * binding resolves only when the row sits inside an EditHomePage.
 */
using System.Runtime.CompilerServices;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Maui.Controls;

public class SettingsListItemTemplate : Grid
{
    public SettingsListItemTemplate()
	{
        var switchWidget = new SwitchWidget();
        switchWidget.IconFamily = "FontAwesome6Pro";

        // The separator is 1 unit high, inset 16 on the left and right, and pinned to the bottom
        // of the grid cell. Neither child gets a row or column, so both share cell 0,0 and this
        // line overlays the switch's lower edge.
        var boxView = new BoxView()
        {
            BackgroundColor = (Color)App.Current.Resources["PrimaryColor"],
            HeightRequest = 1,
            Margin = new Thickness(16,0,16,0),
            VerticalOptions = LayoutOptions.End
        };

        // The inverted converter turns IsLastItem true into IsVisible false, so the final row
        // draws no trailing line.
        boxView.SetBinding(IsVisibleProperty, new Binding() {
            Path = "IsLastItem",
            Converter = new InvertedBoolConverter()
        });


        // Path "." binds the parameter to the whole binding context, so the command receives the
        // row's item itself rather than one of its properties.
        switchWidget.SetBinding(SwitchWidget.ClickCommandParameterProperty, new Binding() 
        {
            Mode = BindingMode.Default,
            Path=".",
        });
        // The source is the binding context of the nearest EditHomePage ancestor, and the path is
        // read from there. Every row therefore reaches the same page-level command.
        switchWidget.SetBinding(SwitchWidget.ClickCommandProperty, new Binding()
        {
            Mode = BindingMode.Default,
            Path="BindingContext.ToggleWidgetCommand",
            Source = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(EditHomePage))
        });
        switchWidget.SetBinding(SwitchWidget.TextDescriptionProperty, new Binding() {
            Mode = BindingMode.OneWay,
            Path = "TextDescription"
        });
        switchWidget.SetBinding(SwitchWidget.TextTitleProperty, new Binding()
        {
            Path = "TextTitle",
            Mode = BindingMode.OneWay,
            
        });
        switchWidget.SetBinding(SwitchWidget.UnitProperty, new Binding()
        {
            Path = "Unit",
            Mode = BindingMode.OneWay
        });
        switchWidget.SetBinding(SwitchWidget.ValueProperty, new Binding()
        {
            Path = "Value",
            Mode = BindingMode.OneWay
        });
        switchWidget.SetBinding(SwitchWidget.ShowLogoProperty, new Binding()
        {
            Path = "ShowLogo",
            Mode = BindingMode.OneWay
        });
        switchWidget.SetBinding(SwitchWidget.LogoProperty, new Binding()
        {
            Path = "Logo",
            Mode = BindingMode.OneWay
        });
        switchWidget.SetBinding(SwitchWidget.IconProperty, new Binding()
        {
            Path = "Icon",
            Mode = BindingMode.OneWay

        });
        switchWidget.SetBinding(SwitchWidget.ShowValueProperty, new Binding()
        {
            Path = "ShowValue",
            Mode = BindingMode.OneWay
        });
        // With OneWay, the widget's IsToggled follows the item and is never written back. A click
        // reaches the item only through ClickCommand.
        switchWidget.SetBinding(SwitchWidget.IsToggledProperty, new Binding() 
        {
            Path = "IsToggled",
            Mode = BindingMode.OneWay,
        });
        switchWidget.SetBinding(SwitchWidget.IsNotGrayProperty, new Binding()
        {
            Path = "IsNotGray",
            Mode = BindingMode.OneWay,
        });
        // Add order sets drawing order: the separator is added last, so it draws above the switch.
        Children.Add(switchWidget);
        Children.Add(boxView);
    }

}
