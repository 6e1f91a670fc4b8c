/*
 * Builds a subscription section in code and appends it to MainContent. A picker is tied to
 * SubscriptionsViewModel and sits with a busy indicator in a scroll view inside a pull-to-refresh
 * view. Both the indicator and the refresh view bind to IsBusy, so they share one busy state.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Behaviors;

namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgreementsPage : ContentPage
    {
        private void AddSubscriptionSection()
        {
            var subscriptionPicker = new Picker();
            // TwoWay writes the user's pick back to SubscriptionName.
            subscriptionPicker.SetBinding(Picker.SelectedItemProperty, "SubscriptionsViewModel.SubscriptionName", BindingMode.TwoWay);
            subscriptionPicker.SetBinding(VisualElement.IsEnabledProperty, "SubscriptionsViewModel.CanChangeSubscription");

            // Each SelectedIndexChanged raised by the picker runs the bound
            // SubscriptionSelectedCommand.
            var subscriptionSelectedBehavior = new EventToCommandBehavior { EventName = "SelectedIndexChanged" };
            subscriptionSelectedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SubscriptionsViewModel.SubscriptionSelectedCommand");
            subscriptionPicker.Behaviors.Add(subscriptionSelectedBehavior);

            var busyIndicator = new ActivityIndicator();
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy", BindingMode.TwoWay);

            var content = new StackLayout();
            content.Children.Add(subscriptionPicker);
            content.Children.Add(busyIndicator);

            var refreshView = new RefreshView { Content = new ScrollView { Content = content } };
            // A pull sets IsRefreshing, which TwoWay copies into IsBusy and so also starts the
            // indicator.
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, "IsBusy", BindingMode.TwoWay);

            MainContent.Children.Add(refreshView);
        }
    }
}
