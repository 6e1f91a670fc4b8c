/*
 * One event of the event feed: its icon, title, texts and unseen badge, and the button that opens
 * the event's source through the feed's OpenPageCommand.
 */
namespace ObveDex.Maui.Controls;

public partial class EventCardControl : ContentView
{
    public EventCardControl()
    {
        InitializeComponent();
    }
}
