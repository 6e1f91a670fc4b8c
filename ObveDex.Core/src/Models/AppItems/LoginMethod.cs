/*
 * Lists the two login methods, with UserCredentials as the zero default.
 */
namespace ObveDex.Core.Models.AppItems
{
    public enum LoginMethod
    {
        UserCredentials,
        BankId
    }
}
