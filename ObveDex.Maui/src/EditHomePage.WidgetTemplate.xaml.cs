/*
 * Gives EditHomePage a code-built item template. Each item gets a SwitchWidget bound to an
 * EditWidgetItemViewModel, with a separator line stacked underneath that is hidden on the last
 * item. Clicks run ToggleWidgetCommand from the page's own binding context, with the item's view
 * model as the parameter.
 */
using ObveDex.Maui.Controls;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class EditHomePage : ContentPageBase
{
	public EditHomePage()
	{
		InitializeComponent();
	}

	private DataTemplate CreateWidgetItemTemplate()
	{
		// The factory runs once per created item view, so every row gets fresh controls and
		// bindings and nothing is shared between rows.
		return new DataTemplate(() =>
		{
			var switchWidget = new SwitchWidget();
			switchWidget.SetBinding(SwitchWidget.IsToggledProperty, nameof(EditWidgetItemViewModel.IsToggled));
			switchWidget.SetBinding(SwitchWidget.ShowValueProperty, nameof(EditWidgetItemViewModel.ShowValue));
			switchWidget.SetBinding(SwitchWidget.IconProperty, nameof(EditWidgetItemViewModel.Icon));
			switchWidget.SetBinding(SwitchWidget.LogoProperty, nameof(EditWidgetItemViewModel.Logo));
			switchWidget.SetBinding(SwitchWidget.ShowLogoProperty, nameof(EditWidgetItemViewModel.ShowLogo));
			switchWidget.IconFamily = "FontAwesome6Pro";
			switchWidget.SetBinding(SwitchWidget.ValueProperty, nameof(EditWidgetItemViewModel.Value));
			switchWidget.SetBinding(SwitchWidget.UnitProperty, nameof(EditWidgetItemViewModel.Unit));
			switchWidget.SetBinding(SwitchWidget.TextTitleProperty, nameof(EditWidgetItemViewModel.TextTitle));
			switchWidget.SetBinding(SwitchWidget.TextDescriptionProperty, nameof(EditWidgetItemViewModel.TextDescription));
			switchWidget.SetBinding(SwitchWidget.IsNotGrayProperty, nameof(EditWidgetItemViewModel.IsNotGray));
			// The source is the page itself, so the path reads the page's BindingContext and then
			// its ToggleWidgetCommand, whatever the row's own context is.
			switchWidget.SetBinding(SwitchWidget.ClickCommandProperty, new Binding("BindingContext.ToggleWidgetCommand", source: this));
			// "." passes the row's own view model as the command parameter.
			switchWidget.SetBinding(SwitchWidget.ClickCommandParameterProperty, new Binding("."));

			var separator = new BoxView
			{
				BackgroundColor = (Color)App.Current.Resources["PrimaryColor"],
				HeightRequest = 1,
				Margin = new Thickness(16, 0, 16, 0)
			};
			// When IsLastItem is true, the inverted converter hides the line.
			separator.SetBinding(BoxView.IsVisibleProperty, new Binding(nameof(EditWidgetItemViewModel.IsLastItem), converter: new InvertedBoolConverter()));

			// StackLayout places the separator below the switch. A grid would put both in one
			// cell.
			var layout = new StackLayout();
			layout.Children.Add(switchWidget);
			layout.Children.Add(separator);
			return layout;
		});
	}
}
