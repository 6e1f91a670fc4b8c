/*
 * BankID login contract. CompleteAuthBankIdAsync and GenerateQrCodeAsync take the same autostart
 * token, order reference and response date; the completion yields user DTOs, and BankIdLoginAsync
 * takes an int user id with the order reference.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ObveDex.Core.Models.Dtos;

namespace ObveDex.Core.Interfaces.Services;

public interface ILoginBankIdService
{
	Task<AuthenticateBankIdDto> AutostartAuthBankIdAsync();

	Task<List<SimpleUserDto>> CompleteAuthBankIdAsync(string autostartToken, string bankIdOrderRef, string responseDate);

	Task<BankIdAuthInfoDto> CheckAuthBankIdAsync(string bankIdOrderRef);

	Task<string> GenerateQrCodeAsync(string autostartToken, string bankIdOrderRef, string responseDate);

	Task<bool> BankIdLoginAsync(int userId, string bankIdOrderRef);

	Task CancelBankIdRequest();
}
