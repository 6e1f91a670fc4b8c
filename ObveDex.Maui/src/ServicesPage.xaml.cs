using ObveDex.Maui.ViewModels;

namespace ObveDex.Maui;

/// <summary>
/// Represents the page that displays services for selected subscription.
/// </summary>
public partial class ServicesPage : ObveDex.Maui.Views.ContentPageBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ServicesPage"/> class.
    /// </summary>
    /// <param name="servicesViewModel">The associated <see cref="ServicesViewModel"/>.</param>
    public ServicesPage(ServicesViewModel servicesViewModel)
    {
        InitializeComponent();
        BindingContext = servicesViewModel;
    }
    /// <summary>
    /// Handles the tab index changed event.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event arguments.</param>
    private void Tab_Index_Changed(object sender, Syncfusion.Maui.TabView.TabSelectionChangedEventArgs e)
    {
        ((ServicesViewModel)BindingContext).ServiceSelected = e.NewIndex;
    }
    /// <summary>
    /// Handles the back button pressed event.
    /// </summary>
    /// <returns>true if the event was handled; otherwise, false.</returns>
    protected override bool OnBackButtonPressed()
    {
        ServicesViewModel viewModel = BindingContext as ServicesViewModel;
        viewModel.BackButtonPressed();
        return true;
    }
}
