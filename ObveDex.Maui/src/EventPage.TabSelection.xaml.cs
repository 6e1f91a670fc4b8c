/*
 * Handles tab changes on the event page by walking from the selected tab to its monitors
 * collection, passing it to the event model's command, then logging.
 */
using ObveDex.Maui.Extensions;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;
using ObveDex.Maui.Views.Events.EventTemplates;
using Syncfusion.Maui.TabView;

namespace ObveDex.Maui;

public partial class EventPage : ContentPageBase
{
    private void TabView_SelectionChanged(object sender, TabSelectionChangedEventArgs e)
    {
        // Every nested pattern must match; if any layer differs, the command is skipped but the
        // log line still runs.
        if (sender is TabView viewTabBar
            && viewTabBar.SelectedItem is TabViewItem viewTabBarItem
            && viewTabBarItem.Content is SwipeableGridContainer swipeContainer
            && swipeContainer.Content is CollectionView collection
            && collection.ItemsSource is MonitorsCollectionView monitors)
        {
            // Skipped entirely while eventModel is null.
            eventModel?.SetSelectedMonitorsCommand.Execute(monitors);
        }

        Console.WriteLine("TabView_SelectionChanged: " + eventModel?.SelectedMonitorOverviewList[0].TabHeader + ", " + eventModel?.SelectedMonitorOverviewList.Count);
    }
}
