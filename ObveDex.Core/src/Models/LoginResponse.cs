/*
 * Login outcome with a success flag, an error description and the user text.
 */
namespace ObveDex.Core.Models;

public class LoginResponse
{
    public bool Success { get; set; }
    public string ErrorDescription { get; set; }
    public string User { get; set; }
}
