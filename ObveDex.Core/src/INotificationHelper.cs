/*
 * Asynchronous check of whether notifications are enabled, answered as a bool.
 */
using System.Threading.Tasks;

namespace ObveDex.Core
{
    public interface INotificationHelper
	{
		Task<bool> IsNotificationsEnabled();
	}
}
