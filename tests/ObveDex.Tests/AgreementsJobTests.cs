/*
 * The agreement jobs as the program joins itself, against a backend stand-in of their own (signing changes its
 * agreements): seeing them and adding an add-on in the app built by MauiProgram on the phone's platform, renewing
 * them through the stand-in phone's commands.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using ObveDex.Maui;
using ObveDex.Maui.Controls.CustomPopups;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Tests;

[CollectionDefinition("Agreements backend")]
public class AgreementsBackendCollection : ICollectionFixture<BackendFixture>;

[Collection("Agreements backend")]
public class AgreementsJobTests(BackendFixture backend)
{
    static readonly string[] ToAgreements = ["tap Logga in med användarnamn", "type Användarnamn anna.lindqvist", "type Lösenord Sommar2024", "tap Logga in",
        "tap Villa Björkvägen", "swipe", "swipe", "swipe", "swipe", "tap Klar", "tab Konto", "tap avtal"];

    // The first day of the month n months from now, as the backend's data counts its dates.
    static string Month(int n, int days = 0) => DateTime.Today.AddDays(1 - DateTime.Today.Day).AddMonths(n).AddDays(days).ToString("yyyy-MM-dd");

    static async Task<AgreementsViewModel> AgreementsAsync(string facility)
    {
        await JobSession.LoginAsync("anna.lindqvist", "Sommar2024", facility);
        var viewModel = IPlatformApplication.Current.Services.GetRequiredService<AgreementsViewModel>();
        await Refreshed(viewModel);
        return viewModel;
    }

    static async Task Refreshed(AgreementsViewModel viewModel)
    {
        viewModel.RefreshAgreementsCommand.Execute(null);
        await JobSession.Until(() => !viewModel.IsRefreshingAgreements);
    }

    [Fact]
    public async Task A_customer_sees_the_current_and_future_agreements_with_their_prices_and_articles()
    {
        var viewModel = await AgreementsAsync("Sommarstuga Kusten");

        var current = Assert.Single(viewModel.CurrentAgreements);
        Assert.Equal(("Elavtal Fast pris 12 mån", "Tidsbestämt", "111,88 öre/kWh", $"{Month(-4)} - {Month(8)}"),
            (current.Title, current.DeliveryTypeName, current.VariableCostFormatted + current.VariableArticleUnit, current.Period));
        Assert.Equal(["Timpris 111,88 öre/kWh", "Fast elpris 89,50 öre/kWh", "Månadsavgift 48,75 kr/mån", "Fast avgift 39,00 kr/mån"],
            current.Articles.Select(a => $"{a.Name} {a.Value}{a.ArticleUnit}"));
        Assert.Equal([("Tillägg Bra miljöval", $"{Month(1)} - Tillsvidare")], viewModel.FutureAgreements.Select(a => (a.Title, a.Period)));
    }

    [Fact]
    public async Task A_customer_adds_an_add_on_to_the_electricity_agreement_and_the_backend_records_it()
    {
        var viewModel = await AgreementsAsync("Villa Björkvägen");
        var addOn = viewModel.CurrentElAgreement.Addons.Single(a => a.Name == "Prisskydd");

        viewModel.ShowAddonPopup.Execute(addOn);
        var popup = (StandardPopupViewModel)((ContentPage)Popup.Shown.Last()).Content.BindingContext;
        Assert.Equal(("Aktivera prisskydd tillval", "Spotpriset i din faktura blir högst taket under november till mars."), (popup.Headline, popup.DescriptionText));
        popup.AcceptCommand.Execute(null);
        await JobSession.Until(() => addOn.IsAddonSigned);

        Assert.Equal("Prisskydd gäller från nästa dag.", addOn.SigningFeedback);
        await Refreshed(viewModel);
        Assert.Contains("Tillägg Prisskydd", viewModel.FutureAgreements.Select(a => a.Title));
        Assert.DoesNotContain("Prisskydd", viewModel.CurrentElAgreement.Addons.Select(a => a.Name));
    }

    [Fact]
    public void A_customer_changes_the_electricity_agreement_from_a_chosen_date_with_an_add_on_and_signs_with_BankID_on_this_phone()
    {
        var screen = AppStartTests.Phone(backend, [.. ToAgreements, "tap Förnya elavtal", "tap Välj #2", $"tap {Month(1)}", $"tap {Month(2)}",
            "tap Lägg till", "tap Lägg till", "tap Signera med BankID", "tap Jag godkänner", "tap Signera med BankID", "screen"]);

        Assert.StartsWith("== AgreementsPage", screen);
        Assert.Contains($"Elavtal Timpris\nAvtalstyp\nTillsvidare\nPris\n6,75 öre/kWh\nBindningstid\n2023-01-01 - {Month(2, -1)}", screen);
        Assert.Contains($"Elavtal Fast pris 12 månader\nAvtalstyp\nTidsbestämt\nBindningstid\n{Month(2)} - {Month(14, -1)}", screen);
        Assert.Contains($"Tillägg Bra miljöval\nAvtalstyp\nTillsvidare\nBindningstid\n{Month(2)} - Tillsvidare", screen);
    }

    [Theory]
    [InlineData("Ersättning inklusive moms", "Mikroproduktion Spot",
        new[] { "tap Lösenord", "type Användarnamn anna.lindqvist", "type Lösenord fel", "tap Signera avtal", "tap OK", "type Lösenord Sommar2024", "tap Signera avtal" })]
    [InlineData("Ersättning exklusive moms", "Mikroproduktion Spot exkl. moms", new[] { "tap Signera med BankID på annan enhet" })]
    public void A_customer_renews_the_micro_production_agreement_with_or_without_VAT(string choice, string agreement, string[] signing)
    {
        var screen = AppStartTests.Phone(backend, [.. ToAgreements, "tap Signera nytt avtal", "tap Fortsätt", $"tap {choice}", "tap Jag godkänner", .. signing]);

        Assert.StartsWith("== AgreementsPage", screen);
        Assert.Contains($"Mikroproduktion Överskottsel\nAvtalstyp\nTillsvidare\nBindningstid\n2021-04-15 - {Month(1, -1)}", screen);
        Assert.Contains($"\n{agreement}\nAvtalstyp\nTillsvidare\nBindningstid\n{Month(1)} - Tillsvidare", screen);
    }
}
