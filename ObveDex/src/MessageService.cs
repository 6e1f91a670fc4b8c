/*
 * Passes send and subscribe calls straight to Xamarin.Forms MessagingCenter.
 */
using System;
using ObveDex.Core.Services;
using Xamarin.Forms;

namespace ObveDex
{
    public class MessageService : IMessageHubService
    {
        public void Send(object sender, string message)
        {
            MessagingCenter.Send(sender, message);
        }

        /// <summary>
        /// TSender is not passed on, so subscriptions key on object senders, matching Send.
        /// </summary>
        public void Subscribe<TSender>(object subscriber, string message, Action<object> callback)
        {
            MessagingCenter.Subscribe(subscriber, message, callback);
        }
    }
}
