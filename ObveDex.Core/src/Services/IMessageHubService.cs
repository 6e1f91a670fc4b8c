/*
 * Contract for a message hub: Send posts a named message from a sender, Subscribe registers an
 * object-taking callback.
 */
using System;

namespace ObveDex.Core.Services
{
    public interface IMessageHubService
    {        
        void Subscribe<TSender>(object subscriber, string message, System.Action<object> callback);
        void Send(object sender, string message);
    }
}
