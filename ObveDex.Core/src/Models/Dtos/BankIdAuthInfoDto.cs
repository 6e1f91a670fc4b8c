/*
 * Bank e-ID status reply with an error code, a numeric login status, a progress code and a list of
 * users.
 */
using System.Collections.Generic;

namespace ObveDex.Core.Models.Dtos;

public class BankIdAuthInfoDto
{
    public string ErrCode { get; set; }
    public int LoginInStatus { get; set; }
    public string ProgressStatusCode { get; set; }
    public List<SimpleUserDto> Users { get; set; }
}
