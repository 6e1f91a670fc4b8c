/*
 * Shows consumption data from its view model and has the scroll view measure its content again
 * whenever the view model reports a new current period.
 */
using ObveDex.Core;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class ConsumptionPage : ContentPageBase
{
    public ConsumptionPage(ViewModels.ConsumptionViewModel viewModel)
    {
        BindingContext = viewModel;

        InitializeComponent();

        // Runs after InitializeComponent, which creates CategoriesLayout from the markup.
        BindableLayout.SetItemTemplate(CategoriesLayout, CreateEnergyCategoryItemTemplate());
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        var viewModel = BindingContext as ViewModels.ConsumptionViewModel;
        viewModel!.CurrentPeriodChangedEventHandler += CurrentPeriodChangedEvent;
    }

    private void CurrentPeriodChangedEvent(object? sender, EventArgs e)
    {
        RecalculateScrollContent();
    }

    private void RecalculateScrollContent()
    {
        // Queued on the main thread, where layout work has to run, whatever thread raised the
        // event.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            ScrollView.InvalidateMeasure();
        });
    }
}
