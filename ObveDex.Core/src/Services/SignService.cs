/*
 * Wraps the server's BankID signing and offer-signing endpoints, attaching the stored "Token" from
 * secure storage to most requests. CheckBankIdSignAsync and CompleteSignWithBankIdAsync remember
 * the last order reference, and the complete call keeps a cancellation source; CancelBankIdRequest
 * uses both to abort the pending complete request and tell the server to cancel that order.
 * WebExceptions whose message signals a dropped connection are rethrown as
 * OperationCanceledException, so callers handle them like a cancellation.
 */
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos;
using ObveDex.Core.Models.Dtos.OfferDtos;
using ObveDex.Core.Models.Enums;
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ObveDex.Core.Services
{
    public class SignService : BaseService, ISignService
    {
        private readonly ILoggerService loggerService;
        /// <summary>
        /// Set by the check and complete calls, not by SignBankIdAsync, and never cleared, so
        /// repeated cancels post the same reference again.
        /// </summary>
        private string LastBankIdOrderRef { get; set; }
        /// <summary>
        /// Replaced on each complete call; only that request is passed this source.
        /// </summary>
        private CancellationTokenSource CancellationTokenSource { get; set; }

        public SignService(ILoggerService loggerService, IHttpClientFactory httpClientFactory) : base(httpClientFactory)
        {
            this.loggerService = loggerService;
        }

        public async Task<BankIdSignInfoDto> SignBankIdAsync(string signText)
        {
            // Loaded outside the try, so a failure here is neither translated nor logged.
            var token = await SecureRepository.Current.LoadAsync<string>("Token");

            try
            {
                var credentials = new { Token = token, InfoText = "Sign Kundapp", SignText = signText };
                var bankIdSignInfo = await MakeRequestAsync<BankIdSignInfoDto>(GetUrl("/sign/autostartsignwithbankidv3"), HttpMethod.Post, credentials);
                return bankIdSignInfo;
            }
            catch (WebException ex)
            {
                // The lower-cased message is matched against three connection-drop phrases; any
                // other WebException is rethrown unchanged. Exceptions thrown from this catch are
                // not seen by the general catch below, so they are not logged.
                if (ex.Message.ToLower().Contains("unexpected end of stream on connection") || ex.Message.ToLower().Contains("socket closed") || ex.Message.ToLower().Contains("connection reset"))
                {
                    throw new OperationCanceledException("Android - end of stream OR socket closed OR connection reset");
                }
                else
                {
                    throw;
                }

            }
            catch (Exception ex)
            {
                // Every other failure is logged with the type name, then rethrown with its
                // original stack.
                loggerService.LogException(ex, GetType().ToString());
                throw;
            }

        }

        public async Task<BankIdSignStatusDto> CheckBankIdSignAsync(string bankIdOrderRef)
        {
            try
            {
                var token = await SecureRepository.Current.LoadAsync<string>("Token");
                // Stored before the request so a cancel issued while this check is pending still
                // targets this order.
                this.LastBankIdOrderRef = bankIdOrderRef;
                var param = new { Token = token, BankIdOrderRef = bankIdOrderRef };
                var result = new BankIdSignStatusDto();

                result = await MakeRequestAsync<BankIdSignStatusDto>(GetUrl("/sign/checkbankidsignv3"), HttpMethod.Post, param);
                return result;
            }
            catch (WebException ex)
            {
                if (ex.Message.ToLower().Contains("unexpected end of stream on connection") || ex.Message.ToLower().Contains("socket closed") || ex.Message.ToLower().Contains("connection reset"))
                {
                    throw new OperationCanceledException("Android - end of stream OR socket closed OR connection reset");
                }
                else
                {
                    throw;
                }

            }
            catch (Exception ex)
            {
                loggerService.LogException(ex, GetType()?.ToString());
                throw;
            }
        }

        /// <summary>
        /// Sends no user token and has no error handling, so failures reach the caller as thrown.
        /// </summary>
        public async Task<string> GenerateSignQrCodeAsync(string autostartToken, string bankIdOrderRef, string responseDate)
        {
            var param = new { AutostartToken = autostartToken, BankIdOrderRef = bankIdOrderRef, Time = responseDate };
            var qrCode = await MakeRequestAsync<string>(GetUrl("/sign/generatesignqrcode"), HttpMethod.Post, param);
            return qrCode;
        }

        public async Task<BankIdSignStatusDto> CompleteSignWithBankIdAsync(string autostartToken, string bankIdOrderRef, string responseDate, string signText)
        {
            try
            {
                var token = await SecureRepository.Current.LoadAsync<string>("Token");
                // A new source per call means a cancel only affects the most recent complete
                // request.
                CancellationTokenSource = new CancellationTokenSource();
                LastBankIdOrderRef = bankIdOrderRef;
                var param = new { Token = token, AutostartToken = autostartToken, BankIdOrderRef = bankIdOrderRef, Time = responseDate, InfoText = "Sign Kundapp", SignText = signText };
                var result = new BankIdSignStatusDto();

                // The source is what CancelBankIdRequest cancels to abort this request.
                result = await MakeRequestAsync<BankIdSignStatusDto>(GetUrl("/sign/completesignwithbankidv3"), HttpMethod.Post, param, cancellationToken: CancellationTokenSource);
                return result;
            }
            catch (WebException ex)
            {
                if (ex.Message.ToLower().Contains("unexpected end of stream on connection") || ex.Message.ToLower().Contains("socket closed") || ex.Message.ToLower().Contains("connection reset"))
                {
                    throw new OperationCanceledException("Android - end of stream OR socket closed OR connection reset");
                }
                else
                {
                    throw;
                }

            }
            catch (Exception ex)
            {
                loggerService.LogException(ex, GetType()?.ToString());
                throw;
            }
        }

        public async Task CancelBankIdRequest()
        {
            // The pending complete request is cancelled locally first; the server is told to
            // cancel only when an order reference is remembered.
            this.CancellationTokenSource?.Cancel();

            if (string.IsNullOrEmpty(LastBankIdOrderRef) == false)
            {
                try
                {
                    var param = new { BankIdOrderRef = LastBankIdOrderRef };
                    // The returned bool is not checked.
                    var success = await MakeRequestAsync<bool>(GetUrl("/Login/cancelbankid"), HttpMethod.Post, param);
                }
                catch (WebException ex)
                {
                    if (ex.Message.ToLower().Contains("unexpected end of stream on connection") || ex.Message.ToLower().Contains("socket closed") || ex.Message.ToLower().Contains("connection reset"))
                    {
                        throw new OperationCanceledException("Android - end of stream OR socket closed OR connection reset");
                    }
                    else
                    {
                        throw;
                    }

                }
                catch (Exception)
                {
                    // Unlike the other methods, failures here are rethrown without logging.
                    throw;
                }
            }
        }

        public async Task<SignAgreementStatusItem> SignOfferAsync(SourceType source, UtilityType utility, string subscriptionNr, SignAgreementItem signAgreement)
        {
            try
            {
                var token = await SecureRepository.Current.LoadAsync<string>("Token");
                // Anonymous-object property names come from the variable names, so the body uses
                // lower-case keys such as token and subscriptionNr.
                var param = new { token, source, utility, subscriptionNr, signAgreement };
                var result = await MakeRequestAsync<SignAgreementStatusDto>(GetUrl("/OfferProduct/signofferv2"), HttpMethod.Post, param);
                // The response DTO is mapped to the app item; no connection-drop translation is
                // done here, so every failure is logged.
                return Mapper.ToSignAgreementStatusItem(result);
            }
            catch (Exception ex)
            {
                loggerService.LogException(ex, GetType().ToString());
                throw;
            }

        }

        public async Task<SignAgreementStatusItem> SignAddOnOfferAsync(SourceType source, UtilityType utility, string subscriptionNr, SignAgreementItem signAgreement)
        {
            try
            {
                var token = await SecureRepository.Current.LoadAsync<string>("Token");
                var param = new { token, source, utility, subscriptionNr, signAgreement };
                // Same flow as SignOfferAsync, posted to the add-on offer endpoint.
                var result = await MakeRequestAsync<SignAgreementStatusDto>(GetUrl("/OfferProduct/signaddonoffer"), HttpMethod.Post, param);
                return Mapper.ToSignAgreementStatusItem(result);
            }
            catch (Exception ex)
            {
                loggerService.LogException(ex, GetType().ToString());
                throw;
            }
        }

        /// <summary>
        /// Checks the given credentials against the stored ones locally, without any request.
        /// </summary>
        public async Task<bool> SignUserCredentialsAsync(string username, string password)
        {
            var usernameFromRepo = await SecureRepository.Current.LoadAsync<string>("Username");
            var passwordFromRepo = await SecureRepository.Current.LoadAsync<string>("Password");

            if (string.IsNullOrEmpty(usernameFromRepo) || string.IsNullOrEmpty(passwordFromRepo))
            {
                // Missing stored credentials throw rather than returning false.
                throw new Exception("Could not find stored username/password");
            }

            // The username match ignores case and username must not be null; the password must
            // match exactly.
            return (username.ToLower() == usernameFromRepo.ToLower()) && (password == passwordFromRepo);
        }
    }
}
