/*
 * Constructs the home-editing page and gives its eight widget lists, active and inactive per
 * group, one shared row template. The constructor sets the view model, builds the XAML, lets
 * WireControls create the template and attach it to every list, and only then fills in
 * LoadTemplate, which reaches all lists because each holds the same DataTemplate instance. Each
 * row is a SwitchWidget bound to an EditWidgetItemViewModel plus a divider.
 */
using ObveDex.Maui.Controls;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class EditHomePage : ContentPageBase
{
    /// <summary>
    /// The row template that every widget list on the page shares.
    /// </summary>
    DataTemplate EditDataTemplate;

    public EditHomePage(EditHomePageViewModel viewModel)
    {
        var vm = viewModel;
        BindingContext = vm;

        // WireControls must follow InitializeComponent, which assigns the named list fields it
        // reads, and must precede the LoadTemplate assignment below, which would otherwise hit a
        // null EditDataTemplate.
        InitializeComponent();
        WireControls();

        EditDataTemplate.LoadTemplate = () =>
        {
            var stackLayout = new StackLayout();

            var swicthWidget = new SwitchWidget();

            swicthWidget.SetBinding(SwitchWidget.IsToggledProperty, new Binding(nameof(EditWidgetItemViewModel.IsToggled)));
            swicthWidget.SetBinding(SwitchWidget.ShowValueProperty, new Binding(nameof(EditWidgetItemViewModel.ShowValue)));
            swicthWidget.SetBinding(SwitchWidget.IconProperty, new Binding(nameof(EditWidgetItemViewModel.Icon)));
            swicthWidget.SetBinding(SwitchWidget.LogoProperty, new Binding(nameof(EditWidgetItemViewModel.Logo)));
            swicthWidget.SetBinding(SwitchWidget.ShowLogoProperty, new Binding(nameof(EditWidgetItemViewModel.ShowLogo)));
            swicthWidget.IconFamily = "FontAwesome6Pro";
            swicthWidget.SetBinding(SwitchWidget.ValueProperty, new Binding(nameof(EditWidgetItemViewModel.Value)));
            swicthWidget.SetBinding(SwitchWidget.UnitProperty, new Binding(nameof(EditWidgetItemViewModel.Unit)));
            swicthWidget.SetBinding(SwitchWidget.TextTitleProperty, new Binding(nameof(EditWidgetItemViewModel.TextTitle)));
            swicthWidget.SetBinding(SwitchWidget.TextDescriptionProperty, new Binding(nameof(EditWidgetItemViewModel.TextDescription)));
            swicthWidget.SetBinding(SwitchWidget.IsNotGrayProperty, new Binding(nameof(EditWidgetItemViewModel.IsNotGray)));
            // The toggle command lives on the page's view model, so it is reached through the
            // element named EditHomePageRoot; the item itself, from the "." binding, becomes the
            // parameter.
            swicthWidget.SetBinding(SwitchWidget.ClickCommandProperty, new Binding("BindingContext.ToggleWidgetCommand",
                source: FindByName("EditHomePageRoot")));
            swicthWidget.SetBinding(SwitchWidget.ClickCommandParameterProperty, new Binding("."));
            stackLayout.Children.Add(swicthWidget);

            // The colour is read with the application resource indexer, which throws
            // KeyNotFoundException if PrimaryColor is absent.
            var divider = new BoxView
            {
                BackgroundColor = (Color)App.Current.Resources["PrimaryColor"],
                HeightRequest = 1d,
                Margin = new Thickness(16d, 0d, 16d, 0d)
            };
            // Hidden on the item flagged IsLastItem, so no line trails the final row.
            divider.SetBinding(VisualElement.IsVisibleProperty,
                new Binding(nameof(EditWidgetItemViewModel.IsLastItem), converter: new InvertedBoolConverter()));
            stackLayout.Children.Add(divider);

            return stackLayout;
        };
    }

    /// <summary>
    /// Gives every widget list of the page the shared row template.
    /// </summary>
    void WireControls()
    {
        EditDataTemplate = new DataTemplate();

        foreach (var list in new[] { ActiveWidgetsCommonList, ActiveWidgetsHelkollList, ActiveWidgetsSmartControlList, ActiveWidgetsProductionList,
                     InactiveWidgetsCommonList, InactiveWidgetsHelkollList, InactiveWidgetsSmartControlList, InactiveWidgetsProductionList })
        {
            BindableLayout.SetItemTemplate(list, EditDataTemplate);
        }
    }
}
