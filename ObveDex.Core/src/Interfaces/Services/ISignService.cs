/*
 * Declares the signing operations: a credential check that returns a bool, and BankId calls that
 * pass the same autostart token, order reference and response date through QR generation and
 * completion. Offer and add-on signing return a nullable status, so callers must handle null.
 */
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos.OfferDtos;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Interfaces.Services;

public interface ISignService
{
	Task<bool> SignUserCredentialsAsync(string username, string password);
	Task<BankIdSignInfoDto> SignBankIdAsync(string signText);
	Task<BankIdSignStatusDto> CompleteSignWithBankIdAsync(string autostartToken, string bankIdOrderRef, string responseDate, string signText);
	Task<BankIdSignStatusDto> CheckBankIdSignAsync(string bankIdOrderRef);
	Task<string> GenerateSignQrCodeAsync(string autostartToken, string bankIdOrderRef, string responseDate);
	Task<SignAgreementStatusItem?> SignOfferAsync(SourceType source, UtilityType utility, string subscriptionNr, SignAgreementItem signAgreement);
	Task<SignAgreementStatusItem?> SignAddOnOfferAsync(SourceType source, UtilityType utility, string subscriptionNr, SignAgreementItem signAgreement);
	/// <summary>
	/// This call returns a Task with no value, so callers can only await it and learn nothing about
	/// the outcome.
	/// </summary>
	Task CancelBankIdRequest();
}
