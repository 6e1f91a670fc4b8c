/*
 * Checks that the login view model validates both fields before calling the login service and,
 * once the service accepts, navigates to a page chosen by the facilities' local-net-area flags. A
 * recording ILoginService stub stands in for the backend, and the ViewModel helper wires it in
 * with generated fakes for the other services and a list of subscriptions.
 */
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Tests;

/// <summary>Logging in with a username and password: what is asked for, and where the facilities lead.</summary>
public class LoginViewModelTests
{
    /// <summary>
    /// Records every username and password pair it is asked to log in with and answers each with
    /// the fixed result given at construction; LoginLastUserAsync always reports failure.
    /// </summary>
    class Login(bool answer) : ILoginService
    {
        public List<(string, string)> Tries { get; } = [];
        public Task<bool> LoginAsync(string username, string password) { Tries.Add((username, password)); return Task.FromResult(answer); }
        public Task<bool> LoginLastUserAsync() => Task.FromResult(false);
    }

    /// <summary>
    /// The facilities given here become the subscriptions the view model sees through
    /// FakeSubscriptions.
    /// </summary>
    static LoginViewModel ViewModel(Login login, params SubscriptionItem[] facilities) =>
        new(login, AppServiceFake<ILoginBankIdService>.Create(), AppServiceFake<IRefreshDstService>.Create(),
            AppServiceFake<IServerDisturbanceService>.Create()) { SubscriptionService = new FakeSubscriptions(facilities) };

    [Theory]
    [InlineData("", "hemligt", false, true)]
    [InlineData("anna", "", true, false)]
    [InlineData("anna", "hemligt", true, true)]
    public void Login_asks_for_both_username_and_password(string username, string password, bool usernameValid, bool passwordValid)
    {
        AppPlatformSetup.Init();
        // The service refuses, so this test looks only at validation and at whether a try reached
        // the service.
        var login = new Login(false);
        var viewModel = ViewModel(login);
        viewModel.Username.Value = username;
        viewModel.Password.Value = password;

        viewModel.LoginCommand.Execute(null);

        Assert.Equal((usernameValid, passwordValid), (viewModel.Username.IsValid, viewModel.Password.IsValid));
        // A try is recorded only when both fields are valid; for example, the row with an empty
        // password leaves Tries empty.
        Assert.Equal(usernameValid && passwordValid ? [(username, password)] : [], login.Tries);
    }

    [Theory]
    [InlineData(new[] { true, false }, "//Login/LoginPage/Subscriptions")]
    [InlineData(new[] { true }, "//HomeInternal/HomePage")]
    [InlineData(new[] { false }, "//HomeExternal/HomePageExternal")]
    public async Task After_login_the_facilities_pick_the_next_page(bool[] localNetAreas, string location)
    {
        using var shell = new AppTestShell();
        // Each flag becomes one facility named by its index, so { true, false } gives one facility
        // inside the local net area and one outside; the mix leads to the Subscriptions page,
        // while a single facility leads to the internal or external home.
        var facilities = localNetAreas.Select((local, i) => new SubscriptionItem { Name = $"Anläggning {i}", GroupId = $"G{i}", IsLocalNetArea = local }).ToArray();
        var viewModel = ViewModel(new Login(true), facilities);
        viewModel.Username.Value = "anna";
        viewModel.Password.Value = "hemligt";

        Assert.Equal(location, await shell.LocationAfter(() => viewModel.LoginCommand.Execute(null)));
    }
}
