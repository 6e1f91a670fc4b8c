/*
 * Wires the agreements page to its view model so that a title and a sign section for the first and
 * second add-ons follow the selected add-on. The constructor stores the view model and builds the
 * XAML components. It then subscribes to the view model's PageIsAppearing stream, and the title,
 * visibility and feedback bindings are attached only when that stream emits. Each sign section
 * gets one multi-binding for visibility and one for its title text.
 */
using Microsoft.Extensions.DependencyInjection;

using ObveDex.Core.Pages;
using ObveDex.Maui.Helpers;
using ObveDex.Maui.Views;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Maui;

public partial class AgreementsPage : ContentPageBase
{
    /// <summary>
    /// Creates a new instance of AgreementsPage with dependencies injected via DI.
    /// </summary>
    /// <param name="vm">The view model for this page.</param>
    public AgreementsPage(AgreementsViewModel vm)
    {
        ShowTitleAndFilter = true;
        ViewModel = vm;

        InitializeComponent();

        // Bindings are created each time PageIsAppearing emits rather than once at construction,
        // and the emitted value x is not used.
        vm.PageIsAppearing.Subscribe(x =>
        {
            SetBinding(TitleProperty, nameof(vm.Title));

            // Feeds IsFirstSignedAddon and the inverted IsAddonSigned flag of the selected add-on
            // into ConditionalValuesConverter, with true as the parameter.
            SetBinding(FirstSignLayoutVisibleProperty, new MultiBinding()
            {
                Bindings = [
                    new Binding(nameof(vm.SelectedAddonItem)+"."+nameof(AddonOfferItemViewModel.IsFirstSignedAddon), source: vm),
                    new Binding(nameof(vm.SelectedAddonItem)+"."+nameof(AddonOfferItemViewModel.IsAddonSigned), source: vm, converter: new DynamicConverter(x=> ((bool)x) == false))
                ],
                Converter = new ConditionalValuesConverter(),
                ConverterParameter = true
            });

            // The third inner binding discards the add-on Name and yields the localized
            // first-add-on title. FallbackValue supplies the same text when the multi-binding
            // produces no value.
            SetBinding(FirstSignTitleProperty, new MultiBinding()
            {
                Bindings = [
                    new Binding(nameof(vm.ShowSigningFeedback), source: vm),
                    new Binding(nameof(vm.SelectedAddonItem)+"."+nameof(AddonOfferItemViewModel.SigningFeedback), source: vm),
                    new Binding(nameof(vm.SelectedAddonItem)+"."+nameof(AddonOfferItemViewModel.Name), source: vm, converter: new DynamicConverter(x=> LocaleProvider["Page.Agreements.FirstAddonTitle"]))
                ],
                Converter = new ConditionalValuesConverter(),
                ConverterParameter = NavigationParameters.Empty,
                FallbackValue = LocaleProvider["Page.Agreements.FirstAddonTitle"]
            });

            // Differs from the first section's visibility binding in that IsFirstSignedAddon is
            // inverted too, so both inputs are checked for false.
            SetBinding(SecondSignLayoutVisibleProperty, new MultiBinding()
            {
                Bindings = [
                    new Binding(nameof(vm.SelectedAddonItem)+"."+nameof(AddonOfferItemViewModel.IsFirstSignedAddon), source: vm, converter: new DynamicConverter(x=> ((bool)x) == false)),
                    new Binding(nameof(vm.SelectedAddonItem)+"."+nameof(AddonOfferItemViewModel.IsAddonSigned), source: vm, converter: new DynamicConverter(x=> ((bool)x) == false))
                ],
                Converter = new ConditionalValuesConverter(),
                ConverterParameter = true
            });

            // Same shape as the first title binding, but uses the second-add-on localization key
            // for both the Name converter and the fallback.
            SetBinding(SecondSignTitleProperty, new MultiBinding()
            {
                Bindings = [
                    new Binding(nameof(vm.ShowSigningFeedback), source: vm),
                    new Binding(nameof(vm.SelectedAddonItem)+"."+nameof(AddonOfferItemViewModel.SigningFeedback), source: vm),
                    new Binding(nameof(vm.SelectedAddonItem)+"."+nameof(AddonOfferItemViewModel.Name), source: vm, converter: new DynamicConverter(x=> LocaleProvider["Page.Agreements.SecondAddonTitle"]))
                ],
                Converter = new ConditionalValuesConverter(),
                ConverterParameter = NavigationParameters.Empty,
                FallbackValue = LocaleProvider["Page.Agreements.SecondAddonTitle"]
            });
        });
    }
}
