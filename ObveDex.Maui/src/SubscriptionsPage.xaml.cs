/*
 * Handles taps on subscription rows. The first tap highlights the row with the click color and
 * stores the tapped item as the current subscription. It then opens either the local-grid home
 * area or the external home area. HasFocus guards the handler, so while it is true any further tap
 * on any row does nothing.
 */
using ObveDex.Core.Interfaces.Services;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class SubscriptionsPage : ContentPageBase
{
    ISubscriptionService _subscriptionService;

    public SubscriptionsPage(SubscriptionsViewModel viewModel, ISubscriptionService subscriptionService)
    {
        InitializeComponent();

        BindingContext = viewModel;

        _subscriptionService = subscriptionService;
    }


    void Subscription_Clicked(System.Object sender, System.EventArgs e)
    {
        try
        {
            // Only acts while no tap has been handled. HasFocus is set before navigation starts,
            // so quick repeat taps are ignored.
            if (!HasFocus)
            {
                HasFocus = true;
                (sender as Grid).BackgroundColor = ButtonBackgroundColor;

                // Reading the tap parameter, updating the service and navigating run in a queued
                // main-thread callback, so this handler returns before navigation happens.
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                  try
                  {
                    var subscription = (e as TappedEventArgs).Parameter as SubscriptionViewItem;
                    _subscriptionService.SetCurrentSubscription(subscription!);

                    var subscriptions = await _subscriptionService.GetSubscriptionsAsync();
                    // The area is chosen from the whole list. If any subscription is in a local
                    // net area, the internal routes are used, even when the tapped one is not.
                    if (subscriptions.Any(x => x.IsLocalNetArea))
                    {
                        await Shell.Current.GoToAsync("//HomeInternal");
                        await Shell.Current.GoToAsync("//HomePage");
                    }
                    else
                    {
                        await Shell.Current.GoToAsync("//HomeExternal");
                        await Shell.Current.GoToAsync("//HomePageExternal");
                    }
                  }
                  catch (Exception)
                  {
                    // Clears the guard so a later tap can try again when loading or navigation fails.
                    HasFocus = false;
                  }
                });
            }
        }
        catch (Exception)
        {
            // Clears the guard so a later tap can try again, for example when the sender is not a
            // Grid and the cast above yields null.
            HasFocus = false;
        }
        finally
        {
        }
    }



    bool _hasFocus = false;
    public bool HasFocus { get => _hasFocus; set { _hasFocus = value; OnPropertyChanged(); } }
    /// <summary>
    /// Row highlight color, read from the application once when the page is built.
    /// </summary>
    Color _buttonBackgroundColor = Microsoft.Maui.Controls.Application.Current.ButtonClickColor();
    public Color ButtonBackgroundColor { get => _buttonBackgroundColor; set { _buttonBackgroundColor = value; OnPropertyChanged(); } }
    Color _buttonSelectedBackgroundColor = Microsoft.Maui.Graphics.Colors.White;
    public Color ButtonSelectedBackgroundColor { get => _buttonSelectedBackgroundColor; set { _buttonSelectedBackgroundColor = value; OnPropertyChanged(); } }
}
