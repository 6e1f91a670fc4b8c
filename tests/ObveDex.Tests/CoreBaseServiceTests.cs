/*
 * Exercises the core's shared request handling without a network. CorePlatformSetup.Backend wraps
 * Backend, or a lambda, into the HTTP client that LoginService, SubscriptionService and
 * SettingService are built on. Backend accepts one username and password, hands out a freshly
 * numbered token on each login, and answers any other request whose body lacks the current token
 * with a DSTException error. The tests cover the user and facilities stored at login, the
 * refused-login text, the silent re-login with stored credentials, logout when a BankID session
 * expires, and the exception each server error code or status turns into.
 */
using System.Net;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ObveDex.Core;
using ObveDex.Core.Exceptions;
using ObveDex.Core.Models;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos;
using ObveDex.Core.Models.Enums;
using ObveDex.Core.Services;

namespace ObveDex.Tests;

public class CoreBaseServiceTests
{
    /// <summary>
    /// Static, so every test shares one logger and one topics instance.
    /// </summary>
    private static readonly CorePlatformSetup.Logger Logger = new();
    private static readonly CorePlatformSetup.Topics Topics = new();

    /// <summary>
    /// The only token Backend accepts; a test can overwrite it to end the session on the server
    /// side.
    /// </summary>
    private string token;
    /// <summary>
    /// Counts accepted logins and numbers the tokens, so the first login gets token1 and the second
    /// gets token2.
    /// </summary>
    private int logins;

    /// <summary>
    /// xUnit builds a new instance for each test, so Init runs before every test, and token and
    /// logins start empty each time.
    /// </summary>
    public CoreBaseServiceTests() => CorePlatformSetup.Init();

    /// <summary>
    /// A 500 status whose JSON body carries the error code, which the services turn into
    /// exceptions.
    /// </summary>
    private static (HttpStatusCode, string) Error(ErrorCodeType code) =>
        (HttpStatusCode.InternalServerError, JsonConvert.SerializeObject(new ErrorModel { StatusCode = 500, ErrorCode = code }));

    /// <summary>Logs in anna/hemligt with a new token; other calls need the current token.</summary>
    private (HttpStatusCode, string) Backend(string path, string body)
    {
        if (path == "/Login")
        {
            var credentials = JObject.Parse(body);
            if ((string)credentials["username"] != "anna" || (string)credentials["password"] != "hemligt")
                return (HttpStatusCode.OK, JsonConvert.SerializeObject(new UserDto { ErrNumber = 2, ErrDescription = "Felaktiga uppgifter" }));
            token = $"token{++logins}";
            return (HttpStatusCode.OK, JsonConvert.SerializeObject(new UserDto { Dst = token, UserId = 7, UserFullname = "Anna" }));
        }
        // The token is looked for in quotes, as a JSON string somewhere in the body.
        if (!body.Contains($"\"{token}\""))
            return Error(ErrorCodeType.DSTException);
        // Every accepted call gets the same single facility with an EL and an FV service.
        return (HttpStatusCode.OK, JsonConvert.SerializeObject(new[] { new GroupedSubscriptionDto { GroupId = "G1", Name = "Storgatan 1",
            Services = [new ServicesDto { GroupId = "G1", SubscriptionNr = "735-1", SubscriptionType = SubscrType.EL }, new ServicesDto { GroupId = "G1", SubscriptionNr = "FV-1", SubscriptionType = SubscrType.FV }] } }));
    }

    private (LoginService, SubscriptionService) Services()
    {
        // The login service gets the subscription service and a RefreshDstService on the same
        // client, so a re-login and the retried call reach the same Backend.
        var http = CorePlatformSetup.Backend(Backend);
        var subscriptions = new SubscriptionService(Topics, new NotificationService(Logger, Topics), http);
        return (new LoginService(subscriptions, new RefreshDstService(Logger, http), http), subscriptions);
    }

    [Fact]
    public async Task LoginStoresTheUserAndTheirFacilitiesWithServices()
    {
        var (login, subscriptions) = Services();

        Assert.True(await login.LoginAsync("anna", "hemligt"));

        var facility = Assert.Single(await subscriptions.GetSubscriptionsAsync());
        // EL maps to El and FV maps to Fjarrvarme, kept in the order they were received.
        Assert.Equal([ServiceType.El, ServiceType.Fjarrvarme], facility.Services.Select(x => x.ServiceType));
        Assert.Equal(LoginMethod.UserCredentials, (await DatabaseRepository.Current.LoadAllAsync<UserItem>()).Single().LoginMethod);
    }

    [Fact]
    public async Task RefusedLoginExplainsTheUsernameAndPasswordFormats()
    {
        var (login, _) = Services();

        var ex = await Assert.ThrowsAsync<LoginFailedException>(() => login.LoginAsync("anna", "fel"));

        Assert.StartsWith("Felaktiga uppgifter\n\nAnvändarnamn är personnummer", ex.Message);
    }

    [Fact]
    public async Task ExpiredSessionLogsInAgainWithTheStoredCredentialsAndRetries()
    {
        var (login, subscriptions) = Services();
        await login.LoginAsync("anna", "hemligt");
        // The stored token no longer matches, so the sync is refused once, logs in again (login 2)
        // and retries, leaving token2 stored.
        token = "ended-by-server";

        await subscriptions.SyncSubscriptionAsync();

        Assert.Equal(2, logins);
        Assert.Equal("token2", await SecureRepository.Current.LoadAsync<string>("Token"));
    }

    [Fact]
    public async Task ExpiredBankIdSessionLogsOut()
    {
        // A single stored user who logged in with BankID.
        await DatabaseRepository.Current.ClearAsync<UserItem>();
        await DatabaseRepository.Current.InsertOrReplaceAsync(new UserItem { UserId = 1, LoginMethod = LoginMethod.BankId });
        var loggedOut = false;
        WeakReferenceMessenger.Default.Register<LogoutMessage>(this, (_, _) => loggedOut = true);

        // Every call is answered with DSTException.
        var service = new SettingService(CorePlatformSetup.Backend((_, _) => Error(ErrorCodeType.DSTException)));

        await Assert.ThrowsAsync<SessionExpiredException>(service.GetUpdateIntervalAsync);
        Assert.True(loggedOut);
        // Unregisters so the handler does not outlive this test.
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }

    [Theory]
    [InlineData(ErrorCodeType.CommunicationError, typeof(ServerCommunicationException))]
    [InlineData(ErrorCodeType.Timeout, typeof(TimeoutException))]
    [InlineData(ErrorCodeType.SignPersonnrNotValidOnCustomer, typeof(SignFailedException))]
    [InlineData(ErrorCodeType.SignCancelled, typeof(SignCancelledException))]
    [InlineData(ErrorCodeType.UserDidNotCompleteAuth, typeof(LoginFailedException))]
    [InlineData(ErrorCodeType.Cancelled, typeof(LoginCancelledException))]
    [InlineData(ErrorCodeType.InvoiceNotFound, typeof(InvoiceNotFoundException))]
    [InlineData(ErrorCodeType.SmartControlServerNotResponding, typeof(SmartControlServerNotRespondingException))]
    [InlineData(ErrorCodeType.SmartControlSubscriptionNotValid, typeof(SmartControlErrorException))]
    [InlineData(ErrorCodeType.SmartInsightsServerNotResponding, typeof(SmartInsightsServerNotRespondingException))]
    [InlineData(ErrorCodeType.SmartInsightsNotEnoughData, typeof(SmartInsightsErrorException))]
    [InlineData(ErrorCodeType.NotFound, typeof(RequestException))]
    [InlineData(ErrorCodeType.BadRequest, typeof(RequestException))]
    public async Task ServerErrorCodesBecomeTheirExceptions(ErrorCodeType code, Type expected)
    {
        var service = new SettingService(CorePlatformSetup.Backend((_, _) => Error(code)));

        // ThrowsAny accepts any exception type, and IsType then demands the exact one.
        var ex = await Assert.ThrowsAnyAsync<Exception>(service.GetUpdateIntervalAsync);

        Assert.IsType(expected, ex);
        // Only a BaseException carries the code; for any other exception the fallback compares the
        // code with itself.
        Assert.Equal(code, (ex as BaseException)?.ErrorCode ?? code);
    }

    [Fact]
    public async Task OtherStatusCodesAreCommunicationErrors()
    {
        // A 502 with an empty body is not the error format, so it surfaces as the general
        // communication exception.
        var service = new SettingService(CorePlatformSetup.Backend((_, _) => (HttpStatusCode.BadGateway, "")));

        await Assert.ThrowsAsync<ServerCommunicationGeneralException>(service.GetUpdateIntervalAsync);
    }
}
