/*
 * Login reply: the session token (Dst), an error number and description when refused, and the
 * user's identity and smart-service settings.
 */
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Models.Dtos;

public class UserDto
{
    public string Dst { get; set; }
    public int ErrNumber { get; set; }
    public string ErrDescription { get; set; }
    public int UserId { get; set; }
    public string Email { get; set; }
    public string UserFullname { get; set; }
    public bool LoginBankID { get; set; }
    public bool ShowSmartControl { get; set; }
    public CustomerConsentviceType SmartControlConsentviceType { get; set; }
    public bool ShowSmartInsights { get; set; }
    public CustomerConsentviceType SmartInsightsConsentviceType { get; set; }
}
