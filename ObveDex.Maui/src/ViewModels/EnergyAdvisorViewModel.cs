/*
 * A view model for an energy advice screen. It loads advices for the current subscription, groups
 * them by activation month into EnergyAdvices, and copies into FilteredEnergyAdvices the items
 * that match whichever of three status tabs is selected. The accept and close commands change an
 * advice's status locally first: they await the BordersAnimated handler, refilter, and then send
 * the new status to ISmartInsightsService. If that request does not produce a result, they restore
 * the old status and refilter. Any change to the master list or to the tab flags is followed by
 * FilterEnergyAdvices, which also sets the empty-state texts.
 */
using CommunityToolkit.Maui.Views;
using MvvmHelpers;
using System.Windows.Input;
using ObveDex.Core;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.Enums;
using ObveDex.Maui.Controls.CustomPopups;
using ObveDex.Maui.Helpers;

namespace ObveDex.Maui.ViewModels;

/// <summary>
/// Shell navigation copies the "sourcePagePath" query parameter into SourcePagePath, which
/// BackButtonPressed later uses as its return route.
/// </summary>
[QueryProperty("SourcePagePath", "sourcePagePath")]
public class EnergyAdvisorViewModel : BaseViewModel
{
    /// <summary>
    /// Backing fields for the commands below; each command is created the first time its getter
    /// runs and then reused.
    /// </summary>
    private ICommand closeEnergyAdviceCommand;
    private ICommand acceptEnergyAdviceCommand;
    private ICommand setSelectedAdvicesCommand;
    private ICommand backButtonPressedCommand;

    /// <summary>
    /// Master list of month groups as loaded; the command handlers swap individual items here after
    /// a successful status update, and every filter pass reads from it.
    /// </summary>
    public ObservableRangeCollection<EnergyAdviceGroup> EnergyAdvices { get; } = new();
    /// <summary>
    /// What the view shows: copies of the master groups that contain only advices matching the
    /// selected tab, with groups that have no matches left out.
    /// </summary>
    public ObservableRangeCollection<EnergyAdviceGroup> FilteredEnergyAdvices { get; } = new();

    /// <summary>
    /// To-do is the tab selected at start; SetSelectedAdvicesCommand clears all three flags before
    /// setting one, so at most one is true.
    /// </summary>
    bool toDoSelected = true;
    public bool ToDoSelected
    {
        get => toDoSelected;
        set
        {
            // The equality guard skips the change notification when the value is unchanged; the
            // other properties here use the same pattern.
            if (toDoSelected == value)
                return;

            toDoSelected = value;
            OnPropertyChanged(nameof(ToDoSelected));
        }
    }

    bool doneSelected;
    public bool DoneSelected
    {
        get => doneSelected;
        set
        {
            if (doneSelected == value)
                return;

            doneSelected = value;
            OnPropertyChanged(nameof(DoneSelected));
        }
    }

    bool rejectedSelected;
    public bool RejectedSelected
    {
        get => rejectedSelected;
        set
        {
            if (rejectedSelected == value)
                return;

            rejectedSelected = value;
            OnPropertyChanged(nameof(RejectedSelected));
        }
    }

    /// <summary>
    /// Set at the end of every filter pass; true exactly when FilteredEnergyAdvices ends up empty.
    /// </summary>
    bool showEmptyState;
    public bool ShowEmptyState
    {
        get => showEmptyState;
        set
        {
            if (showEmptyState == value)
                return;

            showEmptyState = value;
            OnPropertyChanged(nameof(ShowEmptyState));
        }
    }

    string emptyStateText;
    public string EmptyStateText
    {
        get => emptyStateText;
        set
        {
            if (emptyStateText == value)
                return;

            emptyStateText = value;
            OnPropertyChanged(nameof(EmptyStateText));
        }
    }

    string emptyStateHeader;
    public string EmptyStateHeader
    {
        get => emptyStateHeader;
        set
        {
            if (emptyStateHeader == value)
                return;

            emptyStateHeader = value;
            OnPropertyChanged(nameof(EmptyStateHeader));
        }
    }

    /// <summary>
    /// Route the screen was opened from, used to navigate back.
    /// </summary>
    string sourcePagePath;
    public string SourcePagePath
    {
        get => sourcePagePath;
        set
        {
            if (sourcePagePath == value)
                return;

            sourcePagePath = value;
            OnPropertyChanged(nameof(SourcePagePath));
        }
    }

    private readonly ISmartInsightsService _smartInsightsService;

    public EnergyAdvisorViewModel(ISmartInsightsService smartInsightsService)
    {
        _smartInsightsService = smartInsightsService;
    }

    /// <inheritdoc />
    public override async void OnAppearing()
    {
        try
        {
            // IsBusy stays true for the whole load and is cleared in finally, even if loading
            // throws.
            IsBusy = true;

            base.OnAppearing();

            await LoadData();
        }
        catch (Core.Exceptions.SmartInsightsServerNotRespondingException snre)
        {
            // Only the server-not-responding exception shows a dialog; any other exception is
            // printed and logged without telling the user.
            ShowExceptionDialog(snre, showDialogOnRegularException: true);
        }
        catch (Exception ex)
        {
            ex.Print();
            Logger.LogException(ex, GetType().ToString());
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <inheritdoc />
    public override void Disappearing()
    {
        try
        {
            // Exceptions from the base implementation are logged and swallowed so that leaving the
            // page does not throw.
            base.Disappearing();
        }
        catch (Exception ex)
        {
            ex.Print();
            Logger.LogException(ex, GetType().ToString());
        }
    }

    public async void BackButtonPressed()
    {
        // A source route containing "ConsumptionPage" is left by popping the navigation stack
        // instead of navigating to the stored route.
        if (SourcePagePath.Contains("ConsumptionPage"))
        {
            await Shell.Current.Navigation.PopAsync();
        }
        else if (DeviceInfo.Platform == DevicePlatform.iOS) //needs to be done on iOS as the navigation would otherwise be backwards
        {
            // On iOS a multi-segment route is replayed one segment at a time; for example, if the
            // helper returns ["A", "B"], it navigates to "//A" and then to "B".
            string[] pages = PathHelper.SplitPageString(SourcePagePath);
            if (pages.Length > 1) 
            {
                for (var i = 0; i < pages.Length; i++)
                {
                    // The first segment gets the "//" prefix to make it an absolute route; later
                    // segments are pushed relative to it.
                    if (i != 0)
                        await Shell.Current.GoToAsync(pages[i] ?? "");
                    else
                        await Shell.Current.GoToAsync("//" + pages[i]);
                }
            }
            else
            {
                await Shell.Current.GoToAsync(SourcePagePath);
            }
        }
        else
        {
            // On other platforms the stored route is passed to Shell in one call.
            await Shell.Current.GoToAsync(SourcePagePath);
        }
    }

    public async Task LoadData()
    {
        // The steps must run in this order: FilterEnergyAdvices reads EnergyAdvices, so the master
        // list must be replaced before refiltering.
        var advices = await LoadEnergyAdvice();

        var groupedAdvices = GroupAndSortAdvices(advices);

        EnergyAdvices.ReplaceRange(groupedAdvices);

        FilterEnergyAdvices();
    }

    public async Task<List<EnergyAdvisorItemViewModel>> LoadEnergyAdvice()
    {
        // Passes the current subscription's services to the service and maps each returned item
        // through ToEnergyAdviceItemViewModel.
        var advices = await ExecuteRequestWithTryCatch(() => _smartInsightsService.GetEnergyAdvisorAsync(SubscriptionService.CurrentSubscription.Services), true);

        return new List<EnergyAdvisorItemViewModel>(advices.Select(advice => advice.ToEnergyAdviceItemViewModel()));
    }

    private List<EnergyAdviceGroup> GroupAndSortAdvices(List<EnergyAdvisorItemViewModel> advices)
    {
        // Groups are keyed by activation year-month ("yyyy-MM"), and items within a group are
        // ordered by Relevance from highest to lowest. The groups are then sorted by key string in
        // descending order. Because "yyyy-MM" sorts lexically the same as chronologically, newer
        // months come first, and the "9999-99" key puts advices with no activation date above
        // every month.
        return advices
            .GroupBy(advice =>
            {
                // Items with no ActivatedAt share the "9999-99" group. Since that group's first
                // item has no date, its title parts are empty and its title margin is zero.
                return advice.ActivatedAt == null ? "9999-99" : $"{advice.ActivatedAt?.ToString("yyyy-MM")}";
            })
            .Select(group => new EnergyAdviceGroup
            {
                Title = $"{group.First().ActivatedAt?.GetMonthName()} {group.First().ActivatedAt?.Year}",
                Grouping = group.Key,
                Show = group.Any(),
                Advices = group.OrderByDescending(advice => advice.Relevance).ToList(),
                TitleMargin = group.First().ActivatedAt != null ? new Thickness(16, 16, 0, 16) : new Thickness(0, 0, 0, 0)
            })
            .OrderByDescending(group => group.Grouping)
            .ToList();
    }

    private void FilterEnergyAdvices()
    {
        var filteredAdvices = new List<EnergyAdviceGroup>();

        // DefaultIfEmpty supplies one empty placeholder group when nothing is loaded, so the loop
        // still runs once and the empty-state texts are set.
        foreach (var group in EnergyAdvices.DefaultIfEmpty(new EnergyAdviceGroup { Advices = new List<EnergyAdvisorItemViewModel>() }))
        {
            var filteredGroupAdvices = new List<EnergyAdvisorItemViewModel>();

            // Only the first true flag is applied. If none is true, no group gets any advices and
            // the empty-state texts keep their previous values.
            if (ToDoSelected)
            {
                filteredGroupAdvices = group.Advices
                .Where(x => x.Status.Equals(EnergyAdviceStatus.None))
                    .ToList();

                // The header and text are overwritten for every group, so the last group decides
                // which message is shown. With the empty placeholder group, the "nothing here"
                // wording is used.
                if (group.Advices.Any())
                {
                    EmptyStateHeader = "Inga nya energitips just nu";
                    EmptyStateText = "Bra jobbat! Just nu har vi inga fler tips att komma med men vi jobbar på att ta fram fler till dig. Håll utkik!";
                }
                else
                {
                    EmptyStateHeader = "Här var det tomt";
                    EmptyStateText = "Vi jobbar på att ta fram nya relevanta tips till dig! Håll utkik!";
                }

            }
            else if (DoneSelected)
            {
                filteredGroupAdvices = group.Advices
                    .Where(x => x.Status.Equals(EnergyAdviceStatus.Implemented))
                    .ToList();
                EmptyStateHeader = "Inga utförda energitips";
                EmptyStateText = "De tips som markerats som klara kommer att visas här.";

            }
            else if (RejectedSelected)
            {
                // The rejected tab shows both Skipped and NotRelevant advices.
                filteredGroupAdvices = group.Advices
                    .Where(x => x.Status.Equals(EnergyAdviceStatus.Skipped) || x.Status.Equals(EnergyAdviceStatus.NotRelevant))
                    .ToList();
                EmptyStateHeader = "Inga borttagna energitips";
                EmptyStateText = "De tips som tagits bort kommer att visas här. Du har då möjligheten att återställa dem så att de hamnar under \"Att göra\" fliken igen.";
            }

            // Groups with no matching advices are dropped, so a month disappears from the tab once
            // it has nothing left to show.
            if (filteredGroupAdvices.Any())
            {
                filteredAdvices.Add(new EnergyAdviceGroup
                {
                    Title = group.Title,
                    Grouping = group.Grouping,
                    Show = filteredGroupAdvices.Any(),
                    Advices = filteredGroupAdvices,
                    TitleMargin = group.TitleMargin
                });
            }
        }

        FilteredEnergyAdvices.ReplaceRange(filteredAdvices);

        // FilteredEnergyAdvices is initialized once and never reassigned, so this reads true when
        // the filtered list is empty.
        ShowEmptyState = FilteredEnergyAdvices?.Any() == false;
    }

    public ICommand CloseEnergyAdviceCommand
    {
        get =>
           closeEnergyAdviceCommand
           ?? (closeEnergyAdviceCommand = new Command(async (param) =>
           {
               // Any parameter that is not an advice item view model is ignored.
               if (param is not EnergyAdvisorItemViewModel energyAdvice) return;

               EnergyAdviceGroup? energyGroup = null;
               bool updateCompleted = false;
               var oldStatus = energyAdvice.Status;

               // First throws if no visible group contains the advice. The generic catch then
               // shows a dialog, and finally restores the status.
               try
               {
                   //Start animation removing energy advice and making it not visible when set to rejected status
                   energyGroup = FilteredEnergyAdvices.First(x => x.Advices.Contains(energyAdvice));

                   var newStatus = EnergyAdviceStatus.Skipped;

                   // The advice must be present in the master list. The animation indexes come
                   // from the filtered list because those positions match what is on screen.
                   foreach (var group in EnergyAdvices)
                   {
                       int index = group.Advices.IndexOf(energyAdvice);
                       if (index >= 0)
                       {
                           int groupIndex = FilteredEnergyAdvices.IndexOf(energyGroup);
                           int adviceIndex = energyGroup.Advices.IndexOf(energyAdvice);

                           await AnimateBorder(groupIndex, adviceIndex, newStatus);

                           // A group with only this advice is hidden before the refilter removes
                           // it, so the header disappears together with the item.
                           if (energyGroup.Advices.Count() <= 1)
                           {
                               energyGroup.Show = false;
                           }

                           // Setting the status and refiltering before the request makes the
                           // advice leave the To-do tab straight away.
                           energyAdvice.Status = newStatus;

                           FilterEnergyAdvices();

                           break;
                       }
                   }

                   //Make API call and update object
                   var res = await ExecuteRequestWithTryCatch(() => _smartInsightsService.UpdateEnergyAdviceAsync(
                        SubscriptionService.CurrentSubscription.Services, energyAdvice.Id, newStatus), true);
                   // A null result leaves updateCompleted false, so finally undoes the local
                   // status change.
                   if (res != null)
                   {
                       EnergyAdvisorItemViewModel updatedEnergyAdvice = res.ToEnergyAdviceItemViewModel();

                       foreach (var group in EnergyAdvices)
                       {
                           int index = group.Advices.IndexOf(energyAdvice);
                           if (index >= 0)
                           {
                               // The server's version replaces the original item in the master
                               // list; the next refilter then shows the new object.
                               group.Advices[index] = updatedEnergyAdvice;
                               break;
                           }
                       }

                       FilterEnergyAdvices();
                       updateCompleted = true;
                   }
               }
               catch (Core.Exceptions.SmartInsightsErrorException smie)
               {
                   ShowAlert("Vi jobbar på att lösa detta problemet. Vänligen försök igen senare.", "Kunde inte spara status", "OK");
                   Logger.LogException(smie, GetType().ToString());
               }
               catch (Exception ex)
               {
                   ShowExceptionDialog(ex, showDialogOnRegularException: true);
               }
               finally
               {
                   // Ensure that if update wasn't completed the UI gets updated if needed and the state is the same as before. 
                   try
                   {
                       // This rollback runs only when the update did not complete. It reverts the
                       // status on the original item object and shows its group again. Any
                       // exception raised during the rollback is swallowed.
                       if (!updateCompleted)
                       {
                           if (energyGroup != null)
                           {
                               energyGroup.Show = true;
                           }
                           energyAdvice.Status = oldStatus;
                           FilterEnergyAdvices();
                       }
                   }
                   catch { }
               }
           }));
    }

    public ICommand AcceptEnergyAdviceCommand
    {
        get =>
          acceptEnergyAdviceCommand
            ?? (acceptEnergyAdviceCommand = new Command(async (param) =>
            {
                // Any parameter that is not an advice item view model is ignored.
                if (param is not EnergyAdvisorItemViewModel energyAdvice) return;

                //update button text to "Klar" when marking energy advice as "Utförd"
                energyAdvice.ShowCheckIcon = false;
                // The check icon is cleared first and turned back on only for a To-do advice,
                // which also gets the "Klar" button text.
                if (energyAdvice.Status == EnergyAdviceStatus.None)
                {
                    energyAdvice.ButtonText = "Klar";
                    energyAdvice.ShowCheckIcon = true;
                }

                EnergyAdviceGroup? energyGroup = null;
                bool updateCompleted = false;
                var oldStatus = energyAdvice.Status;

                try
                {
                    // The new status depends on the current one: None becomes Implemented,
                    // Implemented becomes None after confirmation, and Skipped or NotRelevant
                    // become None, which restores the advice to To-do.
                    EnergyAdviceStatus newStatus;

                    //update status to done when marking energy advice as "Utförd"
                    if (oldStatus.Equals(EnergyAdviceStatus.None))
                    {
                        newStatus = EnergyAdviceStatus.Implemented;
                    }
                    //need to show popup to confirm to reset energy advice as this lets user move energy advice back to "Att göra"
                    else if (oldStatus.Equals(EnergyAdviceStatus.Implemented))
                    {
                        // Moving a completed advice back to To-do needs the user's confirmation in
                        // a popup.
                        var popup = new StandardPopup("Är tipset inte utfört?", 
                            "Du flyttar nu tillbaka tipset till fliken \"Att göra\".", "Godkänn", "Avbryt", "", false);
                        newStatus = EnergyAdviceStatus.None;

                        var accepted = await Application.Current.MainPage?.ShowPopupAsync(popup)!;
                        // A null or false popup result sets updateCompleted before returning,
                        // because nothing has changed yet and finally must not roll back.
                        if (accepted == null) //added null check if user clicked back button on popup
                        {
                            updateCompleted = true;
                            return;
                        }
                        if ((bool)accepted == false)
                        {
                            updateCompleted = true;
                            return;
                        }
                    }
                    else
                    {
                        newStatus = EnergyAdviceStatus.None;
                    }

                    //Start animation removing energy advice and making it not visible
                    energyGroup = FilteredEnergyAdvices.First(x => x.Advices.Contains(energyAdvice));

                    // Same sequence as the close command: find the visible group, animate, hide a
                    // group that is about to become empty, set the status locally, and refilter.
                    foreach (var group in EnergyAdvices)
                    {
                        int index = group.Advices.IndexOf(energyAdvice);
                        if (index >= 0)
                        {
                            int groupIndex = FilteredEnergyAdvices.IndexOf(energyGroup);
                            int adviceIndex = energyGroup.Advices.IndexOf(energyAdvice);

                            // Completed advices wait one second before the animation so the check
                            // state stays visible; other changes animate without a delay.
                            if (newStatus == EnergyAdviceStatus.Implemented) //need some delay so uses see that they completed energy advice before it is removed
                            {
                                await Task.Delay(1000);
                            }
                            else
                            {
                                await Task.Delay(0);
                            }

                            await AnimateBorder(groupIndex, adviceIndex, newStatus);

                            if (energyGroup.Advices.Count() <= 1)
                            {
                                energyGroup.Show = false;
                            }

                            energyAdvice.Status = newStatus;

                            FilterEnergyAdvices();

                            break;
                        }
                    }

                    //Make API call and update object
                    var res = await ExecuteRequestWithTryCatch(() => _smartInsightsService.UpdateEnergyAdviceAsync(
                        SubscriptionService.CurrentSubscription.Services, energyAdvice.Id, newStatus), true);
                    // A null result leaves updateCompleted false, so finally reverts the status.
                    if (res != null)
                    {
                        EnergyAdvisorItemViewModel updatedEnergyAdvice = res.ToEnergyAdviceItemViewModel();

                        foreach (var group in EnergyAdvices)
                        {
                            int index = group.Advices.IndexOf(energyAdvice);
                            if (index >= 0)
                            {
                                group.Advices[index] = updatedEnergyAdvice;
                                break;
                            }
                        }

                        FilterEnergyAdvices();
                        updateCompleted = true;
                    }
                }
                catch (Core.Exceptions.SmartInsightsErrorException smie)
                {
                    ShowAlert("Vi jobbar på att lösa detta problemet. Vänligen försök igen senare.", "Kunde inte spara status", "OK");
                    Logger.LogException(smie, GetType().ToString());
                }
                catch (Exception ex)
                {
                    ShowExceptionDialog(ex, showDialogOnRegularException: true);
                }
                finally
                {
                    // Ensure that if update wasn't completed the UI gets updated if needed and the state is the same as before. 
                    try
                    {
                        // Besides restoring the status and the group's visibility, the rollback
                        // also clears the check icon that was set at the start.
                        if (!updateCompleted)
                        {
                            if (energyGroup != null)
                            {
                                energyGroup.Show = true;
                            }
                            energyAdvice.Status = oldStatus;
                            energyAdvice.ShowCheckIcon = false;
                            FilterEnergyAdvices();
                        }
                    }
                    catch { }
                }
            }));
    
    }

    public ICommand SetSelectedAdvicesCommand
    {
        get =>
          setSelectedAdvicesCommand
            ?? (setSelectedAdvicesCommand = new Command(async (param) =>
            {
                // The parameter is the tab index as a string; non-string parameters are ignored,
                // and int.Parse throws on text that is not a number.
                if (param is not string type) return;

                var id = int.Parse(type);

                ToDoSelected = false;
                DoneSelected = false;
                RejectedSelected = false;

                // 0 selects To-do, 1 Done and 2 Rejected; any other number leaves all three flags
                // false, and the refilter then shows no advices.
                switch (id)
                {
                    case 0: //Att göra
                        ToDoSelected = true;
                        break;
                    case 1: //Utförda
                        DoneSelected = true;
                        break;
                    case 2: //Bortvalda
                        RejectedSelected = true;
                        break;
                }

                // Refiltering right after the flags change makes the list and the empty-state
                // texts match the new tab.
                FilterEnergyAdvices();
            }));
    }

    public ICommand BackButtonPressedCommand
    {
        get =>
            backButtonPressedCommand
          ?? (backButtonPressedCommand = new Command(async () =>
          {                
              // BackButtonPressed is async void and is not awaited, so the command returns before
              // navigation finishes.
              BackButtonPressed();
          }));
    }

    private async Task AnimateBorder(int groupIndex, int adviceIndex, EnergyAdviceStatus energyAdviceStatus)
    {
        // With no subscriber the animation step ends at once. If several handlers are attached,
        // only the last handler's task is awaited, because invoking a multicast delegate returns
        // the last handler's result.
        if (BordersAnimated is not null)
            await BordersAnimated(this, groupIndex, adviceIndex, energyAdviceStatus);
    }

    /// <summary>
    /// Handlers receive the advice's group position and item position in FilteredEnergyAdvices,
    /// plus the status being applied, and return a task that the commands await before changing the
    /// list.
    /// </summary>
    public delegate Task AnimateBorderEventHandler(object sender, int groupIndex, int adviceIndex, EnergyAdviceStatus energyAdviceStatus);

    public event AnimateBorderEventHandler BordersAnimated;
}
