/*
 * Stores a user in SQLite keyed by UserId, with email, full name and login method, and a show flag
 * and consent type each for smart control and smart insights. No property is Ignore-marked, so all
 * are columns.
 */
using ObveDex.Core.Models.Enums;
using SQLite;

namespace ObveDex.Core.Models.AppItems;

public class UserItem
{
    [PrimaryKey]
    public int UserId { get; set; }

    public string Email { get; set; }

    public string UserFullname { get; set; }

    public LoginMethod LoginMethod { get; set; }

    public bool ShowSmartControl { get; set; }

    public CustomerConsentviceType SmartControlConsentviceType { get; set; }

    public bool ShowSmartInsights { get; set; }

    public CustomerConsentviceType SmartInsightsConsentviceType { get; set; }

}
