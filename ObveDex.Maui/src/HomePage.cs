/*
 * Builds the view for each widget item on the home page: a Widget whose display properties bind to
 * the item's WidgetItemViewModel, while its margin and click and drag-and-drop commands bind to
 * the enclosing HomePage's binding context. Each command gets the item itself as its parameter, so
 * one page-level command can serve every widget.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using ObveDex.Maui.Controls;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Maui
{
	public partial class HomePage : global::ObveDex.Maui.Views.ContentPageBase
	{
		private sealed partial class WidgetTemplate
		{
			/// <summary>
			/// Creates a fresh Widget on each call, so widgets share nothing except what comes
			/// through the page-level bindings.
			/// </summary>
			internal object LoadDataTemplate()
			{
				// Resolves by walking up the visual tree to the nearest HomePage, so page-sourced
				// bindings have no source until the widget is attached under one.
				var pageSource = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(HomePage));

				var widget = new Widget();
				// A relative basis of 0.333 gives each widget about a third of the flex line, so
				// about three fit per row.
				FlexLayout.SetBasis(widget, new FlexBasis(0.333f, true));
				widget.ZIndex = 10;

				widget.SetBinding(Widget.ShowValueProperty, nameof(WidgetItemViewModel.ShowValue));
				// Every widget gets the same margin from the page.
				widget.SetBinding(View.MarginProperty, new Binding("BindingContext.WidgetMargin", source: pageSource));
				widget.SetBinding(Widget.ColorProperty, nameof(WidgetItemViewModel.Color));
				widget.SetBinding(Widget.ShowChargingStatusProperty, nameof(WidgetItemViewModel.ShowChargingStatus));
				widget.SetBinding(Widget.ChargingStatusValueProperty, nameof(WidgetItemViewModel.ChargingStatusValue));
				widget.SetBinding(Widget.IconProperty, nameof(WidgetItemViewModel.Icon));
				widget.SetBinding(Widget.LogoProperty, nameof(WidgetItemViewModel.Logo));
				widget.SetBinding(Widget.ShowLogoProperty, nameof(WidgetItemViewModel.ShowLogo));
				// Sets a fixed font family for the icon glyph.
				widget.IconFamily = "FontAwesome6Pro";
				widget.SetBinding(Widget.ValueProperty, nameof(WidgetItemViewModel.Value));
				widget.SetBinding(SemanticProperties.DescriptionProperty, new Binding(nameof(WidgetItemViewModel.WidgetNameAccessibility), BindingMode.OneWay));
				widget.SetBinding(Widget.UnitProperty, nameof(WidgetItemViewModel.Unit));
				widget.SetBinding(Widget.TextProperty, nameof(WidgetItemViewModel.Text));

				widget.SetBinding(Widget.ClickCommandProperty, new Binding("BindingContext.OpenPageCommand", source: pageSource));
				// The path "." passes the item's whole view model as the command parameter.
				widget.SetBinding(Widget.ClickCommandParameterProperty, new Binding(".", BindingMode.OneWay));
				widget.SetBinding(Widget.DragStartingCommandProperty, new Binding("BindingContext.DragWidgetCommand", source: pageSource));
				widget.SetBinding(Widget.DragStartingCommandParameterProperty, new Binding(".", BindingMode.OneWay));
				widget.SetBinding(Widget.DragOverCommandProperty, new Binding("BindingContext.DragOverWidgetCommand", source: pageSource));
				widget.SetBinding(Widget.DragOverCommandParameterProperty, new Binding(".", BindingMode.OneWay));
				widget.SetBinding(Widget.DragLeaveCommandProperty, new Binding("BindingContext.DragLeaveWidgetCommand", source: pageSource));
				widget.SetBinding(Widget.DragLeaveCommandParameterProperty, new Binding(".", BindingMode.OneWay));
				widget.SetBinding(Widget.DropCommandProperty, new Binding("BindingContext.DropWidgetCommand", source: pageSource));
				widget.SetBinding(Widget.DropCommandParameterProperty, new Binding(".", BindingMode.OneWay));

				return widget;
			}
		}
	}
}
