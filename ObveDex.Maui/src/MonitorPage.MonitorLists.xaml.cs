/*
 * Builds the page's grouped monitor list from cached organisations, reading an organisation's
 * monitors from file when its cached list is empty. InitializeData hands each organisation to
 * FillMonitorLists, which builds one collection tagged with the organisation name and adds it only
 * if non-empty. The collection of collections becomes the ListView source. A favourites builder
 * uses the same cache-then-file fallback, and a toast helper shows a fixed message.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CommunityToolkit.Maui.Alerts;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using ObveDex.Maui.Helpers;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;
using ObveDex.Maui.Views.Chaser;

namespace ObveDex.Maui;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MonitorPage : ContentPageBase
{
    /// <summary>
    /// Set only after ItemsSource is assigned, so later calls keep the existing list instead of
    /// rebuilding it.
    /// </summary>
    private bool _initialized;

    private void InitializeData()
    {
        if (_initialized) return;

        var monitors = new ObservableCollection<ObservableCollection<MonitorViewItem>?>();

        foreach (var organisation in Api.Cache.GetOrganisationsFromCache())
            FillMonitorLists(monitors, organisation);

        ListView.ItemsSource = monitors;

        _initialized = true;
    }

    private ObservableCollection<MonitorViewItem>? GetFavouritesList(int userGroupId = 0)
    {
        // The default zero selects the organisation guid; any other value selects the user guid,
        // and the id is not used further.
        var guid = userGroupId is 0 ? Api.OrganizationGuid : Api.UserGuid;

        var groupMonitors = Api.Cache.GetMonitorsFromCache(guid);

        if (groupMonitors is null || groupMonitors.Count is 0)
            groupMonitors = Api.Cache.GetMonitorsFromFile(true, guid);

        if (groupMonitors is null || groupMonitors.Count is 0)
            return null;

        var monitors = new ObservableCollection<MonitorViewItem>();

        foreach (var monitor in groupMonitors)
            FillMonitorList(monitors, monitor, Constants.GenericHeaders.Favorites);

        // Null rather than an empty list, matching the result when neither cache nor file has
        // monitors.
        return monitors.Count is 0 ? null : monitors;
    }

    private void FillMonitorLists(ICollection<ObservableCollection<MonitorViewItem>?> listOfLists, OrganisationViewItem org)
    {
        if (org.OrganisationMonitors is null || org.OrganisationMonitors.Count == 0)
        {
            var orgId = org.OrganisationGuid;
            // Stored on the organisation item so later passes skip the file read.
            org.OrganisationMonitors = Api.Cache.GetMonitorsFromFile(false, orgId);
        }

        if (org.OrganisationMonitors is null || org.OrganisationMonitors.Count == 0)
            return;

        var monitors = new ObservableCollection<MonitorViewItem>();

        foreach (var monitor in org.OrganisationMonitors)
        {
            FillMonitorList(monitors, monitor, org.OrganisationName);
        }

        // Skipping empty groups keeps the list from showing a header with no rows.
        if (monitors.Count > 0)
            listOfLists.Add(monitors);
    }

    private static void FillMonitorList(ICollection<MonitorViewItem> monitors, MonitorViewItem monitor, string header)
    {
        monitors.Add(monitor);
        monitors[monitors.Count - 1].GroupHeader = header;
    }

    private void ToastTest()
    {
        // While offline, the toast is shown only if a user device is cached.
        if (!Api.IsConnected)
        {
            var device = Api.Cache.GetUserDeviceFromCache();
            if (device is null)
                return;
        }

        var message = "Testmeddelande";

        var toast = Toast.Make(message, CommunityToolkit.Maui.Core.ToastDuration.Long, 16);
        toast.Show();
    }
}
