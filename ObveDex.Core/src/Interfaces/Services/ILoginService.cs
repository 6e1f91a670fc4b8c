/*
 * Password login and last-user login, each returning a bool.
 */
using System.Threading.Tasks;

namespace ObveDex.Core.Interfaces.Services;

public interface ILoginService
{
    Task<bool> LoginAsync(string username, string password);

	Task<bool> LoginLastUserAsync();
}
