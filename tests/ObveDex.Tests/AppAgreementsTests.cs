/*
 * Loads AgreementsViewModel from an in-memory agreement service and checks how it splits, flags
 * and renews agreements, and how an add-on is signed through a popup. Loaded builds five
 * agreements of different types, four current and one future, and awaits LoadData before any list
 * is read. The add-on test then sets a SubscriptionService, opens the add-on popup, accepts it,
 * and reads what the Sign stub recorded. Sign is also used by the subscribe tests; offer and
 * add-on signing both go through one recording method.
 */
using Microsoft.Maui.Controls;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos.OfferDtos;
using ObveDex.Core.Models.Enums;
using ObveDex.Core.Services;
using ObveDex.Maui.Controls.CustomPopups;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Tests;

/// <summary>The agreements page: current and future agreements, which heading and renew button each gets, and adding an add-on.</summary>
public class AppAgreementsTests
{
    /// <summary>
    /// Every agreement shares one begin date, the EL utility and an empty article list.
    /// variableCosts adds a single variable-cost article, and addOns become the agreement's add-on
    /// offers.
    /// </summary>
    static AgreementItem Agreement(string id, SubscrType type, string title, bool renew = false, bool future = false, bool variableCosts = false, params OfferProductItem[] addOns) => new()
    {
        AgreementId = id, SubscriptionType = type, Title = title, CanRenewAgreement = renew, IsFutureAgreement = future, Utility = UtilityType.EL,
        AgreementBegin = new DateTime(2025, 1, 1), ArticleItems = [], VariableCosts = variableCosts ? [new() { ArticleName = "Påslag" }] : [], AddOnOffers = [.. addOns],
    };

    /// <summary>
    /// A and B are both EL agreements, but only A is current. So A is expected as
    /// CurrentElAgreement, while B lands among the future agreements. LoadData gets a subscription
    /// with no services, which the fake agreement service ignores anyway.
    /// </summary>
    static async Task<AgreementsViewModel> Loaded(ISignService sign = null) 
    {
        AppPlatformSetup.Init();
        var viewModel = new AgreementsViewModel(new Agreements(
        [
            Agreement("A", SubscrType.EL, "Elavtal Timpris", renew: true, variableCosts: true, addOns: [new() { OfferId = 9001, ProductId = 91, FriendlyName = "Bra miljöval" }, new() { OfferId = 9002, ProductId = 92, FriendlyName = "Prisskydd" }]),
            Agreement("N", SubscrType.EL, "Elnät Säkring 20A"),
            Agreement("P", SubscrType.PROD, "Mikroproduktion", renew: true),
            Agreement("F", SubscrType.FV, "Fjärrvärme Villa"),
            Agreement("B", SubscrType.EL, "Elavtal Fast pris", renew: true, future: true, variableCosts: true),
        ]), sign);
        await viewModel.LoadData(new SubscriptionItem { Services = [] });
        return viewModel;
    }

    /// <summary>
    /// Each heading flag is expected on exactly one current agreement, one per kind, and on none of
    /// the future ones. Renewal is split in two: A and B renew as electricity, P through the
    /// production flag, while N and F cannot renew.
    /// </summary>
    [Fact]
    public async Task Each_agreement_gets_its_heading_and_only_electricity_and_production_can_be_renewed()
    {
        var viewModel = await Loaded();

        Assert.Equal(["A", "N", "P", "F"], viewModel.CurrentAgreements.Select(a => a.Id));
        Assert.Equal(["B"], viewModel.FutureAgreements.Select(a => a.Id));
        Assert.False(viewModel.NoFutureAgreements);
        Assert.Equal("A", viewModel.CurrentElAgreement.Id);
        var flags = viewModel.CurrentAgreements.Concat(viewModel.FutureAgreements).Select(a =>
            (a.Id, a.IsFirstElAgreement, a.IsFirstElNatAgreement, a.IsFirstProdAgreement, a.IsFirstFjarrvarmeAgreement, a.CanRenewAgreement, a.CanRenewProdAgreement));
        Assert.Equal(
        [
            ("A", true, false, false, false, true, false),
            ("N", false, true, false, false, false, false),
            ("P", false, false, true, false, false, true),
            ("F", false, false, false, true, false, false),
            ("B", false, false, false, false, true, false),
        ], flags);
        // Neither add-on of A is signed. So no add-on is flagged first signed, and only the first
        // one is flagged first non-signed.
        Assert.Equal([(false, true), (false, false)], viewModel.CurrentAgreements[0].Addons.Select(a => (a.IsFirstSignedAddon, a.IsFirstNonSignedAddon)));
    }

    [Fact]
    public async Task An_accepted_add_on_is_signed_on_the_electricity_agreement_and_moves_to_the_signed_ones()
    {
        var sign = new Sign();
        var viewModel = await Loaded(sign);
        // The FV service is listed before the EL service. The expected EL1 therefore shows the
        // add-on is signed on the EL service, not simply on the first service listed.
        var subscriptions = new SubscriptionService(new CorePlatformSetup.Topics(), null, null);
        subscriptions.SetCurrentSubscription(new SubscriptionItem { GroupId = "G", Services = [new() { SubscriptionType = SubscrType.FV, SubscriptionNr = "FV1" }, new() { SubscriptionType = SubscrType.EL, SubscriptionNr = "EL1" }] });
        viewModel.SubscriptionService = subscriptions;
        var addOns = viewModel.CurrentAgreements[0].Addons;

        // Accepting the StandardPopup last shown is what triggers the signing. Nothing is recorded
        // by the stub before AcceptCommand runs.
        viewModel.ShowAddonPopup.Execute(addOns[1]);
        var popup = (StandardPopup)((ContentPage)CommunityToolkit.Maui.Views.Popup.Shown.Last()).Content;
        ((StandardPopupViewModel)popup.BindingContext).AcceptCommand.Execute(null);

        Assert.Equal(("EL1", "A", 9002, 92), (sign.SubscriptionNr, sign.Signed.CurrentAgreementId, sign.Signed.OfferId, sign.Signed.SelectedProducts.Single()));
        // After signing, the second add-on is both signed and the first signed one, and the first
        // add-on becomes the first non-signed one.
        Assert.Equal([(false, false, true), (true, true, false)], addOns.Select(a => (a.IsAddonSigned, a.IsFirstSignedAddon, a.IsFirstNonSignedAddon)));
    }

    /// <summary>
    /// Every call returns the fixed list, or the item with the given id, ignoring the service items
    /// and the cache-refresh flag. An unknown id makes First throw.
    /// </summary>
    class Agreements(List<AgreementItem> items) : IAgreementService
    {
        public Task<List<AgreementItem>> GetAgreementsAsync(List<ServiceItem> serviceItems, bool requestForCacheRefresh = false) => Task.FromResult(items);
        public Task<AgreementItem> GetAgreementAsync(string id, string title) => Task.FromResult(items.First(a => a.AgreementId == id));
        public Task SyncAgreementsAsync(List<ServiceItem> serviceItems) => Task.CompletedTask;
    }

    /// <summary>A sign service that accepts what it is given and keeps it.</summary>
    public class Sign : ISignService
    {
        /// <summary>
        /// Holds the last signing call's subscription number; it stays null until a signing
        /// happens, as does Signed.
        /// </summary>
        public string SubscriptionNr { get; private set; }
        public SignAgreementItem Signed { get; private set; }
        public bool CredentialsChecked { get; private set; }
        /// <summary>
        /// Accepts any username and password and only records that the check ran.
        /// </summary>
        public Task<bool> SignUserCredentialsAsync(string username, string password) { CredentialsChecked = true; return Task.FromResult(true); }
        /// <summary>
        /// The BankID members return empty results, since these tests sign with credentials only.
        /// </summary>
        public Task<BankIdSignInfoDto> SignBankIdAsync(string signText) => Task.FromResult(new BankIdSignInfoDto());
        public Task<BankIdSignStatusDto> CompleteSignWithBankIdAsync(string autostartToken, string bankIdOrderRef, string responseDate, string signText) => Task.FromResult(new BankIdSignStatusDto());
        public Task<BankIdSignStatusDto> CheckBankIdSignAsync(string bankIdOrderRef) => Task.FromResult(new BankIdSignStatusDto());
        public Task<string> GenerateSignQrCodeAsync(string autostartToken, string bankIdOrderRef, string responseDate) => Task.FromResult("");
        public Task<SignAgreementStatusItem> SignOfferAsync(SourceType source, UtilityType utility, string subscriptionNr, SignAgreementItem signAgreement) => Signing(subscriptionNr, signAgreement);
        public Task<SignAgreementStatusItem> SignAddOnOfferAsync(SourceType source, UtilityType utility, string subscriptionNr, SignAgreementItem signAgreement) => Signing(subscriptionNr, signAgreement);
        public Task CancelBankIdRequest() => Task.CompletedTask;

        /// <summary>
        /// Offer and add-on signing both end here, so a later call overwrites an earlier one and a
        /// test cannot tell which of the two ran. StatusId 1 is returned for every signing.
        /// </summary>
        Task<SignAgreementStatusItem> Signing(string subscriptionNr, SignAgreementItem signAgreement)
        {
            (SubscriptionNr, Signed) = (subscriptionNr, signAgreement);
            return Task.FromResult(new SignAgreementStatusItem { StatusId = 1 });
        }
    }
}
