/*
 * Builds the event page: the eventGroups layout gets a data template backed by
 * CreateEventGroupView before the injected view model becomes the BindingContext.
 */
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;
public partial class EventPage : ContentPageBase
{
    public EventPage(EventViewModel viewModel)
    {
        InitializeComponent();
        BindableLayout.SetItemTemplate(eventGroups, new DataTemplate(CreateEventGroupView));
        BindingContext = viewModel;
    }

    private View CreateEventItemView() => new Controls.EventCardControl();
}
