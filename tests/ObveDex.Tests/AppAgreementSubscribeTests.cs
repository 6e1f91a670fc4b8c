/*
 * Drives the renewal and micro-production signing view models against a stub sign service, then
 * checks what they show and what they sign. Subscribe builds a renewal view model around one
 * proposal and calls OnAppearing, and the start date, period, discount and add-on flags are read
 * back after that. Facility gives the signing tests a SubscriptionService whose current
 * subscription holds one service of a chosen type. Each signing test follows the same order: set
 * the subscription service, callback and credentials, accept the terms, run
 * SignUserCredentialsCommand, then read what the stub recorded.
 */
using System.Collections.ObjectModel;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Enums;
using ObveDex.Core.Services;
using ObveDex.Maui.Resources;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Tests;

/// <summary>Signing a renewed agreement: the start date and period shown, and what is signed once the terms, the credentials and (for micro-production) the VAT choice are given.</summary>
public class AppAgreementSubscribeTests
{
    /// <summary>
    /// Two start dates a month apart: listing both makes HasMultipleStartDates true, and First is
    /// the one the view model is expected to choose.
    /// </summary>
    static readonly DateTime First = new(2025, 2, 1), Second = new(2025, 3, 1);

    /// <summary>
    /// The SubscriptionService gets no further dependencies and one current subscription in group G
    /// with a single service. The number expected on the signed offer (EL1 or PROD1) is that
    /// service's number.
    /// </summary>
    static SubscriptionService Facility(SubscrType type, string number)
    {
        var subscriptions = new SubscriptionService(new CorePlatformSetup.Topics(), null, null);
        subscriptions.SetCurrentSubscription(new SubscriptionItem { GroupId = "G", Services = [new() { SubscriptionType = type, SubscriptionNr = number }] });
        return subscriptions;
    }

    /// <summary>
    /// Init runs before the view model is built. The proposal carries a discount article on the
    /// variable cost only, and two add-ons of which only the first is already signed. OnAppearing
    /// runs last, once the agreement and proposal are set.
    /// </summary>
    static AgreementSubscribeViewModel Subscribe(bool furtherMore, AppAgreementsTests.Sign sign = null)
    {
        AppPlatformSetup.Init();
        var viewModel = new AgreementSubscribeViewModel(sign)
        {
            CurrentAgreement = new AgreementItemViewModel { Id = "A-5521" },
            SelectedProposal = new ProposalItemViewModel
            {
                Title = "Fast pris 12 mån", VariableCost = "89,50", MonthlyCost = "39", ProductId = 42, OfferId = 8002, ProductLength = 12, IsFurtherMore = furtherMore, Period = "2025-02-01 - 2026-01-31",
                StartDate = First, StartDates = [First, Second], Articles = [],
                VariableCostArticles = [new() { Name = "Rabatt", VatValue = "-2,00 ", IsDiscount = true }], MonthlyCostArticles = [],
                Addons = [new() { AddOnProductId = 91, IsAddonSigned = true }, new() { AddOnProductId = 92 }],
            },
        };
        viewModel.OnAppearing();
        return viewModel;
    }

    /// <summary>
    /// A fixed-length proposal is expected to keep the period string it carries. With IsFurtherMore
    /// the period becomes the start date followed by the open-ended word instead of the proposal's
    /// end.
    /// </summary>
    [Theory]
    [InlineData(false, "2025-02-01 - 2026-01-31")]
    [InlineData(true, "2025-02-01 - Tillsvidare")]
    public void The_first_start_date_is_chosen_and_a_fixed_agreement_keeps_its_period(bool furtherMore, string period)
    {
        var viewModel = Subscribe(furtherMore);

        Assert.Equal((period, "2025-02-01", true, First), (viewModel.SelectedPeriod, viewModel.SelectedStartDateText, viewModel.HasMultipleStartDates, viewModel.SignAgreementItem.AgreementDate));
        Assert.Equal((true, "Rabatt", "-2,00 ", false), (viewModel.HasVariableCostDiscount, viewModel.VariableCostDiscountName, viewModel.VariableCostDiscountValue, viewModel.HasMonthlyCostDiscount));
        Assert.Equal([(true, false), (false, true)], viewModel.Addons.Select(a => (a.IsFirstAddedAddon, a.IsFirstNonAddedAddon)));
        // The accessibility texts wrap the proposal's cost strings, unchanged, in their unit
        // wording.
        Assert.Equal(("Kilowattimmepris 89,50 öre per kilowattimme", "Månadsavgift 39 kronor per månad"), (viewModel.KilowattSubscribtionAccessibility, viewModel.MonthCostSubscribtionAccessibility));
    }

    [Fact]
    public void Signing_needs_the_terms_and_then_signs_the_offer_with_the_chosen_add_ons()
    {
        // The stub records whether the credentials were checked and which subscription number and
        // agreement item were signed.
        var sign = new AppAgreementsTests.Sign();
        var viewModel = Subscribe(false, sign);
        viewModel.SubscriptionService = Facility(SubscrType.EL, "EL1");
        SubscriptionItem renewed = null;
        viewModel.Callback = subscription => renewed = subscription;
        viewModel.Username.Value = "anna.lindqvist";
        viewModel.Password.Value = "Sommar2024";

        // With the terms not accepted, the command only raises the terms validation.
        // CredentialsChecked staying false shows it stops before the credentials reach the sign
        // service.
        viewModel.SignUserCredentialsCommand.Execute(null);
        Assert.Equal((true, false), (viewModel.ShowTermsValidation, sign.CredentialsChecked));

        // After the terms are accepted, the same command runs the whole path: credentials pass the
        // stub, and the offer is signed on the EL service's number with the proposal's offer id
        // and first start date.
        viewModel.ToggleTermsAccepted.Execute(null);
        viewModel.SignUserCredentialsCommand.Execute(null);

        Assert.False(viewModel.ShowTermsValidation);
        Assert.Equal(("EL1", "A-5521", 8002, First), (sign.SubscriptionNr, sign.Signed.CurrentAgreementId, sign.Signed.OfferId, sign.Signed.AgreementDate));
        // The selected products are the proposal's product followed by the add-ons marked signed.
        // Add-on 92 is not marked, so it is left out.
        Assert.Equal([42, 91], sign.Signed.SelectedProducts);
        // The callback receives the current subscription, identified here by its group id.
        Assert.Equal("G", renewed.GroupId);
    }

    /// <summary>
    /// A micro-production offer cannot be signed until a VAT option is chosen. Each of the two
    /// buttons is expected to pick one of the two offers. With no choice, nothing is signed, no
    /// subscription number is used, and the radio button shows the missing-choice text.
    /// </summary>
    [Theory]
    [InlineData("moms", 183)]
    [InlineData("without", 216)]
    [InlineData(null, null)]
    public void Micro_production_signs_the_offer_with_or_without_VAT_as_chosen(string choice, int? product)
    {
        AppPlatformSetup.Init();
        var sign = new AppAgreementsTests.Sign();
        // The two offers differ in ProductTypeId and product. The VAT choice is expected to sign
        // product 183, and the choice without VAT product 216.
        var viewModel = new AgreementMikroSubscribeViewModel(sign)
        {
            CurrentMikroprodAgreement = new MikroprodItemViewModel { Id = "P-0712", StartDates = [First] },
            Offers = [new() { ProductTypeId = 83, ProductId = 183, OfferId = 8183 }, new() { ProductTypeId = 116, ProductId = 216, OfferId = 8216 }],
        };
        viewModel.OnAppearing();
        viewModel.SubscriptionService = Facility(SubscrType.PROD, "PROD1");
        viewModel.Callback = _ => { };
        viewModel.Username.Value = "anna.lindqvist";
        viewModel.Password.Value = "Sommar2024";
        viewModel.ToggleTermsAccepted.Execute(null);
        if (choice == "moms") { viewModel.MomsPressed = true; viewModel.SelectMomsAgreementCommand.Execute(null); }
        if (choice == "without") { viewModel.WithoutMomsPressed = true; viewModel.SelectWithoutMomsAgreementCommand.Execute(null); }

        viewModel.SignUserCredentialsCommand.Execute(null);

        // When nothing was signed, Signed stays null, the null-conditional gives null, and that
        // matches the null product of the no-choice case.
        Assert.Equal(product, sign.Signed?.SelectedProducts.Single());
        Assert.Equal(product is null ? null : "PROD1", sign.SubscriptionNr);
        Assert.Equal(product is null ? Strings.Missing_RadioButton : null, viewModel.RadioButton.Error);
    }
}
