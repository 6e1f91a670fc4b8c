/*
 * Drives the signing of a new agreement for one chosen proposal. The constructor derives the
 * discount texts, the start dates, the period text and the validation objects. The user picks a
 * start date and accepts the terms, then signs either with a username and password or with BankID.
 * Both signing paths end in SignNewOffer, which submits the proposal's product plus the checked
 * addons. On success it invokes Callback with the selected subscription and pops to the navigation
 * root.
 */
using ObveDex.Core;
using ObveDex.Core.Exceptions;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos.OfferDtos;
using ObveDex.Core.Models.Enums;
using ObveDex.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ObveDex.ViewModels
{
    public class AgreementSubscribeViewModel : BaseViewModel
    {
        /// <summary>
        /// Dereferences selectedProposal and currentAgreement without checks, so both must be
        /// non-null.
        /// </summary>
        public AgreementSubscribeViewModel(ProposalItemViewModel selectedProposal, AgreementItemViewModel currentAgreement, Action<SubscriptionItem> callback)
        {
            Callback = callback;
            SelectedProposal = selectedProposal;
            Articles = SelectedProposal.Articles;
            Addons = SelectedProposal.Addons;
            this.SubscriptionsViewModel = new SubscriptionsViewModel(false);

            CurrentAgreement = currentAgreement;

            AddonsExist = selectedProposal.Addons.Count > 0;
            // The agreement counts as fixed when the proposal title begins with "fast", ignoring
            // case.
            IsFixedAgreement = selectedProposal.Title.ToLower().StartsWith("fast");
            // AgreementDate starts as the proposal's StartDate and is overwritten once a start
            // date is chosen below.
            SignAgreementItem = new SignAgreementItem() { AgreementDate = SelectedProposal.StartDate, CurrentAgreementId = CurrentAgreement.Id, OfferId = SelectedProposal.OfferId };

            //variable cost discount
            try
            {
                // Only the first discount article of each list is shown; if this block throws, the
                // error is printed and the discount flags keep whatever was set before the
                // failure.
                var variableDiscountArticle = SelectedProposal.VariableCostArticles.FirstOrDefault(a => a.IsDiscount);
                HasVariableCostDiscount = variableDiscountArticle != null;

                if (HasVariableCostDiscount)
                {
                    VariableCostDiscountName = variableDiscountArticle.Name;
                    VariableCostDiscountValue = variableDiscountArticle.VatValue;
                    VariableCostTextColor = variableDiscountArticle.TextColor;
                }

                //monthly cost discount
                var monthlyDiscountArticle = SelectedProposal.MonthlyCostArticles.FirstOrDefault(a => a.IsDiscount);
                HasMonthlyCostDiscount = monthlyDiscountArticle != null;

                if (HasMonthlyCostDiscount)
                {
                    MonthlyCostDiscountName = monthlyDiscountArticle.Name;
                    MonthlyCostDiscountValue = monthlyDiscountArticle.VatValue;
                    MonthlyCostTextColor = monthlyDiscountArticle.TextColor;
                }
            }
            catch (Exception ex) { ex.Print(); }

            //dates
            try
            {
                // Defaults to the first offered start date; with none offered, it falls back to
                // the proposal's StartDate. Either way the date is shown as yyyy-MM-dd.
                StartDates = SelectedProposal.StartDates;

                if (StartDates.Count > 0)
                {
                    SelectedStartDate = StartDates[0];
                    SelectedStartDateText = SelectedStartDate.ToString("yyyy-MM-dd");
                }
                else
                {
                    SelectedStartDate = SelectedProposal.StartDate;
                    SelectedStartDateText = SelectedStartDate.ToString("yyyy-MM-dd");
                }

                SignAgreementItem.AgreementDate = SelectedStartDate;
            }
            catch (Exception ex)
            {
                ex.Print();
            }

            //date and period text
            if (IsFixedAgreement)
            {
                // Initially, a fixed agreement shows the proposal's Period text, while an
                // open-ended one shows the start date followed by a fixed suffix.
                SelectedPeriod = SelectedProposal.Period;
            }
            else
            {
                SelectedPeriod = SelectedStartDateText + " - Tillsvidare";
            }

            HasMultipleStartDates = StartDates.Count > 1;

            // The personal number must be non-empty and pass IsValidPNrRule; username and password
            // only need to be non-empty.
            PNr = new ValidatableObject<string>(new List<IValidationRule<string>>()
            {
                new IsNotNullOrEmptyRule<string>(Strings.Missing_PNr),
                new IsValidPNrRule<string>(Strings.Not_Valid_PNr)
            });

            Username = new ValidatableObject<string>(new List<IValidationRule<string>>()
            {
                new IsNotNullOrEmptyRule<string>(Strings.Missing_Username)
            });

            Password = new ValidatableObject<string>(new List<IValidationRule<string>>()
            {
                new IsNotNullOrEmptyRule<string>(Strings.Missing_Password)
            });

            // The signing service is resolved from the container once, and this instance serves
            // every sign and cancel call.
            this.signService = ComponentContainer.Current.Resolve<ISignService>();
        }

        /// <summary>
        /// Reads the first stored UserItem's LoginMethod on the main thread; with no user stored,
        /// the method is null and LoggedInWithUserCredentials becomes false.
        /// </summary>
        public override void Appearing()
        {
            base.Appearing();

            Device.BeginInvokeOnMainThread(async () =>
            {
                //check how user is logged in
                var loginMethod = (await DatabaseRepository.Current.LoadAllAsync<UserItem>())?.FirstOrDefault()?.LoginMethod;
                LoggedInWithUserCredentials = loginMethod == LoginMethod.UserCredentials;
            });
        }

        /// <summary>
        /// Rebuilds SelectedProducts on every call, clearing it first so a retry does not add
        /// duplicates: the main product goes in first, then each checked addon.
        /// </summary>
        private async Task SignNewOffer()
        {
            try
            {
                this.SignAgreementItem.SelectedProducts.Clear();
                this.SignAgreementItem.SelectedProducts.Add(SelectedProposal.ProductId);

                foreach (var addon in Addons.Where(i => i.Checked))
                {
                    this.SignAgreementItem.SelectedProducts.Add(addon.AddOnProductId);
                }


                // Uses the first Normal service of the selected subscription; if there is none,
                // the dereference below throws and the catch shows the error dialog.
                var subscriptionService = this.SubscriptionsViewModel.SelectedSubscription.Services.Where(s => s.SubscriptionType == SubscriptionType.Normal).FirstOrDefault();


                var result = await this.signService.SignOfferAsync(subscriptionService.SourceType, subscriptionService.Utility, subscriptionService.SubscriptionNr, SignAgreementItem);

                // Only StatusId 1 counts as success. It leads to a confirmation, the callback, a
                // pop to the root and an analytics event; any other status shows the returned
                // ErrorInfo.
                if (result.StatusId == 1)
                {
                    this.ShowAlert(Strings.Signed_New_Agreement_Dialog_Message, Strings.Signed_New_Agreement_Dialog_Title);
                    Callback(SubscriptionsViewModel.SelectedSubscription);
                    await Navigation.PopToRootAsync();
                    FirebaseAnalyticsService.LogEvent("renew_agreement");
                }
                else
                {
                    ShowAlert(result.ErrorInfo, Strings.Gen_Error_Sign);
                }
            }
            catch (Exception ex)
            {
                ShowExceptionDialog(ex, true, true);
            }

        }

        ICommand selectStartDateCommand;
        public ICommand SelectStartDateCommand => selectStartDateCommand ?? (selectStartDateCommand = new Command(async () =>
        {
            // Each date's yyyy-MM-dd text serves as both the label and the id, and the reply is
            // matched back against StartDates by that same text.
            var dates = StartDates.Select(x => new DialogItem() { Text = x.ToString("yyyy-MM-dd"), Id = x.ToString("yyyy-MM-dd") }).ToArray();
            var res = await ShowSimpleDialogAsync(Strings.Select_Start_Date, Strings.Gen_Cancel, null, dates);
            // A cancel or an empty reply leaves the current selection untouched.
            if (string.IsNullOrEmpty(res) || res == Strings.Gen_Cancel)
            {
                return;
            }

            var startDate = StartDates.FirstOrDefault(x => x.ToString("yyyy-MM-dd") == res);
            SelectedStartDate = startDate;
            SelectedStartDateText = SelectedStartDate.ToString("yyyy-MM-dd");
            SignAgreementItem.AgreementDate = SelectedStartDate;

            if (IsFixedAgreement)
            {
                var months = SelectedProposal.ProductLength;
                // A fixed period ends one day before start plus ProductLength months; with 12
                // months, a start on the 1st of a month ends on the last day of the month before
                // that month a year later.
                SelectedPeriod = SelectedStartDateText + " - " + (SelectedStartDate.AddMonths(months)).AddDays(-1).ToString("yyyy-MM-dd");
            }
            else
            {
                SelectedPeriod = SelectedStartDateText + " - Tillsvidare";
            }
        }));


        ICommand signUserCredentialsCommand;
        /// <summary>
        /// Checks run in order: terms accepted, network available, not already busy, then username
        /// and password valid. Only after all of them pass does it verify the credentials and sign,
        /// and IsBusy is always reset in finally.
        /// </summary>
        public ICommand SignUserCredentialsCommand => signUserCredentialsCommand ?? (signUserCredentialsCommand = new Command(async () =>
        {
            if (!TermsAccepted)
            {
                ShowTermsValidation = true;
                return;
            }


            if (!NetStatusHelper.IsConnected)
            {
                ShowNoNetworkError();
                return;
            }
            if (IsBusy) return;
            if (!Username.Validate() || !Password.Validate())
            {
                return;
            }
            try
            {
                IsBusy = true;
                var res = await this.signService.SignUserCredentialsAsync(Username.Value, Password.Value);
                if (res)
                {
                    await SignNewOffer();
                }
                else
                {
                    ShowAlert(Strings.Wrong_Username_Password, Strings.Gen_Error_Sign);
                }
            }
            catch (Exception ex)
            {
                ShowExceptionDialog(ex, true, true);
            }
            finally
            {
                IsBusy = false;
            }


        }));

        ICommand signBankIdCommand;
        /// <summary>
        /// Starts a BankID order for the personal number and tries to open the BankID app through a
        /// platform-dependent URL. If the URL cannot be opened, the user is told to use another
        /// device. It then checks the order's result, and only SignedStatus 1 proceeds to
        /// SignNewOffer.
        /// </summary>
        public ICommand SignBankIdCommand => signBankIdCommand ?? (signBankIdCommand = new Command(async () =>
        {
            //open link, check status, authorize

            if (!TermsAccepted)
            {
                ShowTermsValidation = true;
                return;
            }

            if (!NetStatusHelper.IsConnected)
            {
                ShowNoNetworkError();
                return;
            }
            if (!PNr.Validate()) return;

            try
            {
                IsBusy = true;
                IsBankIdBusy = true;
                var signInfo = await this.signService.SignBankIdAsync(PNr.Value, Strings.Approve_New_Agreement);

                var bankIdUrl = Device.RuntimePlatform == Device.Android ? "bankid:///?autostarttoken=null&redirect=true" : $"https://app.bankid.com?autostarttoken={"null"}&redirect={"null"}";
                if (await Launcher.CanOpenAsync(bankIdUrl))
                {
                    await Launcher.OpenAsync(bankIdUrl);
                }
                else
                {
                    this.ShowAlert(Strings.Open_BankID_Other_Device_Continue_Sign_In, Strings.BankID_Missing_Title);
                }



                var signResult = await this.signService.CheckBankIdSignAsync(signInfo.BankIdOrderRef);

                if (signResult.SignedStatus == 1)
                {
                    await SignNewOffer();
                }
                else
                {
                    this.ShowAlert(Strings.BankID_Sign_In_Failed_Message, Strings.Gen_Error_Sign);
                }
            }
            catch (SignFailedException sfe)
            {
                // A SignFailedException shows its own message rather than the generic exception
                // dialog.
                this.ShowAlert(sfe.Message, Strings.Gen_Error_Sign);
            }
            catch (Exception ex)
            {
                ShowExceptionDialog(ex, true, true);

            }
            finally
            {
                IsBusy = false;
                IsBankIdBusy = false;
            }
          
        }));

        ICommand cancelBankIdCommand;
        public ICommand CancelBankIdCommand => cancelBankIdCommand ?? (cancelBankIdCommand = new Command(() =>
        {
            // Cancels the pending BankID request and clears both busy flags right away, without
            // waiting for the running sign command to finish.
            signService.CancelBankIdRequest();
            IsBusy = false;
            IsBankIdBusy = false;
        }));

        ICommand cancelSubscribeCommand;
        public ICommand CancelSubscribeCommand => cancelSubscribeCommand ?? (cancelSubscribeCommand = new Command(async () =>
        {
            await Navigation.PopToRootAsync(true);
        }));

        ICommand readTermsCommand;
        public ICommand ReadTermsCommand => readTermsCommand ?? (readTermsCommand = new Command(async () =>
        {
            await Browser.OpenAsync("https://www.lannoza.se/kundservice/avtalsvillkor-och-blanketter/", BrowserLaunchMode.SystemPreferred);
        }));

        ICommand toggleTermsAccepted;
        public ICommand ToggleTermsAccepted => toggleTermsAccepted ?? (toggleTermsAccepted = new Command(() =>
        {
            // Toggling the terms checkbox also hides the terms validation message.
            TermsAccepted = !TermsAccepted;
            ShowTermsValidation = false;
        }));

        /// <summary>
        /// Receives the selected subscription after a successful signing.
        /// </summary>
        public Action<SubscriptionItem> Callback { get; set; }

        public string VariableCostDiscountName { get; set; }
        public string VariableCostDiscountValue { get; set; }
        public string MonthlyCostDiscountName { get; set; }
        public string MonthlyCostDiscountValue { get; set; }
        /// <summary>
        /// Discount text colors stay "black" unless a discount article provides its own TextColor.
        /// </summary>
        public string VariableCostTextColor { get; set; } = "black";
        public string MonthlyCostTextColor { get; set; } = "black";
        public bool HasVariableCostDiscount { get; set; }
        public bool HasMonthlyCostDiscount { get; set; }
        public string SelectedPeriod { get; set; }
        public bool HasMultipleStartDates { get; set; }
        public List<DateTime> StartDates { get; set; }
        public DateTime SelectedStartDate { get; set; }
        public string SelectedStartDateText { get; set; }
        public bool AddonsExist { get; set; }

        public SignAgreementItem SignAgreementItem { get; set; }
        public AgreementItemViewModel CurrentAgreement { get; set; }
        public ProposalItemViewModel SelectedProposal { get; set; }
        public SubscriptionsViewModel SubscriptionsViewModel { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<ArticleItemViewModel> Articles { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<AddonItemViewModel> Addons { get; set; }

        public bool TermsAccepted { get; set; }
        public bool SignWithUserCredentialsIsPossible { get; set; }
        public bool IsFixedAgreement { get; set; }
        public bool LoggedInWithUserCredentials { get; set; }
        public bool ShowTermsValidation { get; set; }
        public bool IsBankIdBusy { get; set; }
        public ValidatableObject<string> PNr { get; set; }
        public ValidatableObject<string> Username { get; set; }
        public ValidatableObject<string> Password { get; set; }
        public bool RememberMe { get; set; }

        readonly ISignService signService;
    }
}
