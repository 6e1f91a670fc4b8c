using ObveDex.Core;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Resources;
using ObveDex.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace ObveDex.ViewModels
{
    public class SubscriptionsViewModel : BaseViewModel
    {
        /// <summary>
        /// EventHandler for when the user selects a subscription
        /// </summary>
        private ICommand subscriptionSelectedCommand;

        /// <summary>
        /// Selected subscription
        /// </summary>
        private SubscriptionItem selectedSubscription;

        /// <summary>
        /// List of available subscriptions for the user
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ObservableCollection<SubscriptionItem> subscriptions;

        /// <summary>
        /// This holds the user set name for the subscription.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string subscriptionName;

        private readonly ISubscriptionService subscriptionService;

        /// <summary>
        /// Creates a SubscriptionsViewModel
        /// </summary>
        /// <param name="setDefaultSubscription">True to select the current subscription from the loaded list</param>
        public SubscriptionsViewModel(bool setDefaultSubscription = true)
        {
            subscriptionService = ComponentContainer.Current.Resolve<ISubscriptionService>();
            subscriptionService.CurrentSubscriptionChanged += SubscriptionService_CurrentSubscriptionChanged;
            LoadSubscriptions(setDefaultSubscription);
        }

        /// <summary>
        /// Handles when another ViewModel sets a new subscription
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SubscriptionService_CurrentSubscriptionChanged(object sender, SubscriptionItem e)
        {
            if (Subscriptions == null || !Subscriptions.Any()) return; //Subscriptions has not been loaded yet
            if (e.Name != SelectedSubscription?.Name) //Check if the subscription has changed
                SelectedSubscription = Subscriptions.FirstOrDefault(x => x.Name == e.Name);
        }

        /// <summary>
        /// Get available subscriptions
        /// </summary>
        private void LoadSubscriptions(bool setDefaultSubscription)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (IsBusy)
                    return;

                try
                {
                    IsBusy = true;

                    //Load the subscriptions and set the current subscription as selected
                    var subs = await subscriptionService.GetSubscriptionsAsync();
                    Subscriptions = subs == null ? new ObservableCollection<SubscriptionItem>() :
                        new ObservableCollection<SubscriptionItem>(subs);
                    SelectedSubscription = !setDefaultSubscription ? subscriptionService.CurrentSubscription :
                        Subscriptions.FirstOrDefault(x => x.Name == subscriptionService.CurrentSubscription?.Name);
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex, GetType().ToString(), true);
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// The user has selected a subsription
        /// </summary>
        /// <param name="selectedSubscription"></param>
        private void SubscriptionSelected(SubscriptionItem selectedSubscription)
        {
            subscriptionService.SetCurrentSubscription(selectedSubscription);
        }

        /// <summary>
        /// Command when the user selects a subscription
        /// </summary>
        public ICommand SubscriptionSelectedCommand => subscriptionSelectedCommand ?? (subscriptionSelectedCommand = new Command(async () =>
        {
            if (!CanChangeSubscription)
                return;

            var options = Subscriptions.Select(x => new DialogItem
            {
                Icon = x.IsFullmakt ? "fullmakt" : "home",
                Text = x.DisplayName,
                Id = x.GroupId
            }).ToArray();

            var res = await ShowSimpleDialogAsync(Strings.Gen_Select_Subscription, Strings.Gen_Cancel, null, options, true);
            if (string.IsNullOrEmpty(res) || res == Strings.Gen_Cancel)
            {
                return;
            }
            var item = Subscriptions.FirstOrDefault(x => x.GroupId == res);
            SelectedSubscription = item;
        }));

        /// <summary>
        /// The user has selected a subscription
        /// </summary>
        public SubscriptionItem SelectedSubscription
        {
            get => selectedSubscription;
            set
            {
                if (Equals(selectedSubscription, value))
                    return;
                selectedSubscription = value;
                OnPropertyChanged();
                //Update the selected subscription
                SetSubscriptionName(selectedSubscription?.Name);
                if (selectedSubscription != null)
                {
                    SubscriptionSelected(selectedSubscription);
                }
            }
        }

        /// <summary>
        /// List of available subscriptions
        /// </summary>
        public ObservableCollection<SubscriptionItem> Subscriptions
        {
            get => subscriptions;
            private set
            {
                if (Equals(Subscriptions, value))
                    return;
                subscriptions = value;
                OnPropertyChanged(nameof(CanChangeSubscription));
                OnPropertyChanged(nameof(Subscriptions));
            }
        }

        /// <summary>
        /// True if the user can change the subscription
        /// </summary>
        public bool CanChangeSubscription => Subscriptions?.Count > 1;

        /// <summary>
        /// Update the subscription name
        /// </summary>
        /// <param name="name"></param>
        private void SetSubscriptionName(string name)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                SubscriptionName = name;
            });
        }

        public string SubscriptionName
        {
            get => subscriptionName;
            set
            {
                if (string.Equals(subscriptionName, value, StringComparison.Ordinal))
                    return;
                subscriptionName = value;
                OnPropertyChanged();
            }
        }
    }
}
