/*
 * Renews the login session on the server in the background. Run starts a task that waits five
 * minutes and then makes one call to TryRenewAsync. TryRenewAsync posts the stored token to
 * "/Login/refreshdst". When the server refuses renewal and the stored user logged in with BankID,
 * it broadcasts a LogoutMessage.
 */
using CommunityToolkit.Mvvm.Messaging;
using ObveDex.Core.Exceptions;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Services
{
    public class RefreshDstService : BaseService, IRefreshDstService
    {
        /// <summary>
        /// Static, so it is shared by every instance; Run sets it and the background task clears
        /// it.
        /// </summary>
        private static bool renewDst = false;
        private readonly ILoggerService loggerService;


        public RefreshDstService(ILoggerService loggerService, IHttpClientFactory httpClientFactory)
            : base(httpClientFactory) {
            this.loggerService = loggerService;
        }

        public void Run()
        {
            try {
                renewDst = true;
                _ = Task.Run(async () => {
                    try {
                        // The break ends the loop after the first attempt, so each Run call waits
                        // once and tries renewal once.
                        while (renewDst) {
                            await Task.Delay(TimeSpan.FromMinutes(5));
                            renewDst = await TryRenewAsync();
                            break;
                        }
                    } catch (Exception e) {
                        loggerService.LogException(e, GetType().ToString());
                    } finally {
                        // Cleared whether renewal succeeded, failed or threw.
                        renewDst = false;
                    }
                });
            } catch (BaseException e) when(e.ErrorCode.Equals(ErrorCodeType.DSTException)) {

            } catch(Exception e) {
                loggerService.LogException(e, GetType().ToString());
            }
        }

        public async Task<bool> TryRenewAsync()
        {
            try {
                var token = await SecureRepository.Current.LoadAsync<string>("Token");
                // With no stored token, no request is made and false is returned.
                if (string.IsNullOrEmpty(token)) {
                    return false;
                }
                var credentials = new { Token = token };
                var canRenewDst = await MakeRequestAsync<bool>(GetUrl("/Login/refreshdst"), HttpMethod.Post, credentials);
                var shouldLogout = !canRenewDst;
                if (shouldLogout) {

                    // Only the first stored user is checked; if there is none, the login method is
                    // null.
                    var user = (await DatabaseRepository.Current.LoadAllAsync<UserItem>())?.FirstOrDefault();
                    var loginMethod = user?.LoginMethod;
                    // A null login method becomes the enum default, so only an explicit BankId
                    // login sends the logout message.
                    if (loginMethod.GetValueOrDefault() == LoginMethod.BankId) {
                        WeakReferenceMessenger.Default.Send(new LogoutMessage("BankID login expired"));
                    }

                    return false;
                }

                return true;
            } catch(BaseException e) when(e.ErrorCode.Equals(ErrorCodeType.DSTException)) {
            
            } catch (Exception e) {
                // Other failures are logged and give false; a DSTException gives false without
                // logging.
                loggerService.LogException(e, GetType().ToString());
            }
            return false;
        }
    }
}
