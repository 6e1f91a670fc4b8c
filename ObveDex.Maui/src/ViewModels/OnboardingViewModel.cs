/*
 * Rebuilds a fixed list of five onboarding slides every time the page appears, and only the last
 * one is flagged IsLastItem. The close command navigates to one of two absolute Shell routes. The
 * route depends on whether any of the user's subscriptions has IsLocalNetArea set.
 * IsCommandExecuting makes repeat taps do nothing while navigation is still running.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using MvvmHelpers;
using ObveDex.Core.Interfaces.Services;
using System.Windows.Input;

namespace ObveDex.Maui.ViewModels;

public class OnboardingViewModel : BaseViewModel
{
    private ICommand? closeOnboardingCommand;
    private bool _isCommandExecuting;
    /// <summary>
    /// Created up front so bindings have a collection before OnAppearing fills it; the same
    /// instance is cleared and refilled rather than replaced.
    /// </summary>
    private ObservableRangeCollection<OnboardingItemViewModel> _onboardingItems = new ObservableRangeCollection<OnboardingItemViewModel>();

    public OnboardingViewModel()
    {
    }

    public override void OnAppearing()
    {
        base.OnAppearing();
        CreateOnboarding();
    }

    private void CreateOnboarding()
    {
        // Clearing first keeps repeated appearances from stacking duplicates, so the list always
        // ends with exactly five slides.
        OnboardingItems.Clear();

        OnboardingItems.Add(new OnboardingItemViewModel
        {
            ImageSource = "newhomepage.png",
            Title = "Ny hemskärm!",
            Subtitle = "All intressant information direkt på hemskärmen. "
        });

        OnboardingItems.Add(new OnboardingItemViewModel
        {
            ImageSource = "draganddrop.png",
            Title = "Dra och släpp.",
            Subtitle = "Sortera innehållet i den ordning du vill ha det."
        });

        OnboardingItems.Add(new OnboardingItemViewModel
        {
            ImageSource = "edithomepage.png",
            Title = "Välj vad som ska synas eller döljas.",
            Subtitle = "Flippa på och av det du vill se på hemskärmen."
        });

        OnboardingItems.Add(new OnboardingItemViewModel
        {
            ImageSource = "discoverfunctionality.png",
            Title = "Upptäck fler funktioner.",
            Subtitle = "Se hur du får tillgång till våra andra tjänster."
        });

        // The only slide with IsLastItem set.
        OnboardingItems.Add(new OnboardingItemViewModel
        {
            ImageSource = "flyingiphone.png",
            Title = "Nu har du koll!",
            Subtitle = "Tryck på Klar när du är redo att använda appen.",
            IsLastItem = true
        });
    }

    public ICommand CloseOnboardingCommand =>
        closeOnboardingCommand ??= new Command(async () =>
        {
            // The flag is set before the try and reset in finally, so a failed navigation does not
            // leave later taps blocked.
            if (IsCommandExecuting)
                return;
            IsCommandExecuting = true;

            try
            {
                // Both the subscription lookup and the navigation run inside this main-thread
                // delegate.
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    // The "///" prefix makes these absolute Shell routes, which replace the
                    // current navigation stack instead of pushing onto it.
                    if (await IsExternalUser())
                        await Shell.Current.GoToAsync("///HomeExternal");
                    else
                        await Shell.Current.GoToAsync("///HomeInternal");
                });
            }
            catch (Exception ex)
            {
                // Errors only go to debug output; the user gets no dialog.
                System.Diagnostics.Debug.WriteLine(ex);
            }
            finally
            {
                IsCommandExecuting = false;
            }

        });

    public ObservableRangeCollection<OnboardingItemViewModel> OnboardingItems
    {
        get => _onboardingItems;
        set
        {
            // Assigning an equal value raises no change event.
            if (Equals(_onboardingItems, value))
                return;
            _onboardingItems = value;
            OnPropertyChanged(nameof(OnboardingItems));
        }
    }

    public bool IsCommandExecuting
    {
        get => _isCommandExecuting;
        private set
        {
            if(_isCommandExecuting == value)
                return;

            _isCommandExecuting = value;
            OnPropertyChanged(nameof(IsCommandExecuting));
        }
    }

    private async Task<bool> IsExternalUser()
    {
        var subscriptions = await SubscriptionService.GetSubscriptionsAsync();
        // External means no subscription has IsLocalNetArea; an empty list also counts as
        // external, because Any returns false and is negated to true.
        return !subscriptions.Any(x => x.IsLocalNetArea);
    }
}
