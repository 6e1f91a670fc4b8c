/*
 * Keeps the home page's list of operating information items in step with what the user has seen
 * elsewhere, and opens the matching page when an item is tapped. Tap handlers from the nearby-info
 * and report view models are attached on each appearance and removed on disappearing. A tapped
 * unseen item is marked seen and parked in OnHoldItem, so that LoadInfoAsync can clear its flag in
 * the list when the user returns.
 */
using System.Runtime.CompilerServices;
using ObveDex.Core.DTOs.Responses;
using ObveDex.Maui.NS_NearbyInfoPage;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;
using ObveDex.Maui.Views.NS_ReportPage;
using ObveDex.Maui.Views.NS_RoutesPage;

namespace ObveDex.Maui;

public partial class HomePage : ContentPageBase
{
    public HomePage()
    {
        InitializeComponent();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        NearbyInfoViewModel.IsPinnedCollectionViewTapped = false; // Reset

        NearbyInfoViewModel.InformationItemTapped += AnyOperatingInformationTapped;
        ReportPageViewModel.ItemToReportTapped += AnyOperatingInformationTapped;
        InfoCollectionView.SelectionChanged += InfoCollectionView_SelectionChanged;

        // Runs after the subscriptions, so taps raised while the list loads are already handled.
        await LoadInfoAsync();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        NearbyInfoViewModel.InformationItemTapped -= AnyOperatingInformationTapped;
        ReportPageViewModel.ItemToReportTapped -= AnyOperatingInformationTapped;
        InfoCollectionView.SelectionChanged -= InfoCollectionView_SelectionChanged;
    }

    // An unseen item has been tapped somewhere else
    private void AnyOperatingInformationTapped(object? sender, OperatingInformationItemViewModel e)
    {
        // A null sender, or a sender that is the NearbyInfoPage type object itself, leaves the
        // list unchanged.
        if (sender == null || sender == typeof(NearbyInfoPage))
            return;

        string tappedId = e.Id;

        // Every entry with the tapped Id is marked seen, and UpdateInInfoCollection then copies
        // that entry's fields onto the first entry with the same Id.
        foreach (OperatingInformationItemViewModel item in InfoCollectionView.ItemsSource.Cast<OperatingInformationItemViewModel>())
        {
            if (item.Id == tappedId)
            {
                item.IsUnseen = false;
                UpdateInInfoCollection(item);
            }
        }
    }

    public void UpdateInInfoCollection(OperatingInformationItemViewModel toUpdate) 
    { 
        // Matches by Id rather than by reference, so a separate object carrying new values can
        // update the shown entry; if no entry matches, nothing changes.
        var itemToUpdate = InfoCollectionView.ItemsSource
            .Cast<OperatingInformationItemViewModel>()
            .FirstOrDefault(x => x.Id == toUpdate.Id);

        if (itemToUpdate != null && toUpdate != null) 
        { 
            itemToUpdate.Title = toUpdate.Title;
            itemToUpdate.StartTime = toUpdate.StartTime;
            itemToUpdate.EndTime = toUpdate.EndTime;
            itemToUpdate.IsUnseen = toUpdate.IsUnseen;
        }
    }

    /* Info (ntfy pushevents) */

    public static OperatingInformationItemViewModel? OnHoldItem { get; set; } = null; // this way advanced usage is not possible bc only one item can be held at a time

    private async Task LoadInfoAsync()
    {
        // There are three cases: the first load fetches from AppState; a parked item has its
        // unseen flag cleared; otherwise SetUnseenForAll is called once no entry is unseen.
        if (!AppState.IsHomeLoaded)
        {
            await AppState.LoadInfoAsync();
        }
        else if (OnHoldItem != null)
        {
            string id = OnHoldItem.Id;
            OnHoldItem = null; // Reset

            foreach (OperatingInformationItemViewModel item in InfoCollectionView.ItemsSource)
            {
                if (((OperatingInformationItemViewModel)item).Id == id)
                {
                    item.IsUnseen = false;
                    break;
                }
            }
        }
        else
        {
            bool anyUnseen = false;
            foreach (var item in InfoCollectionView.ItemsSource)
            {
                if (((OperatingInformationItemViewModel)item).IsUnseen)
                {
                    anyUnseen = true;
                    break;
                }
            }

            if (!anyUnseen)
                AppState.SetUnseenForAll();
        }

        // Whichever branch ran, the list is rebound at the end, so the loops above work on the
        // source that was bound before.
        InfoCollectionView.ItemsSource = AppState.HomeInfoCollection;
    }

    /* Navigation */

    private void InfoCollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        OperatingInformationItemViewModel? selectedItem = e.CurrentSelection.FirstOrDefault() as OperatingInformationItemViewModel;

        // Clearing the selection in NavigateTo fires this event again with nothing selected, and
        // that call stops here.
        if (selectedItem == null)
            return;

        NavigateTo(selectedItem);
    }

    private async void NavigateTo(OperatingInformationItemViewModel selectedItem)
    {
        if (selectedItem.IsUnseen == true)
        {
            selectedItem.IsUnseen = false;
            OnHoldItem = selectedItem;
        }

        // A StopNo of "*" never counts as the same stop; an item for the stop already shown only
        // clears the selection.
        bool isSameStop = NearbyInfoViewModel.StopNo != "*" && selectedItem.StopNo == NearbyInfoViewModel.StopNo;

        // && binds tighter than ||, so Route items and New items with a route go here, New items
        // without a route go to the stop branch, and other types only clear the selection.
        if (selectedItem.Type == PushItemType.New && selectedItem.Route != null || selectedItem.Type == PushItemType.Route)
        {
            if (isSameStop)
            {
                InfoCollectionView.SelectedItem = null;
                return;
            }

            ManageRoutesViewModel.ViewModelTapped = new ViewModels.FavoriteRouteViewModel(selectedItem.Route);
            await Shell.Current.GoToAsync($"{nameof(ManageRoutesPage)}");
        }
        else if (selectedItem.Type == PushItemType.New)
        {
            if (isSameStop)
            {
                InfoCollectionView.SelectedItem = null;
                return;
            }

            NearbyInfoViewModel.StopNo = selectedItem.StopNo;
            await Shell.Current.GoToAsync($"{nameof(NearbyInfoPage)}");
        }
        // Clearing the selection lets the same entry be picked again, because SelectionChanged
        // fires only when the selection changes.
        InfoCollectionView.SelectedItem = null;
    }
}
