/*
 * Logout contract whose awaited bool reports the outcome to the caller.
 */
using System.Threading.Tasks;

namespace ObveDex.Core;

public interface ILogoutService
{
    Task<bool> LogoutAsync();
}
