/*
 * Exposes ConsumptionViewModel values as properties of ConsumptionPage itself, so bindings that
 * target the page reach the view model's data. Each getter casts BindingContext to
 * ConsumptionViewModel and falls back to a default when the context is null or of another type.
 * Each setter forwards the value only when the context is that view model, and otherwise drops the
 * write. The page stores no state of its own, so every read reflects the current BindingContext.
 */
using ObveDex.Maui.Views;
using ObveDex.Maui.ViewModels;
using Microsoft.Maui.Controls.Shapes;
using System.Windows.Input;
using CommunityToolkit.Maui.Views;

namespace ObveDex.Maui;

public partial class ConsumptionPage : ContentPageBase
{
    // El Consumption
    public string ElConsumptiontAccessibility => (this.BindingContext as ConsumptionViewModel)?.ElConsumptiontAccessibility ?? string.Empty;
    /// <summary>
    /// Has no fallback, so it yields null whenever BindingContext is not a ConsumptionViewModel.
    /// </summary>
    public ICommand OpenConsumptionCommand => (this.BindingContext as ConsumptionViewModel)?.OpenConsumptionCommand;
    public string ElConsumption
    {
        // Numeric-looking text falls back to "0", while the unit and accessibility strings fall
        // back to an empty string.
        get => (this.BindingContext as ConsumptionViewModel)?.ElConsumption ?? "0";
        set
        {
            // Without a view model the assigned value is discarded, so a later read returns the
            // "0" fallback rather than what was written.
            if (this.BindingContext is ConsumptionViewModel vm)
                vm.ElConsumption = value;
        }
    }

    public string ElConsumptionUnit
    {
        get => (this.BindingContext as ConsumptionViewModel)?.ElConsumptionUnit ?? string.Empty;
        set
        {
            if (this.BindingContext is ConsumptionViewModel vm)
                vm.ElConsumptionUnit = value;
        }
    }

    public bool HasFjarrvarme
    {
        get => (this.BindingContext as ConsumptionViewModel)?.HasFjarrvarme ?? false;
        set
        {
            if (this.BindingContext is ConsumptionViewModel vm)
                vm.HasFjarrvarme = value;
        }
    }

    /// <summary>
    /// Reads and writes the same HasFjarrvarme flag as the property above, so setting either one
    /// changes both.
    /// </summary>
    public bool HasFjarrvarme2
    {
        get => (this.BindingContext as ConsumptionViewModel)?.HasFjarrvarme ?? false;
        set
        {
            if (this.BindingContext is ConsumptionViewModel vm)
                vm.HasFjarrvarme = value;
        }
    }

    /// <summary>
    /// Returns the same OpenConsumptionCommand as the other command properties, under a separate
    /// name.
    /// </summary>
    public ICommand OpenConsumptionCommand2 => (this.BindingContext as ConsumptionViewModel)?.OpenConsumptionCommand;
    /// <summary>
    /// Forwards to FjarrConsumptiontAccessibility, whose name differs from this page property's
    /// name.
    /// </summary>
    public string FjarrvarmeConsumptiontAccessibility => (this.BindingContext as ConsumptionViewModel)?.FjarrConsumptiontAccessibility ?? string.Empty;
    public string FjarrvarmeConsumption
    {
        get => (this.BindingContext as ConsumptionViewModel)?.FjarrvarmeConsumption ?? "0";
        set
        {
            if (this.BindingContext is ConsumptionViewModel vm)
                vm.FjarrvarmeConsumption = value;
        }
    }

    public string FjarrvarmeConsumptionUnit
    {
        get => (this.BindingContext as ConsumptionViewModel)?.FjarrvarmeConsumptionUnit ?? string.Empty;
        set
        {
            if (this.BindingContext is ConsumptionViewModel vm)
                vm.FjarrvarmeConsumptionUnit = value;
        }
    }

    public bool HasElProduction
    {
        get => (this.BindingContext as ConsumptionViewModel)?.HasElProduction ?? false;
        set
        {
            if (this.BindingContext is ConsumptionViewModel vm)
                vm.HasElProduction = value;
        }
    }

    /// <summary>
    /// Shares the HasElProduction flag with the property above, so the two always read the same
    /// value.
    /// </summary>
    public bool HasElProduction2
    {
        get => (this.BindingContext as ConsumptionViewModel)?.HasElProduction ?? false;
        set
        {
            if (this.BindingContext is ConsumptionViewModel vm)
                vm.HasElProduction = value;
        }
    }

    public ICommand OpenConsumptionCommand3 => (this.BindingContext as ConsumptionViewModel)?.OpenConsumptionCommand;
    public string ElProdAccessibility => (this.BindingContext as ConsumptionViewModel)?.ElProdAccessibility ?? string.Empty;
    public string ElProduction
    {
        get => (this.BindingContext as ConsumptionViewModel)?.ElProduction ?? "0";
        set
        {
            if (this.BindingContext is ConsumptionViewModel vm)
                vm.ElProduction = value;
        }
    }

    public string ElProductionUnit
    {
        get => (this.BindingContext as ConsumptionViewModel)?.ElProductionUnit ?? string.Empty;
        set
        {
            if (this.BindingContext is ConsumptionViewModel vm)
                vm.ElProductionUnit = value;
        }
    }

    /// <summary>
    /// Read-only, so it offers no way to change ShowSmartInsights from the page.
    /// </summary>
    public bool ShowSmartInsights2 => (this.BindingContext as ConsumptionViewModel)?.ShowSmartInsights ?? false;

    public bool IsBusyLoadHomeProfileCompletion
    {
        get => (this.BindingContext as ConsumptionViewModel)?.IsBusyLoadHomeProfileCompletion ?? false;
        set
        {
            // Skips the assignment when the value is unchanged, so the view model's setter runs
            // only on a real change.
            if (this.BindingContext is ConsumptionViewModel vm && vm.IsBusyLoadHomeProfileCompletion != value)
                vm.IsBusyLoadHomeProfileCompletion = value;
        }
    }

    /// <summary>
    /// Yields null when no ConsumptionViewModel is bound.
    /// </summary>
    public ICommand OpenHomeProfileCommand2 => (this.BindingContext as ConsumptionViewModel)?.OpenHomeProfileCommand;
}
