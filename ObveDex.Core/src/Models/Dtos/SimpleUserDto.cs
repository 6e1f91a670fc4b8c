/*
 * One account that a completed BankID identification may log in as.
 */
namespace ObveDex.Core.Models.Dtos;

public class SimpleUserDto
{
    public int UserId { get; set; }
    public string UserFullname { get; set; }
    public string UserName { get; set; }
    public string BankIdOrderRef { get; set; }
}
