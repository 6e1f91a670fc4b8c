/*
 * Drives a screen where a customer with an existing microproduction agreement signs a new one:
 * Shell navigation supplies the offers, the current agreement and a callback, and OnAppearing
 * derives the start date, the displayed period and a SignAgreementItem from them. The user can
 * sign with username and password, or with BankID either in an app on the device or by QR code.
 * Both BankID paths start an order, keep it in SignInfo and poll its status on a PeriodicTimer
 * until LoopCanBeAborted is set or a retry limit is reached. Every successful path ends in
 * SignNewOffer, which submits the offer chosen by the VAT selection, runs the callback and
 * navigates to the agreements list. Five flags (navigation bar, waiting, QR, app-not-found, busy)
 * decide which part of the page shows, and they are only set together through the Show... methods.
 */
using ObveDex.Core;
using ObveDex.Core.Exceptions;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos.OfferDtos;
using ObveDex.Core.Models.Enums;
using ObveDex.Core.Services;
using ObveDex.Maui.Helpers;
using ObveDex.Maui.Resources;
using ObveDex.Maui.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http.Headers;
using System.Windows.Input;

#pragma warning disable CS1998 // Async method lacks 'await' operators and will run synchronously

namespace ObveDex.Maui.ViewModels
{
    /// <summary>
    /// Shell fills these properties from the navigation query keys, so navigation must supply them:
    /// OnAppearing reads CurrentMikroprodAgreement at once, and SignNewOffer later reads Offers and
    /// Callback.
    /// </summary>
    [QueryProperty(nameof(Offers), "offers")]
    [QueryProperty(nameof(CurrentMikroprodAgreement), "currentMikroprodAgreement")]
    [QueryProperty(nameof(Callback), "callback")]
    [QueryProperty(nameof(SelectedMikroProposal), "proposalMikroItem")]
    public class AgreementMikroSubscribeViewModel : BaseViewModel
    {
        #region Fields
        private ICommand selectStartDateCommand;
        private ICommand signUserCredentialsCommand;
        private ICommand signBankIdCommand;
        private ICommand selectMomsAgreementCommand;
        private ICommand selectWithoutMomsAgreementCommand;
        private ICommand cancelBankIdCommand;
        private ICommand cancelSubscribeCommand;
        private ICommand readTermsCommand;
        private ICommand toggleTermsAccepted;
        private ICommand updateTermsValidation;
        private ICommand showMoreAgreementInfoCommand;
        private ICommand mikroprodInfoCommand;
        private ICommand displayQrCode;
        /// <summary>
        /// Products of the offer; SignNewOffer picks the one to sign by ProductTypeId, depending on
        /// the VAT choice.
        /// </summary>
        private List<OfferProductItem> _offers;
        private string _variableCostTextColor = "black";
        private string _monthlyCostTextColor = "black";
        /// <summary>
        /// Invoked with the selected subscription after a successful signing, before the page
        /// navigates away.
        /// </summary>
        private Action<SubscriptionItem> _callback;
        private bool _isMoreAgreementInfoEnabled;
        private string _variableCostDiscountName;
        private string _variableCostDiscountValue;
        private string _monthlyCostDiscountName;
        private string _monthlyCostDiscountValue;
        private bool _hasVariableCostDiscount;
        private bool _hasMonthlyCostDiscount;
        private string _selectedPeriod;
        private bool _hasMultipleStartDates;
        /// <summary>
        /// Dates the new agreement may start on; the first one becomes the default when the page
        /// appears.
        /// </summary>
        private List<DateTime> _startDates;
        private DateTime _selectedStartDate;
        private string _selectedStartDateText;
        /// <summary>
        /// Request body for SignOfferAsync. It is rebuilt on every appearance, and the start date,
        /// products and offer id are written into it before signing.
        /// </summary>
        private SignAgreementItem _signAgreementItem;
        private bool _isNavigationbarVisible = true;
        private AgreementItemViewModel _currentAgreement;
        private MikroprodItemViewModel _currentMikroprodAgreement;
        private AgreementMikroprodViewModel _selectedMikroProposal;
        private ObservableCollection<ArticleItemViewModel> _articles;
        private string _displayPeriod;
        private string _productDescription;
        private string _entity;
        private string _priceFormatted;
        private string _articleName;
        private bool _isDiscount;
        private bool _withoutMomsPressed;
        private bool _termsAccepted;
        private bool _momsPressed;
        private bool _signWithUserCredentialsIsPossible;
        private bool _loggedInWithUserCredentials;
        private bool _showTermsValidation;
        private bool _isBankIdAppNotFoundVisible;
        private bool _isBankIdBusy;
        private bool _isQrCodeVisible;
        private ValidatableObject<string> _radioButton;
        private ValidatableObject<string> _username;
        private ValidatableObject<string> _password;
        private bool _rememberMe;
        private ImageSource _qrCodeImage;
        /// <summary>
        /// Stop flag shared by both BankID timer loops; each loop checks it after every tick and
        /// cancels its token when it is set.
        /// </summary>
        private bool _loopCanBeAborted;
        private ObservableCollection<AddonItemViewModel> addons;
        /// <summary>
        /// Order data for the current BankID signing, shared by the app flow, the QR flow and the
        /// status check; whichever flow starts last replaces it, so the others then work with the
        /// new order.
        /// </summary>
        private BankIdSignInfoDto SignInfo;
        private readonly ISignService _signService;
        #endregion

        #region Constructor
        /// <summary>
        /// The sign service is the only injected dependency; the database, subscription and
        /// analytics services are reached through static members.
        /// </summary>
        public AgreementMikroSubscribeViewModel(ISignService signService)
        {
            this._signService = signService;
        }

        /// <summary>
        /// Rebuilds the page state on every appearance, so a previous date choice and any typed
        /// username or password are reset.
        /// </summary>
        public override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // Queued to the main thread, so LoggedInWithUserCredentials is set some time after
                // the rest of this method has run, not before it.
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    var loginMethod = (await DatabaseRepository.Current.LoadAllAsync<UserItem>())?.FirstOrDefault()?.LoginMethod;
                    LoggedInWithUserCredentials = loginMethod == LoginMethod.UserCredentials;
                });

                SignAgreementItem = new() { CurrentAgreementId = CurrentMikroprodAgreement.Id };

                // This inner try keeps a failure while reading start dates (for example a null
                // StartDates list) from skipping the validator setup below; the error is only
                // printed.
                try
                {
                    StartDates = CurrentMikroprodAgreement.StartDates;

                    // With no offered start dates, the current agreement's own StartDate is used
                    // instead; either way the date is shown as yyyy-MM-dd, for example 2024-07-01.
                    if (StartDates.Count > 0)
                    {
                        SelectedStartDate = StartDates[0];
                        SelectedStartDateText = SelectedStartDate.ToString("yyyy-MM-dd");
                    }
                    else
                    {
                        SelectedStartDate = CurrentMikroprodAgreement.StartDate;
                        SelectedStartDateText = SelectedStartDate.ToString("yyyy-MM-dd");
                    }

                    SignAgreementItem.AgreementDate = SelectedStartDate;
                    // The period text is the chosen date followed by a fixed open-ended suffix,
                    // the same text SelectStartDateCommand builds.
                    SelectedPeriod = SelectedStartDateText + " - Tillsvidare";
                }
                catch (Exception ex)
                {
                    ex.Print();
                }

                // A new validator set is created on each appearance, and each rule fails on a null
                // or empty value with the localized message.
                Username = new(new List<IValidationRule<string>>
                {
                    new IsNotNullOrEmptyRule<string>(Strings.Missing_Username)
                });

                Password = new(new List<IValidationRule<string>>
                {
                    new IsNotNullOrEmptyRule<string>(Strings.Missing_Password)
                });


                // RadioButton holds the VAT choice as a string so that the same not-empty rule can
                // require a choice before signing.
                RadioButton = new(new List<IValidationRule<string>>
                {
                    new IsNotNullOrEmptyRule<string>(Strings.Missing_RadioButton)
                });
            }
            catch (Exception ex)
            {
                ShowExceptionDialog(ex);
            }
        }

        /// <summary>
        /// Submits the signed offer once the user's identity is confirmed; it is called from the
        /// username-and-password path and from the BankID status check when SignedStatus is 1.
        /// </summary>
        private async Task SignNewOffer()
        {
            OfferProductItem OfferProduct;

            // The VAT choice decides which offer product is signed: ProductTypeId 83 when
            // MomsPressed is set, otherwise 116. The same id is logged to analytics below.
            if (MomsPressed) OfferProduct = Offers.FirstOrDefault(x => x.ProductTypeId == 83);
            else OfferProduct = Offers.FirstOrDefault(x => x.ProductTypeId == 116);

            try
            {
                // Clearing first means the request always carries exactly one product, even when
                // signing is retried on the same SignAgreementItem.
                SignAgreementItem.SelectedProducts.Clear();
                SignAgreementItem.SelectedProducts.Add(OfferProduct.ProductId);
                SignAgreementItem.OfferId = OfferProduct.OfferId;

                // The offer is signed against the first service of the selected subscription whose
                // type is PROD; its source type, utility and subscription number identify
                // it to the service.
                var subscriptionService = SelectedSubscription.Services.Where(s => s.SubscriptionType == SubscrType.PROD).FirstOrDefault();

                SignAgreementStatusItem result;

                result = await ExecuteRequestWithTryCatch(() =>
                    _signService.SignOfferAsync(subscriptionService.SourceType, subscriptionService.Utility, subscriptionService.SubscriptionNr, SignAgreementItem));

                // StatusId 1 is the only status treated as success; any other status shows the
                // service's ErrorInfo text in an error alert.
                if (result == null)
                {
                    return;
                }

                if (result.StatusId == 1)
                {
                    try
                    {
                        // Analytics failures are swallowed so that a logging problem cannot turn a
                        // completed signing into an error dialog.
                        int productTypeId = MomsPressed ? 83 : 116;
                        FirebaseAnalyticsService.LogEvent("renew_agreement_mikroprod", "product_type_id", productTypeId.ToString());
                    }
                    catch (Exception)
                    {
                        //ignore exceptions from this
                    }

                    ShowAlert(Strings.Signed_New_Agreement_Dialog_Message, Strings.Signed_New_Agreement_Dialog_Title, "OK");

                    // The callback runs before navigation, while this view model still holds
                    // SelectedSubscription.
                    Callback(SelectedSubscription);

                    // After returning to the root, only internal users are sent on to the
                    // agreements page; external users stay at the root.
                    await Shell.Current.Navigation.PopToRootAsync();

                    bool isExternalUser = await IsExternalUser();

                    if (!isExternalUser)
                    {
                        // On iOS the settings tab is opened first and the agreements page is
                        // pushed in a second step; other platforms use the combined absolute route
                        // in a single call.
                        if (DeviceInfo.Platform == DevicePlatform.iOS)
                        {
                            await Shell.Current.GoToAsync("//SettingsPage");
                            await Shell.Current.GoToAsync("AgreementsPageInternal");
                        }
                        else
                        {
                            await Shell.Current.GoToAsync("//SettingsPage/AgreementsPageInternal");
                        }
                    }
                }
                else
                {
                    ShowAlert(result.ErrorInfo, Strings.Gen_Error_Sign, "OK");
                }
            }
            catch (Exception ex)
            {
                ShowExceptionDialog(ex);
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Offers StartDates as a dialog list in which each item's text and id are the same
        /// yyyy-MM-dd string.
        /// </summary>
        public ICommand SelectStartDateCommand => selectStartDateCommand ??= new Command(async () =>
        {
            var res = await ShowSimpleDialogAsync(Strings.Select_Start_Date, Strings.Gen_Cancel, null,
                StartDates.Select(x => new DialogItem { Text = x.ToString("yyyy-MM-dd"), Id = x.ToString("yyyy-MM-dd") }).ToArray());

            // An empty result or the cancel text leaves the current date unchanged.
            if (string.IsNullOrEmpty(res) || res == Strings.Gen_Cancel)
                return;

            // The chosen string is mapped back by comparing formatted dates, so only the day
            // counts: two entries on the same day resolve to the first one.
            DateTime startDate = StartDates.FirstOrDefault(x => x.ToString("yyyy-MM-dd") == res);
            SelectedStartDate = startDate;
            SelectedStartDateText = SelectedStartDate.ToString("yyyy-MM-dd");
            // The date is written into SignAgreementItem too, because that object, not
            // SelectedStartDate, is what SignOfferAsync sends.
            SignAgreementItem.AgreementDate = SelectedStartDate;
            SelectedPeriod = SelectedStartDateText + " - Tillsvidare";
        });

        /// <summary>
        /// Signing with username and password checks in order: terms accepted, not already busy,
        /// both credential fields valid, a VAT choice made; only then are the credentials verified
        /// and the offer signed.
        /// </summary>
        public ICommand SignUserCredentialsCommand => signUserCredentialsCommand ??= new Command(async () =>
        {
            // A missing acceptance only shows the terms validation; ToggleTermsAccepted and
            // UpdateTermsValidation hide it again.
            if (!TermsAccepted)
            {
                ShowTermsValidation = true;
                return;
            }

            // IsBusy stops a second tap from starting a parallel sign request while one is
            // running; the finally block below always clears it.
            if (IsBusy)
                return;

            if (!Username.Validate() || !Password.Validate())
            {
                return;
            }

            // RadioButton is validated only when neither VAT option is set, so its error appears
            // just when no choice has been made.
            if (!MomsPressed && !WithoutMomsPressed) if (!RadioButton.Validate()) { return; }

            try
            {
                IsBusy = true;

                bool res = await ExecuteRequestWithTryCatch(() =>
                    _signService.SignUserCredentialsAsync(Username.Value, Password.Value));

                // A false result means the credentials were rejected; the offer is signed only
                // after they are accepted.
                if (res)
                {
                    await SignNewOffer();
                }
                else
                {
                    ShowAlert(Strings.Wrong_Username_Password, Strings.Gen_Error_Sign, "OK");
                }
            }
            catch (Exception ex)
            {
                ShowExceptionDialog(ex);
            }
            finally
            {
                IsBusy = false;
            }
        });

        /// <summary>
        /// Starts BankID signing in an app on the device, after the same terms and VAT checks as
        /// the credentials path but without the busy guard.
        /// </summary>
        public ICommand SignBankIdCommand => signBankIdCommand ??= new Command(async () =>
        {
            if (!TermsAccepted)
            {
                ShowTermsValidation = true;
                return;
            }

            if (!MomsPressed && !WithoutMomsPressed) if (!RadioButton.Validate()) return;

            // The flow is queued to the main thread: the waiting view shows first, then
            // InitializeSignFlow starts the order and its polling loop.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                ShowBusyWaitingForBankIdView();

                try
                {
                    // OperationCanceledException is what InitializeSignFlow throws for the Android
                    // connection errors it recognizes; it is swallowed here, so the user sees no
                    // dialog for them.
                    await InitializeSignFlow();
                }
                catch (OperationCanceledException)
                {
                }
            });
        });

        /// <summary>
        /// Starts a BankID order, opens the BankID app with its auto-start token, then polls the
        /// order status on a timer until it is signed, cancelled, aborted through LoopCanBeAborted,
        /// or out of retries.
        /// </summary>
        private async Task InitializeSignFlow()
        {
            IsNavigationbarVisible = false;
            // Resetting the flag is needed because a stop requested by an earlier flow would
            // otherwise end this loop on its first tick.
            LoopCanBeAborted = false;

            try
            {
                // The order is stored in SignInfo so that the status check and a later switch to
                // QR code can use its order reference and tokens.
                SignInfo = await ExecuteRequestWithTryCatch(() => _signService.SignBankIdAsync(Strings.Approve_New_Agreement));

                if (SignInfo == null)
                {
                    ShowSignStartPage();
                    return;
                }

                // Errors that come back from starting the order are handed to BankIdHelper before
                // the app is opened.
                if (!String.IsNullOrEmpty(SignInfo.ErrCode) || !String.IsNullOrEmpty(SignInfo.ErrCodeDescription))
                {
                    BankIdHelper.HandleBankIdSignError(SignInfo.ErrCode, SignInfo.ErrCodeDescription);
                }

                // Both the order reference and the auto-start token are needed: the token opens
                // the app and the reference is polled below.
                if (String.IsNullOrEmpty(SignInfo.BankIdOrderRef) || String.IsNullOrEmpty(SignInfo.BankIdAutoStartToken))
                {
                    BankIdHelper.HandleBankIdSignError("Tekniskt fel vid BankID signering", "BankIdOrderRef och/eller AutostartToken är tomt.");
                }

                var bankIdUrl = BankIdHelper.GetBankIdUrl(SignInfo.BankIdAutoStartToken);

                // When no BankID app can open the URL, the not-found view is shown and no polling
                // starts.
                bool bankIdWasOpened = await BankIdHelper.TryOpenBankIdAsync(bankIdUrl);

                if (!bankIdWasOpened)
                {
                    ShowBankIdNotFoundView();
                    return;
                }

                // The timer's first tick comes one period after it starts. Trace: the status is
                // polled on ticks where retryCount is 1 to 19 (19 checks); on the 20th tick it
                // rises from 20 to 21, the order is cancelled and the start page is shown.
                int retryCount = 1;
                using PeriodicTimer periodicTimer = new(BankIdHelper.GetCheckLoopTimeSpan());
                using CancellationTokenSource cts = new();

                try
                {
                    // Once cts is cancelled, the next WaitForNextTickAsync throws
                    // OperationCanceledException, which the catch below swallows to leave the
                    // loop.
                    while (await periodicTimer.WaitForNextTickAsync(cts.Token))
                    {
                        if (retryCount < 20)
                        {
                            await InitializeSignFlowStep2();
                        }

                        retryCount++;

                        // Cancelling here does not end the current pass; the loop only stops at
                        // the next wait.
                        if (LoopCanBeAborted)
                        {
                            cts.Cancel();
                        }

                        if (retryCount > 20)
                        {
                            try 
                            {
                                // The order is cancelled on the service when retries run out; the
                                // Android stream-closed cancellation is ignored, and any other
                                // error is rethrown to the outer handler, which shows a dialog and
                                // resets the page.
                                await _signService.CancelBankIdRequest();
                            }
                            catch (OperationCanceledException) // Android - end of stream OR socket closed
                            {
                            }
                            catch (Exception)
                            {
                                throw;
                            }

                            ShowSignStartPage();
                            cts.Cancel();
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                }
            }
            catch (System.Net.WebException ex)
            {
                //Android - end of stream
                if (ex.Message.ToLower().Contains("unexpected end of stream on connection")
                || ex.Message.ToLower().Contains("socket closed"))
                {
                    // An Android connection dropped mid-response is turned into
                    // OperationCanceledException so that SignBankIdCommand ends the flow without
                    // an error dialog; every other WebException is rethrown unchanged.
                    throw new OperationCanceledException("Android - end of stream OR socket closed");
                }

                throw;
            }
            catch (Exception ex)
            {
                // Any other failure shows its dialog and returns the page to the start view, so
                // the waiting view is never left on screen.
                ShowExceptionDialog(ex);
                ShowSignStartPage();
            }
        }

        /// <summary>
        /// Checks the current SignInfo and replaces QrCodeImage with a newly generated code for the
        /// order; it runs once after a new order is started and then on every tick of the QR
        /// refresh loop.
        /// </summary>
        private async Task InitializeSignWithQrCodeFlow()
        {
            IsNavigationbarVisible = false;

            try
            {
                // SignInfo is set by UpdateQrCodeContinuously just before the first call; if that
                // order could not be started, the page goes back to the start view.
                if (SignInfo == null)
                {
                    ShowSignStartPage();
                    return;
                }

                if (!String.IsNullOrEmpty(SignInfo.ErrCode) || !String.IsNullOrEmpty(SignInfo.ErrCodeDescription))
                {
                    BankIdHelper.HandleBankIdSignError(SignInfo.ErrCode, SignInfo.ErrCodeDescription);
                }

                if (String.IsNullOrEmpty(SignInfo.BankIdOrderRef) || String.IsNullOrEmpty(SignInfo.BankIdAutoStartToken))
                {
                    BankIdHelper.HandleBankIdSignError("Tekniskt fel vid BankID signering", "BankIdOrderRef och/eller AutostartToken är tomt.");
                }

                // The QR payload is built from the auto-start token, the order reference and the
                // order's ResponseDate, and comes back as a Base64 image string.
                var qrCode = await ExecuteRequestWithTryCatch(() => _signService.GenerateSignQrCodeAsync(SignInfo.BankIdAutoStartToken, SignInfo.BankIdOrderRef, SignInfo.ResponseDate), false, false);

                // An empty result ends QR display and returns to the start page instead of keeping
                // an old code on screen.
                if (String.IsNullOrEmpty(qrCode))
                {
                    ShowSignStartPage();
                    return;
                }

                QrCodeImage = BankIdHelper.GenerateQrCodeImageFromBase64(qrCode);
            }
            catch (System.Net.WebException ex)
            {
                //Android - end of stream
                if (ex.Message.ToLower().Contains("unexpected end of stream on connection")
                || ex.Message.ToLower().Contains("socket closed"))
                {
                    // Rethrown as cancellation for the same Android connection drop as in
                    // InitializeSignFlow; the caller's OperationCanceledException handler then
                    // ends its loop quietly.
                    throw new OperationCanceledException("Android - end of stream OR socket closed");
                }

                throw;
            }
            catch (Exception ex)
            {
                ShowExceptionDialog(ex);
                ShowSignStartPage();
            }
        }

        /// <summary>
        /// Polls the BankID order in SignInfo once; it is shared by the app loop, the QR loop and
        /// the first QR setup, and it decides among signing the offer, waiting, showing an error
        /// and resetting the page.
        /// </summary>
        private async Task InitializeSignFlowStep2()
        {
            try
            {
                // Every poll goes out as its own request with the order reference from SignInfo,
                // so a newer order started by the QR flow is the one polled.
                var signResult = await ExecuteRequestWithTryCatch(() => _signService.CheckBankIdSignAsync(SignInfo.BankIdOrderRef), false, false);

                if (!String.IsNullOrEmpty(signResult.ErrCode))
                {
                    BankIdHelper.HandleBankIdSignError(signResult.ErrCode, "");
                }

                // FAILED or CANCELLED progress first cancels the order on the service, then passes
                // the status to BankIdHelper; exceptions thrown there of the types caught below
                // reset the page.
                if (!string.IsNullOrEmpty(signResult.ProgressStatusCode) && (signResult.ProgressStatusCode.Equals("FAILED") || signResult.ProgressStatusCode.Equals("CANCELLED")))
                {
                    try
                    {
                        await _signService.CancelBankIdRequest();
                    }
                    catch (Exception)
                    {
                        //ignore errors if cancel did not work. We stop BankID call anyway
                    }
                    BankIdHelper.HandleBankIdSignError(signResult.ProgressStatusCode, "");
                }

                // SignedStatus 1 sets the stop flag before signing, so the polling loop stops at
                // its next tick; SignedStatus 0 with PENDING or a blank progress code just waits
                // for the next poll.
                if (signResult.SignedStatus == 1)
                {
                    if (LoopCanBeAborted)
                        return;

                    LoopCanBeAborted = true;
                    await SignNewOffer();
                }
                else if (signResult.SignedStatus == 0 && (signResult.ProgressStatusCode == "PENDING" || string.IsNullOrWhiteSpace(signResult.ProgressStatusCode)))
                {
                    //Do nothing. Loop sign message check loop still going and show error if it fails
                }
                else
                {
                    // Any other combination of status values counts as a failed signing, and the
                    // user is told so.
                    ShowAlert(Strings.BankID_Sign_In_Failed_Message, Strings.Gen_Error_Sign, "OK");
                }

                return;
            }
            catch (LoginCancelledException)
            {
                // A login cancel resets the page only while the app-waiting view is showing, and
                // not while the QR or not-found view is.
                if (!IsQrCodeVisible && !IsBankIdAppNotFoundVisible && IsBankIdBusy)
                {
                    ShowSignStartPage();
                }

                return;
            }
            catch (SignCancelledException)
            {
                // A sign cancel resets the page while BankID is busy, even when the QR code is
                // displayed.
                if (!IsBankIdAppNotFoundVisible && IsBankIdBusy)
                {
                    ShowSignStartPage();
                }

                return;
            }
            catch (System.Net.WebException ex)
            {
                //Android - end of stream
                if (ex.Message.ToLower().Contains("unexpected end of stream on connection")
                || ex.Message.ToLower().Contains("socket closed"))
                {
                    // Thrown from a catch clause, this leaves the method, because the
                    // OperationCanceledException clause below only catches exceptions from the try
                    // block; the caller's handler receives it.
                    throw new OperationCanceledException("Android - end of stream OR socket closed");
                }
                throw;
            }
            catch (OperationCanceledException)
            {
                //do nothing. Loop sign message check loop still going. 
                return;
            }
            catch (Exception ex)
            {
                ShowExceptionDialog(ex);
            }
            finally
            {
                // Runs after every outcome: when none of the BankID views is active, the start
                // view is shown so the page is never left blank.
                if (!IsQrCodeVisible && !IsBankIdAppNotFoundVisible && !IsBankIdBusy)
                {
                    ShowSignStartPage();
                }
            }
        }

        public ICommand SelectMomsAgreementCommand => selectMomsAgreementCommand ??= new Command(() =>
        {
            if (MomsPressed)
            {
                MomsPressed = true;
                WithoutMomsPressed = false;
                // Giving RadioButton a non-empty value is what lets the sign commands'
                // RadioButton.Validate pass when a VAT option is chosen.
                RadioButton.Value = "MomsPressed";
                RadioButton.Validate();
            }
            return;
        });

        public ICommand SelectWithoutMomsAgreementCommand => selectWithoutMomsAgreementCommand ??= new Command(() =>
        {
            if (WithoutMomsPressed)
            {
                WithoutMomsPressed = true;
                MomsPressed = false;
                RadioButton.Value = "WithoutMomsPressed";
                RadioButton.Validate();
            }
            return;
        });

        /// <summary>
        /// Cancels the BankID order on request; a failed service call is ignored because the page
        /// is reset either way.
        /// </summary>
        public ICommand CancelBankIdCommand => cancelBankIdCommand ??= new Command(async () =>
        {
            try
            {
                await _signService.CancelBankIdRequest();
            }
            catch (Exception)
            {
                //ignore if we still can continue to cancel the BankID
            }
            // Setting the flag makes the running poll or QR loop cancel itself at its next tick.
            LoopCanBeAborted = true;
            ShowSignStartPage();
        });

        public ICommand CancelSubscribeCommand => cancelSubscribeCommand ??= new Command(async () =>
        {
            await Shell.Current.Navigation.PopAsync();
        });

        public ICommand ReadTermsCommand => readTermsCommand ??= new Command(async () =>
        {
            // IsCommandExecuting stops repeated taps from opening several browser windows; the
            // finally block resets it even when opening fails.
            if (IsCommandExecuting)
                return;

            IsCommandExecuting = true;

            try
            {
                await Browser.OpenAsync("https://www.energibolag.example/kundservice/avtalsvillkor-och-blanketter/", BrowserLaunchMode.SystemPreferred);
            }
            finally
            {
                IsCommandExecuting = false;
            }
        });

        /// <summary>
        /// Toggling the terms also clears their validation message, since the user has now
        /// interacted with the checkbox.
        /// </summary>
        public ICommand ToggleTermsAccepted => toggleTermsAccepted ??= new Command(() =>
        {
            TermsAccepted = !TermsAccepted;
            ShowTermsValidation = false;
        });

        public ICommand UpdateTermsValidation => updateTermsValidation ??= new Command(() =>
        {
            ShowTermsValidation = false;
        });

        /// <summary>
        /// Flips the extended agreement details on and off; the property setter also refreshes the
        /// button's text binding.
        /// </summary>
        public ICommand ShowMoreAgreementInfoCommand => showMoreAgreementInfoCommand ??= new Command(() =>
        {
            if (!IsMoreAgreementInfoEnabled)
            {
                IsMoreAgreementInfoEnabled = true;
            }
            else
            {
                IsMoreAgreementInfoEnabled = false;
            }
        });

        /// <summary>
        /// Uses the same IsCommandExecuting guard as ReadTermsCommand, so only one of the two
        /// browser commands can run at a time.
        /// </summary>
        public ICommand MikroprodInfoCommand => mikroprodInfoCommand ??= new Command(async () =>
        {
            if (IsCommandExecuting)
                return;

            IsCommandExecuting = true;

            try
            {
                await Browser.OpenAsync("https://www.skatteverket.se/privat/fastigheterochbostad/mikroproduktionavfornybarelprivatbostad.4.12815e4f14a62bc048f41a7.html", BrowserLaunchMode.SystemPreferred);
            }
            finally
            {
                IsCommandExecuting = false;
            }
        });

        #region Sign with BankID
        /// <summary>
        /// Start view: the navigation bar shows and every BankID flag is off. This is the only view
        /// method that shows the bar, so every ending of a BankID flow has to come through here.
        /// </summary>
        private void ShowSignStartPage()
        {
            IsNavigationbarVisible = true;
            IsBankIdAppNotFoundVisible = false;
            IsBankIdBusy = false;
            IsBusy = false;
            IsQrCodeVisible = false;
        }
        /// <summary>
        /// Waiting view for the BankID app; IsBankIdBusy is the flag that the status check's cancel
        /// handlers look at.
        /// </summary>
        private void ShowBusyWaitingForBankIdView()
        {
            IsNavigationbarVisible = false;
            IsBusy = true;
            IsBankIdBusy = true;
            IsQrCodeVisible = false;
            IsBankIdAppNotFoundVisible = false;
        }
        /// <summary>
        /// Shown when no app could open the BankID URL; it clears IsBusy so the user can choose
        /// another way to sign.
        /// </summary>
        private void ShowBankIdNotFoundView()
        {
            IsNavigationbarVisible = false;
            IsBankIdAppNotFoundVisible = true;
            IsBankIdBusy = false;
            IsQrCodeVisible = false;
            IsBusy = false;
        }
        /// <summary>
        /// QR view: IsBankIdBusy is cleared, so a login cancel during QR display leaves the page as
        /// it is.
        /// </summary>
        private void ShowQrCodeView()
        {
            IsNavigationbarVisible = false;
            IsBankIdAppNotFoundVisible = false;
            IsBankIdBusy = false;
            IsBusy = false;
            IsQrCodeVisible = true;
        }

        public ICommand DisplayQrCode => displayQrCode ??= new Command(async () =>
        {
            ShowQrCodeView();
            // UpdateQrCodeContinuously only queues its work, so this command finishes at once
            // while QR generation and polling go on afterwards on the main thread.
            await UpdateQrCodeContinuously();
        });
        private async Task UpdateQrCodeContinuously()
        {
            // Replaces any running BankID order with a new one shown as a QR code, then
            // regenerates the code on a timer and polls its status every third tick until it is
            // signed, aborted or out of retries.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    try
                    {
                        try
                        {
                            // Any earlier order, such as one started for the BankID app, is
                            // cancelled first, so only the new QR order stays active.
                            await _signService.CancelBankIdRequest();
                        }
                        catch (Exception)
                        {
                            //Ignore error, a new QR code is requested anyway
                        }

                        // Cleared so that a stop requested by a previous flow does not end the new
                        // refresh loop at once.
                        LoopCanBeAborted = false;

                        // SignInfo is replaced here, which also redirects any other running poll
                        // to this new order.
                        SignInfo = await ExecuteRequestWithTryCatch(() => _signService.SignBankIdAsync(Strings.Approve_New_Agreement), true, true);

                        await InitializeSignWithQrCodeFlow();

                        if (SignInfo == null)
                            return;

                        // One status check right after the first code is shown, before the timer
                        // starts.
                        await InitializeSignFlowStep2();
                    }
                    catch (System.Net.WebException ex)
                    {
                        // A WebException becomes ConnectionNotFoundException when the device is
                        // offline and ServerCommunicationGeneralException otherwise; the filtered
                        // catch below shows it and resets the page, while other exception types
                        // are rethrown.
                        if (!NetStatusHelper.IsConnected)
                        {
                            throw new ConnectionNotFoundException(ex.Message);
                        }
                        else
                        {
                            throw new ServerCommunicationGeneralException(ex.Message);
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                catch (Exception ex) when (ex is ConnectionNotFoundException || ex is ServerCommunicationException || ex is ServerCommunicationGeneralException)
                {
                    ShowExceptionDialog(ex);

                    ShowSignStartPage();
                    return;
                }
                catch (OperationCanceledException)
                {
                    ShowSignStartPage();
                    return;
                }
                catch (Exception)
                {
                    throw;
                }

                // Trace with retryCount starting at 1: a new code is made on ticks 1 to 29 while
                // the QR view shows, and the status is polled when retryCount is 3, 6 and so on up
                // to 27; after the increment reaches 30 the image is cleared and polling goes on
                // at 30, 33 up to 48; at 50 the order is cancelled.
                int retryCount = 1;
                using PeriodicTimer periodicTimer = new(BankIdHelper.GetGenerateNewTimeSpan());
                using CancellationTokenSource cts = new();

                try
                {
                    while (await periodicTimer.WaitForNextTickAsync(cts.Token))
                    {
                        // Codes are regenerated only while the QR view is visible, so leaving that
                        // view stops regeneration while the tick count keeps going.
                        if (IsQrCodeVisible && retryCount < 30)
                        {
                            await InitializeSignWithQrCodeFlow();

                            if (retryCount % 3 == 0 && retryCount < 30)
                            {
                                await InitializeSignFlowStep2();
                            }
                        }

                        retryCount++;

                        if (LoopCanBeAborted)
                        {
                            cts.Cancel();
                        }

                        // From 30 on, the code is no longer shown, but the order can still
                        // complete through the remaining polls until the limit of 50.
                        if (retryCount >= 30)
                        {
                            QrCodeImage = null;

                            if (retryCount % 3 == 0)
                            {
                                await InitializeSignFlowStep2();
                            }
                        }

                        // Retries are over: the order is cancelled and the start view is shown. An
                        // Android stream-closed cancellation is ignored, and other errors go to
                        // the loop's handler, which shows them and the start view.
                        if (retryCount >= 50)
                        {
                            try
                            {
                                await _signService.CancelBankIdRequest();
                            }
                            catch (OperationCanceledException) // Android - end of stream OR socket closed
                            {
                            }
                            catch (Exception)
                            {
                                throw;
                            }

                            ShowSignStartPage();
                            cts.Cancel();
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    ShowExceptionDialog(ex);
                    ShowSignStartPage();
                }
            });
        }
        #endregion

        #endregion

        #region Load helpers
        /// <summary>
        /// Shared guard for the two browser commands; its setter is private, so only those commands
        /// change it.
        /// </summary>
        public bool IsCommandExecuting
        {
            get => _isCommandExecuting;
            private set
            {
                if (_isCommandExecuting == value)
                    return;

                _isCommandExecuting = value;
                OnPropertyChanged();
            }
        }
        private bool _isCommandExecuting;

        /// <summary>
        /// A user counts as external when none of their subscriptions is in the local net area; an
        /// empty subscription list therefore also counts as external.
        /// </summary>
        private async Task<bool> IsExternalUser()
        {
            var allSubs = await SubscriptionService.GetSubscriptionsAsync();
            var isExternal = !allSubs.Any(x => x.IsLocalNetArea);
            return isExternal;
        }
        #endregion

        #region Properties
        public List<OfferProductItem> Offers
        {
            get { return _offers; }
            set
            {
                if (Equals(_offers, value))
                    return;

                _offers = value;
                OnPropertyChanged();
            }
        }

        public Action<SubscriptionItem> Callback
        {
            get { return _callback; }
            set
            {
                if (Equals(_callback, value))
                    return;

                _callback = value;
                OnPropertyChanged();
            }
        }

        public bool IsMoreAgreementInfoEnabled
        {
            get { return _isMoreAgreementInfoEnabled; }
            set
            {
                if (_isMoreAgreementInfoEnabled == value)
                    return;

                _isMoreAgreementInfoEnabled = value;
                // Raising the change for the command property makes bindings re-read it, which
                // updates the button text bound through it; the command object itself stays the
                // same cached instance.
                OnPropertyChanged(nameof(ShowMoreAgreementInfoCommand)); //Update text on button
                OnPropertyChanged();
            }
        }

        public string VariableCostDiscountName
        {
            get { return _variableCostDiscountName; }
            set
            {
                if (string.Equals(_variableCostDiscountName, value, StringComparison.Ordinal))
                    return;

                _variableCostDiscountName = value;
                OnPropertyChanged();
            }
        }

        public string VariableCostDiscountValue
        {
            get { return _variableCostDiscountValue; }
            set
            {
                if (string.Equals(_variableCostDiscountValue, value, StringComparison.Ordinal))
                    return;

                _variableCostDiscountValue = value;
                OnPropertyChanged();
            }
        }

        public string MonthlyCostDiscountName
        {
            get { return _monthlyCostDiscountName; }
            set
            {
                if (string.Equals(_monthlyCostDiscountName, value, StringComparison.Ordinal))
                    return;

                _monthlyCostDiscountName = value;
                OnPropertyChanged();
            }
        }

        public string MonthlyCostDiscountValue
        {
            get { return _monthlyCostDiscountValue; }
            set
            {
                if (string.Equals(_monthlyCostDiscountValue, value, StringComparison.Ordinal))
                    return;

                _monthlyCostDiscountValue = value;
                OnPropertyChanged();
            }
        }

        public string VariableCostTextColor
        {
            get { return _variableCostTextColor; }
            set
            {
                if (string.Equals(_variableCostTextColor, value, StringComparison.Ordinal))
                    return;

                _variableCostTextColor = value;
                OnPropertyChanged();
            }
        }

        public string MonthlyCostTextColor
        {
            get { return _monthlyCostTextColor; }
            set
            {
                if (string.Equals(_monthlyCostTextColor, value, StringComparison.Ordinal))
                    return;

                _monthlyCostTextColor = value;
                OnPropertyChanged();
            }
        }

        public bool HasVariableCostDiscount
        {
            get { return _hasVariableCostDiscount; }
            set
            {
                if (_hasVariableCostDiscount == value)
                    return;
                _hasVariableCostDiscount = value;
                OnPropertyChanged();
            }
        }

        public bool HasMonthlyCostDiscount
        {
            get { return _hasMonthlyCostDiscount; }
            set
            {
                if (_hasMonthlyCostDiscount == value)
                    return;
                _hasMonthlyCostDiscount = value;
                OnPropertyChanged();
            }
        }

        public string SelectedPeriod
        {
            get { return _selectedPeriod; }
            set
            {
                if (string.Equals(_selectedPeriod, value, StringComparison.Ordinal))
                    return;

                _selectedPeriod = value;
                OnPropertyChanged();
            }
        }

        public bool HasMultipleStartDates
        {
            get { return _hasMultipleStartDates; }
            set
            {
                if (_hasMultipleStartDates == value)
                    return;
                _hasMultipleStartDates = value;
                OnPropertyChanged();
            }
        }

        public List<DateTime> StartDates
        {
            get { return _startDates; }
            set
            {
                if (Equals(_startDates, value))
                    return;

                _startDates = value;
                OnPropertyChanged();
            }
        }

        public DateTime SelectedStartDate
        {
            get { return _selectedStartDate; }
            set
            {
                if (DateTime.Equals(_selectedStartDate, value))
                    return;

                _selectedStartDate = value;
                OnPropertyChanged();
            }
        }
        public string SelectedStartDateText
        {
            get { return _selectedStartDateText; }
            set
            {
                if (string.Equals(_selectedStartDateText, value, StringComparison.Ordinal))
                    return;

                _selectedStartDateText = value;
                // The accessibility text is built from _selectedStartDateText, so it has to be
                // refreshed every time that text changes.
                OnPropertyChanged(nameof(SelectedStartDateTExtAccessibility));
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// The fixed phrase plus the yyyy-MM-dd date gives screen readers a full sentence instead
        /// of a bare date.
        /// </summary>
        public string SelectedStartDateTExtAccessibility
        {
            get => "Avtalet ska gälla från " + _selectedStartDateText;
        }


        public SignAgreementItem SignAgreementItem
        {
            get { return _signAgreementItem; }
            set
            {
                if (Equals(_signAgreementItem, value))
                    return;

                _signAgreementItem = value;
                OnPropertyChanged();
            }
        }

        public AgreementItemViewModel CurrentAgreement
        {
            get { return _currentAgreement; }
            set
            {
                if (Equals(_currentAgreement, value))
                    return;

                _currentAgreement = value;
                OnPropertyChanged();
            }
        }
        public MikroprodItemViewModel CurrentMikroprodAgreement
        {
            get { return _currentMikroprodAgreement; }
            set
            {
                if (Equals(_currentMikroprodAgreement, value))
                    return;

                _currentMikroprodAgreement = value;
                OnPropertyChanged();
            }
        }
        public AgreementMikroprodViewModel SelectedMikroProposal
        {
            get { return _selectedMikroProposal; }
            set
            {
                if (Equals(_selectedMikroProposal, value))
                    return;

                _selectedMikroProposal = value;
                OnPropertyChanged();
            }
        }
        public ObservableCollection<ArticleItemViewModel> Articles
        {
            get => _articles;
            set
            {
                if (Equals(_articles, value))
                    return;

                _articles = value;
                OnPropertyChanged();
            }
        }
        public string DisplayPeriod
        {
            get { return _displayPeriod; }
            set
            {
                if (string.Equals(_displayPeriod, value, StringComparison.Ordinal))
                    return;

                _displayPeriod = value;
                OnPropertyChanged();
            }
        }
        public string ProductDescription
        {
            get { return _productDescription; }
            set
            {
                if (string.Equals(_productDescription, value, StringComparison.Ordinal))
                    return;

                _productDescription = value;
                OnPropertyChanged();
            }
        }
        public string Entity
        {
            get { return _entity; }
            set
            {
                if (string.Equals(_entity, value, StringComparison.Ordinal))
                    return;

                _entity = value;
                OnPropertyChanged();
            }
        }
        public string PriceFormatted
        {
            get { return _priceFormatted; }
            set
            {
                if (string.Equals(_priceFormatted, value, StringComparison.Ordinal))
                    return;

                _priceFormatted = value;
                OnPropertyChanged();
            }
        }
        public string ArticleName
        {
            get { return _articleName; }
            set
            {
                if (string.Equals(_articleName, value, StringComparison.Ordinal))
                    return;

                _articleName = value;
                OnPropertyChanged();
            }
        }
        public bool IsDiscount
        {
            get { return _isDiscount; }
            set
            {
                if (_isDiscount == value)
                    return;

                _isDiscount = value;
                // TextColor is derived from IsDiscount, so a discount change must raise both
                // properties.
                OnPropertyChanged(nameof(TextColor));
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Discount state picks one of two fixed colour strings for bound text.
        /// </summary>
        public string TextColor => IsDiscount ? "#215732" : "#3C1053";

        public ObservableCollection<AddonItemViewModel> Addons
        {
            get => addons;
            set
            {
                if (Equals(addons, value))
                    return;

                addons = value;
                OnPropertyChanged();
            }
        }
        public bool WithoutMomsPressed
        {
            get { return _withoutMomsPressed; }
            set
            {
                if (_withoutMomsPressed == value)
                    return;

                _withoutMomsPressed = value;
                // Bindings re-read the command property, which returns the same lazily created
                // command.
                OnPropertyChanged(nameof(SelectWithoutMomsAgreementCommand)); //Update, start watching for changes
                OnPropertyChanged();
            }
        }
        public bool TermsAccepted
        {
            get { return _termsAccepted; }
            set
            {
                if (_termsAccepted == value)
                    return;

                _termsAccepted = value;
                OnPropertyChanged(nameof(ToggleTermsAccepted)); //Update, start watching for changes
                OnPropertyChanged();
            }
        }
        public bool MomsPressed
        {
            get { return _momsPressed; }
            set
            {
                if (_momsPressed == value)
                    return;

                _momsPressed = value;
                OnPropertyChanged(nameof(SelectMomsAgreementCommand)); //Update, start watching for changes
                OnPropertyChanged();
            }
        }

        public bool SignWithUserCredentialsIsPossible
        {
            get { return _signWithUserCredentialsIsPossible; }
            set
            {
                if (_signWithUserCredentialsIsPossible == value)
                    return;
                _signWithUserCredentialsIsPossible = value;
                OnPropertyChanged();
            }
        }

        public bool LoggedInWithUserCredentials
        {
            get { return _loggedInWithUserCredentials; }
            set
            {
                if (_loggedInWithUserCredentials == value)
                    return;
                _loggedInWithUserCredentials = value;
                OnPropertyChanged();
            }
        }

        public bool ShowTermsValidation
        {
            get { return _showTermsValidation; }
            set
            {
                if (_showTermsValidation == value)
                    return;
                _showTermsValidation = value;
                OnPropertyChanged();
            }
        }

        public bool IsNavigationbarVisible
        {
            get { return _isNavigationbarVisible; }
            set
            {
                if (_isNavigationbarVisible == value)
                    return;

                _isNavigationbarVisible = value;
                OnPropertyChanged();
            }
        }

        public bool IsBankIdAppNotFoundVisible
        {
            get { return _isBankIdAppNotFoundVisible; }
            set
            {
                if (_isBankIdAppNotFoundVisible == value)
                    return;
                _isBankIdAppNotFoundVisible = value;
                OnPropertyChanged();
            }
        }

        public bool IsBankIdBusy
        {
            get { return _isBankIdBusy; }
            set
            {
                if (_isBankIdBusy == value)
                    return;
                _isBankIdBusy = value;
                OnPropertyChanged();
            }
        }

        public bool IsQrCodeVisible
        {
            get { return _isQrCodeVisible; }
            set
            {
                if (_isQrCodeVisible == value)
                    return;
                _isQrCodeVisible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Replacing the validator also refreshes both VAT command bindings, as the pressed-state
        /// setters do.
        /// </summary>
        public ValidatableObject<string> RadioButton
        {
            get { return _radioButton; }
            set
            {
                if (Equals(_radioButton, value))
                    return;

                _radioButton = value;
                OnPropertyChanged(nameof(SelectMomsAgreementCommand)); //Update, start watching for changes
                OnPropertyChanged(nameof(SelectWithoutMomsAgreementCommand)); //Update, start watching for changes
                OnPropertyChanged();
            }
        }

        public ValidatableObject<string> Username
        {
            get { return _username; }
            set
            {
                if (Equals(_username, value))
                    return;

                _username = value;
                OnPropertyChanged();
            }
        }

        public ValidatableObject<string> Password
        {
            get { return _password; }
            set
            {
                if (Equals(_password, value))
                    return;

                _password = value;
                OnPropertyChanged();
            }
        }

        public bool RememberMe
        {
            get { return _rememberMe; }
            set
            {
                if (_rememberMe == value)
                    return;
                _rememberMe = value;
                OnPropertyChanged();
            }
        }

        public ImageSource QrCodeImage
        {
            get { return _qrCodeImage; }
            set
            {
                if (Equals(_qrCodeImage, value))
                    return;

                _qrCodeImage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Written by the status check on success, by the cancel command and by both flows when
        /// they start; the timer loops only read it.
        /// </summary>
        public bool LoopCanBeAborted
        {
            get { return _loopCanBeAborted; }
            set
            {
                if (_loopCanBeAborted == value)
                    return;

                _loopCanBeAborted = value;
                OnPropertyChanged();
            }
        }
        #endregion
    }
}
