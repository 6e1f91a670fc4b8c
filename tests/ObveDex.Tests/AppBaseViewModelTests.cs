/*
 * Runs ExecuteRequestWithTryCatch through a small BaseViewModel subclass whose request throws a
 * chosen exception. It then reads the alerts and logged exceptions collected by the test platform
 * setup. Each case pairs an exception with the expected alert title and message, or no alert, and
 * with whether it is logged. CloseAlerts runs before each request so only that request's alerts
 * are compared.
 */
using ObveDex.Core.Exceptions;
using ObveDex.Core.Models.Enums;
using ObveDex.Maui.Resources;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Tests;

/// <summary>How a failed request reaches the user: which alert shows, and which failures are logged.</summary>
public class AppBaseViewModelTests
{
    class RequestViewModel : BaseViewModel
    {
        /// <summary>
        /// The request throws instead of returning, so the 0 every test expects is the result the
        /// helper returns after a caught failure.
        /// </summary>
        public Task<int> Run(Exception failure, bool showAlert = true) => ExecuteRequestWithTryCatch<int>(() => throw failure, showAlert);
    }

    /// <summary>
    /// Some failures carry their own text: a login failure with ShowCustomErrorMessage uses its own
    /// title and message, and a sign failure's error code picks the resource text. Cancellation
    /// splits three ways: a cancelled request shows nothing and is not logged, a cancelled login
    /// shows nothing but is logged, and an expired session with LogException false is neither shown
    /// nor logged.
    /// </summary>
    public static TheoryData<Exception, string, string, bool> Failures => new()
    {
        { new ConnectionNotFoundException("offline"), Strings.Gen_Err_NoNetworkTitle, Strings.Gen_Err_NoNetworkMessage, true },
        { new LoginFailedException("Fel lösenord") { ShowCustomErrorMessage = true, Title = "Inloggning" }, "Inloggning", "Fel lösenord", true },
        { new SignFailedException("sign") { ErrorCode = ErrorCodeType.SignPersonnrNotValidOnCustomer }, Strings.Gen_Error_Sign, Strings.BankID_Sign_Not_Valid_Personno_On_Customer, true },
        { new ServerCommunicationException("500"), Strings.Gen_Err_Server_Title, Strings.Gen_Err_Server_Message, true },
        { new InvoiceNotFoundException("pdf"), Strings.Gen_Pdf_Fail_Title, Strings.Gen_Pdf_Fail_Message, true },
        { new InvalidOperationException("bug"), Strings.Gen_Err_Title, Strings.Gen_Err_Message, true },
        { new RequestException("stopped") { ErrorCode = ErrorCodeType.Cancelled }, null, null, false },
        { new LoginCancelledException("user cancel"), null, null, true },
        { new SessionExpiredException("expired") { LogException = false }, null, null, false },
    };

    [Theory]
    [MemberData(nameof(Failures))]
    public async Task A_failed_request_shows_its_message_and_is_logged_unless_it_was_cancelled(Exception failure, string title, string message, bool logged)
    {
        AppPlatformSetup.Init();
        AppPlatformSetup.CloseAlerts();

        Assert.Equal(0, await new RequestViewModel().Run(failure));

        // Alerts compare as title and message pairs, and a case without a title expects the alert
        // list to stay empty.
        Assert.Equal(title is null ? [] : [(title, message)], AppPlatformSetup.Alerts);
        Assert.Equal(logged, AppPlatformSetup.LoggedExceptions.Contains(failure));
    }

    /// <summary>
    /// With showAlert false, neither failure shows an alert, but logging still follows the
    /// cancellation rule: the offline failure is logged and the cancelled request is not.
    /// </summary>
    [Fact]
    public async Task A_request_made_without_alerts_shows_none_and_logs_what_is_not_cancelled()
    {
        AppPlatformSetup.Init();
        AppPlatformSetup.CloseAlerts();
        var offline = new ConnectionNotFoundException("offline");
        var cancelled = new RequestException("stopped") { ErrorCode = ErrorCodeType.Cancelled };

        await new RequestViewModel().Run(offline, false);
        await new RequestViewModel().Run(cancelled, false);

        Assert.Empty(AppPlatformSetup.Alerts);
        Assert.Contains(offline, AppPlatformSetup.LoggedExceptions);
        Assert.DoesNotContain(cancelled, AppPlatformSetup.LoggedExceptions);
    }
}
