/*
 * Drives the agreement-renewal screen. When the page appears, it fills price, discount, add-on and
 * start-date state from the proposal passed in through Shell query parameters, and it later signs
 * that offer. Signing needs TermsAccepted first. The credentials path checks username and password
 * with the sign service. The BankID path starts an order (step 1, kept in SignInfo) and then
 * either opens the BankID app and polls the order on a PeriodicTimer, or redraws a QR code on a
 * timer and polls every third tick. Both loops share SignInfo and stop when LoopCanBeAborted is
 * set or their tick limit is reached. A confirmed signature runs SignNewOffer, which sends the
 * product list, invokes Callback and navigates away.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using ObveDex.Core;
using ObveDex.Core.Exceptions;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos.OfferDtos;
using ObveDex.Core.Models.Enums;
using ObveDex.Maui.Controls.CustomPopups;
using ObveDex.Maui.Helpers;
using ObveDex.Maui.ViewModels;
using ObveDex.Core.Interfaces.Services;

namespace ObveDex.Maui.ViewModels;

/// <summary>
/// Shell copies the "proposalItem", "currentAgreement" and "callback" query values into these
/// properties. OnAppearing reads SelectedProposal and CurrentAgreement without null checks, so a
/// navigation that leaves them out ends in the exception dialog there.
/// </summary>
[QueryProperty(nameof(SelectedProposal), "proposalItem")]
[QueryProperty(nameof(CurrentAgreement), "currentAgreement")]
[QueryProperty(nameof(Callback), "callback")]
public class AgreementSubscribeViewModel : BaseViewModel
{
    /// <summary>
    /// Each command below is created once, on first read, through ??= on a backing field like this
    /// one, so bindings always get the same instance.
    /// </summary>
    private System.Windows.Input.ICommand showAddonPopup;

    /// <summary>
    /// Expects the tapped AddonItemViewModel as its parameter and does nothing for any other
    /// parameter or while IsBusy. Only a popup result that is the boolean true marks the add-on as
    /// signed. A dismissed popup or false leaves it unchanged.
    /// </summary>
    public ICommand ShowAddonPopup =>
        showAddonPopup ??= new Command(async param =>
        {
            if (!(param is AddonItemViewModel addonOffer) || IsBusy)
                return;

            // The popup title is built from the lower-cased friendly name. A missing popup
            // description falls back to an empty string so the popup always gets a non-null body.
            var popup = new StandardPopup(
                $"Aktivera {addonOffer.AddOnProductFriendlyName.ToLower()} tillval",
                addonOffer.AddOnProduct.ProductDescriptionPopup ?? "",
                Resources.Strings.Agreement_Addon_Add,
                "Avbryt",
                "",
                false);

            // The "is bool result" pattern skips both branches when the popup closes without
            // returning a boolean.
            if (await Application.Current.MainPage?.ShowPopupAsync(popup) is bool result)
            {
                if (result)
                {
                    addonOffer.IsAddonSigned = true;
                    // Signing an add-on moves it between the signed and unsigned groups, so the
                    // first-of-group markers must be recomputed.
                    UpdateFirstAddons();
                }
            }
        });

    private System.Windows.Input.ICommand undoAddon;

    /// <summary>
    /// Reverses ShowAddonPopup without asking for confirmation, under the same parameter and IsBusy
    /// guard, and then recomputes the markers.
    /// </summary>
    public ICommand UndoAddon =>
        undoAddon ??= new Command(param =>
        {
            if (!(param is AddonItemViewModel addonOffer) || IsBusy)
                return;

            addonOffer.IsAddonSigned = false;
            UpdateFirstAddons();
        });

    private System.Windows.Input.ICommand selectStartDateCommand;

    /// <summary>
    /// Shows the StartDates as yyyy-MM-dd strings, using the same string for Text and Id. The
    /// returned string is then matched back to its DateTime.
    /// </summary>
    public ICommand SelectStartDateCommand =>
        selectStartDateCommand ??= new Command(async () =>
                {
                    var res = await ShowSimpleDialogAsync(Resources.Strings.Select_Start_Date,
                        Resources.Strings.Gen_Cancel, null, StartDates.Select(x => new DialogItem { Text = x.ToString("yyyy-MM-dd"), Id = x.ToString("yyyy-MM-dd") }).ToArray(), true);

                    // An empty result or the cancel text leaves the current start date, period and
                    // SignAgreementItem untouched.
                    if (string.IsNullOrEmpty(res) || res == Resources.Strings.Gen_Cancel)
                        return;

                    // Matches by the same yyyy-MM-dd format used to build the dialog items. If
                    // several dates fall on the same day, FirstOrDefault takes the earliest in
                    // list order.
                    var startDate = StartDates.FirstOrDefault(x => x.ToString("yyyy-MM-dd") == res);
                    SelectedStartDate = startDate;

                    SelectedStartDateText = SelectedStartDate.ToString("yyyy-MM-dd");
                    // SignAgreementItem is what SignNewOffer sends, so the chosen date must be
                    // copied into it, not only into the display properties.
                    SignAgreementItem.AgreementDate = SelectedStartDate;

                    if (IsFixedAgreement)
                    {
                        // For a fixed agreement the end is the start plus ProductLength months,
                        // minus one day. For example, a start on the 1st with ProductLength 12
                        // ends on the last day of the twelfth month.
                        var months = SelectedProposal.ProductLength;
                        SelectedPeriod = SelectedStartDateText + " - " + SelectedStartDate.AddMonths(months).AddDays(-1).ToString("yyyy-MM-dd");
                    }
                    else
                    {
                        // An open-ended agreement has no end date, so the period reads "start -
                        // Tillsvidare".
                        SelectedPeriod = SelectedStartDateText + " - Tillsvidare";
                    }
                });

    private ObservableCollection<ArticleItemViewModel> articles;

    /// <summary>
    /// Like the other properties here, the setter returns early on an equal value so bindings get
    /// no redundant change notifications. For collections, equality here means the same reference.
    /// </summary>
    public ObservableCollection<ArticleItemViewModel> Articles
    {
        get => articles;
        set
        {
            if (Equals(value, articles))
                return;

            articles = value;
            OnPropertyChanged();
        }
    }

    private ObservableCollection<AddonItemViewModel> addons;

    /// <summary>
    /// Also raises a change for UndoAddon, so bindings that read that command refresh together with
    /// the list.
    /// </summary>
    public ObservableCollection<AddonItemViewModel> Addons
    {
        get => addons;
        set
        {
            if (Equals(value, addons))
                return;

            addons = value;
            OnPropertyChanged(nameof(UndoAddon));
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// This and the three properties below are set only in OnAppearing, and only when the proposal
    /// has a discount article in the matching list. Otherwise they stay null and the matching
    /// Has...Discount flag is false.
    /// </summary>
    public string VariableCostDiscountName
    {
        get => _variableCostDiscountName;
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
        get => _variableCostDiscountValue;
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
        get => _monthlyCostDiscountName;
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
        get => _monthlyCostDiscountValue;
        set
        {
            if (string.Equals(_monthlyCostDiscountValue, value, StringComparison.Ordinal))
                return;

            _monthlyCostDiscountValue = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Stays "black" unless OnAppearing finds a variable-cost discount, in which case it takes that
    /// article's TextColor string.
    /// </summary>
    private string _variableCostTextColor = "black";
    public string VariableCostTextColor
    {
        get => _variableCostTextColor;
        set
        {
            if (string.Equals(_variableCostTextColor, value, StringComparison.Ordinal))
                return;

            _variableCostTextColor = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Stays "black" unless OnAppearing finds a monthly-cost discount, in which case it takes that
    /// article's TextColor string.
    /// </summary>
    private string _monthlyCostTextColor = "black";
    public string MonthlyCostTextColor
    {
        get => _monthlyCostTextColor;
        set
        {
            if (string.Equals(_monthlyCostTextColor, value, StringComparison.Ordinal))
                return;

            _monthlyCostTextColor = value;
            OnPropertyChanged();
        }
    }

    private bool _hasVariableCostDiscount;
    public bool HasVariableCostDiscount
    {
        get => _hasVariableCostDiscount;
        set
        {
            if (_hasVariableCostDiscount == value)
                return;

            _hasVariableCostDiscount = value;
            OnPropertyChanged();
        }
    }

    private bool _hasMonthlyCostDiscount;
    public bool HasMonthlyCostDiscount
    {
        get => _hasMonthlyCostDiscount;
        set
        {
            if (_hasMonthlyCostDiscount == value)
                return;

            _hasMonthlyCostDiscount = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Holds display text only. OnAppearing fills it from the proposal's Period or the open-ended
    /// form, and the start-date picker rebuilds it.
    /// </summary>
    private string _selectedPeriod;
    public string SelectedPeriod
    {
        get => _selectedPeriod;
        set
        {
            if (string.Equals(_selectedPeriod, value, StringComparison.Ordinal))
                return;

            _selectedPeriod = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// True only when the proposal offers more than one start date, computed once in OnAppearing.
    /// </summary>
    private bool _hasMultipleStartDates;
    public bool HasMultipleStartDates
    {
        get => _hasMultipleStartDates;
        set
        {
            if (_hasMultipleStartDates == value)
                return;

            _hasMultipleStartDates = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Comes straight from SelectedProposal.StartDates. The start-date picker both lists and looks
    /// up dates in it.
    /// </summary>
    private List<DateTime> _startDates;
    public List<DateTime> StartDates
    {
        get => _startDates;
        set
        {
            if (Equals(_startDates, value))
                return;

            _startDates = value;
            OnPropertyChanged();
        }
    }

    private DateTime _selectedStartDate;
    public DateTime SelectedStartDate
    {
        get => _selectedStartDate;
        set
        {
            if (Equals(_selectedStartDate, value))
                return;

            _selectedStartDate = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Also raises SelectedStartDateTExtAccessibility, which is built from this text.
    /// </summary>
    private string _selectedStartDateText;
    public string SelectedStartDateText
    {
        get => _selectedStartDateText;
        set
        {
            if (string.Equals(_selectedStartDateText, value, StringComparison.Ordinal))
                return;

            _selectedStartDateText = value;
            OnPropertyChanged(nameof(SelectedStartDateTExtAccessibility));
            OnPropertyChanged();
        }
    }

    private bool _addonsExist;
    public bool AddonsExist
    {
        get => _addonsExist;
        set
        {
            if (_addonsExist == value)
                return;

            _addonsExist = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Created in OnAppearing with the current agreement Id and the offer Id. The date picker
    /// changes its AgreementDate, and SignNewOffer rewrites its SelectedProducts before sending it.
    /// </summary>
    private SignAgreementItem _signAgreementItem;
    public SignAgreementItem SignAgreementItem
    {
        get => _signAgreementItem;
        set
        {
            if (Equals(_signAgreementItem, value))
                return;

            _signAgreementItem = value;
            OnPropertyChanged();
        }
    }

    private AgreementItemViewModel _currentAgreement;
    /// <summary>
    /// Only its Id is used, copied into SignAgreementItem in OnAppearing.
    /// </summary>
    public AgreementItemViewModel CurrentAgreement
    {
        get => _currentAgreement;
        set
        {
            if (Equals(_currentAgreement, value))
                return;

            _currentAgreement = value;
            OnPropertyChanged();
        }
    }

    private ProposalItemViewModel _selectedProposal;

    /// <summary>
    /// Raises the derived accessibility strings as well, because they are computed from this
    /// proposal on every read.
    /// </summary>
    public ProposalItemViewModel SelectedProposal
    {
        get => _selectedProposal;
        set
        {
            if (Equals(_selectedProposal, value))
                return;

            _selectedProposal = value;
            OnPropertyChanged(nameof(SelectedProposalAccessibility));
            OnPropertyChanged(nameof(KilowattSubscribtionAccessibility));
            OnPropertyChanged(nameof(MonthCostSubscribtionAccessibility));
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Gives an empty string until a proposal is set, so screen-reader text never reads a null
    /// value.
    /// </summary>
    public string SelectedProposalAccessibility
    {
        get => _selectedProposal != null
            ? $"{_selectedProposal.Title} {_selectedProposal.VariableCost} {_selectedProposal.VariableCostEntity}"
            : string.Empty;
    }

    public string KilowattSubscribtionAccessibility
    {
        get => 
        _selectedProposal != null
        ? "Kilowattimmepris " + $"{_selectedProposal.VariableCost} öre per kilowattimme"
        : string.Empty;
    }

    public string MonthCostSubscribtionAccessibility
    {
        get => 
        _selectedProposal != null
        ? "Månadsavgift " + $"{_selectedProposal.MonthlyCost} kronor per månad"
        : string.Empty;
    }

    /// <summary>
    /// Before OnAppearing has set the start date text, this reads as the fixed prefix with nothing
    /// after it.
    /// </summary>
    public string SelectedStartDateTExtAccessibility
    {
        get => "Avtalet ska gälla från " + _selectedStartDateText;
    }


    /// <summary>
    /// Flags the first signed add-on and the first unsigned add-on in list order. For example, [A
    /// signed, B unsigned, C signed] gives A IsFirstAddedAddon and B IsFirstNonAddedAddon. All
    /// flags are cleared first so a marker cannot linger on an add-on that changed group. A null or
    /// empty list does nothing.
    /// </summary>
    private void UpdateFirstAddons()
    {
        if (Addons != null && Addons.Any())
        {
            // resets bools to false
            foreach (var addon in Addons)
            {
                addon.IsFirstAddedAddon = false;
                addon.IsFirstNonAddedAddon = false;
            }

            var firstAddedAddon = Addons.FirstOrDefault(x => x.IsAddonSigned);
            if (firstAddedAddon != null)
            {
                firstAddedAddon.IsFirstAddedAddon = true;
            }

            var firstNonAddedAddon = Addons.FirstOrDefault(x => !x.IsAddonSigned);
            if (firstNonAddedAddon != null)
            {
                firstNonAddedAddon.IsFirstNonAddedAddon = true;
            }
        }
    }

    /// <summary>
    /// Raises ToggleTermsAccepted as well, so a control bound to that command re-reads it when the
    /// state flips.
    /// </summary>
    public bool TermsAccepted
    {
        get => _termsAccepted;
        set
        {
            if (_termsAccepted == value)
                return;

            _termsAccepted = value;
            OnPropertyChanged(nameof(ToggleTermsAccepted));
            OnPropertyChanged();
        }
    }

    public bool SignWithUserCredentialsIsPossible
    {
        get => _signWithUserCredentialsIsPossible;
        set
        {
            if (_signWithUserCredentialsIsPossible == value)
                return;

            _signWithUserCredentialsIsPossible = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Set in OnAppearing as the inverse of the proposal's IsFurtherMore. It decides whether the
    /// period has an end date.
    /// </summary>
    public bool IsFixedAgreement
    {
        get => _isFixedAgreement;
        set
        {
            if (_isFixedAgreement == value)
                return;

            _isFixedAgreement = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Filled asynchronously in OnAppearing from the stored user's LoginMethod, so it can change
    /// after the rest of the page is set up.
    /// </summary>
    public bool LoggedInWithUserCredentials
    {
        get => _loggedInWithUserCredentials;
        set
        {
            if (_loggedInWithUserCredentials == value)
                return;

            _loggedInWithUserCredentials = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Set when a sign command runs before the terms are accepted. ToggleTermsAccepted and
    /// UpdateTermsValidation clear it.
    /// </summary>
    public bool ShowTermsValidation
    {
        get => _showTermsValidation;
        set
        {
            if (_showTermsValidation == value)
                return;

            _showTermsValidation = value;
            OnPropertyChanged();
        }
    }

    private System.Windows.Input.ICommand signUserCredentialsCommand;
    /// <summary>
    /// Injected through the constructor. It carries every sign call: credentials, BankID start,
    /// poll, QR generation, cancel and the final offer signing.
    /// </summary>
    private readonly ISignService _signService;

    /// <summary>
    /// The terms check runs before the IsBusy guard, so the validation message appears even while a
    /// request is in progress. Because of short-circuit evaluation, Password.Validate is not called
    /// when Username fails.
    /// </summary>
    public ICommand SignUserCredentialsCommand =>
        signUserCredentialsCommand ??= new Command(async () =>
        {
            if (!TermsAccepted)
            {
                ShowTermsValidation = true;
                return;
            }

            if (IsBusy)
                return;

            if (!Username.Validate() || !Password.Validate())
            {
                return;
            }

            try
            {
                // IsBusy is set before the request so a second tap returns at the guard above. The
                // finally block clears it on every path, including after SignNewOffer has
                // navigated away.
                IsBusy = true;
                // A false result means the credentials were rejected. Only true goes on to sign
                // the offer.
                var res = await ExecuteRequestWithTryCatch(() => _signService.SignUserCredentialsAsync(Username.Value, Password.Value));
                if (res)
                {
                    await SignNewOffer();
                }
                else
                {
                    ShowAlert(Resources.Strings.Wrong_Username_Password, Resources.Strings.Gen_Error_Sign);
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

    private System.Windows.Input.ICommand signBankIdCommand;

    /// <summary>
    /// After the terms check, the flow is queued on the main thread and the command returns at
    /// once. Only OperationCanceledException is absorbed here; that exception marks a user abort,
    /// and InitializeSignFlow also raises it for the dropped-connection messages it recognises.
    /// </summary>
    public ICommand SignBankIdCommand =>
        signBankIdCommand ??= new Command(async () =>
        {
            if (!TermsAccepted)
            {
                ShowTermsValidation = true;
                return;
            }

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                ShowBusyWaitingForBankIdView();
                try
                {
                    await InitializeSignFlow();
                }
                catch (OperationCanceledException)
                {
                    // Ok, user has aborted the procedure by tapping on the "Avbryt" link on sign page
                }
            });
        });

    /// <summary>
    /// Hidden by every BankID waiting, QR and not-found view. ShowSignStartPage is the only helper
    /// that shows it again.
    /// </summary>
    private bool _isNavigationbarVisible = true;
    public bool IsNavigationbarVisible
    {
        get => _isNavigationbarVisible;
        set
        {
            if (_isNavigationbarVisible == value)
                return;

            _isNavigationbarVisible = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// BankID app flow. Step 1 starts an order and its result is kept in SignInfo. The app is then
    /// opened with the autostart token, and the order is polled once per timer tick through
    /// InitializeSignFlowStep2. The loop stops when LoopCanBeAborted is seen after a tick, or on
    /// timeout.
    /// </summary>
    private async Task InitializeSignFlow()
    {
        IsNavigationbarVisible = false;
        // Resets the shared stop flag, so a cancel or success from an earlier attempt does not end
        // this new loop on its first tick.
        LoopCanBeAborted = false;
        try
        {
            // Call Step1 of the sign flow - the returned BankIdOrderRef will be sent in Step2 and Step3 (throws no exceptions)
            SignInfo = await ExecuteRequestWithTryCatch(() => _signService.SignBankIdAsync(Resources.Strings.Approve_New_Agreement));
            if (SignInfo == null)
            {
                // Something went wrong. User will see popup (handled in VM) and be redirected to Sign page.
                ShowSignStartPage();
                return; // Terminate flow
            }
            if (!string.IsNullOrEmpty(SignInfo.ErrCode) || !string.IsNullOrEmpty(SignInfo.ErrCodeDescription))
            {
                // SignInfo errors are passed to BankIdHelper.HandleBankIdSignError. This method
                // does not return here; it carries on to the order reference check.
                BankIdHelper.HandleBankIdSignError(SignInfo.ErrCode, SignInfo.ErrCodeDescription);
            }

            // Validate...
            if (string.IsNullOrEmpty(SignInfo.BankIdOrderRef) || string.IsNullOrEmpty(SignInfo.BankIdAutoStartToken))
            {
                BankIdHelper.HandleBankIdSignError("Tekniskt fel vid BankID signering", $"BankIdOrderRef och/eller AutostartToken är tomt.");
            }

            var bankIdUrl = BankIdHelper.GetBankIdUrl(SignInfo.BankIdAutoStartToken);
            // If the BankID app cannot be opened, the not-found view is shown and no polling
            // starts.
            var bankIdWasOpened = await BankIdHelper.TryOpenBankIdAsync(bankIdUrl);

            if (!bankIdWasOpened)
            {
                ShowBankIdNotFoundView();
                return;
            }

            // Worked trace: on ticks 1 to 19, retryCount is below 20 and the order is polled. On
            // tick 20 no poll is made, retryCount becomes 21, the order is cancelled, the start
            // page is restored and the token is cancelled. The next WaitForNextTickAsync then
            // throws OperationCanceledException, which ends the loop.
            var retryCount = 1;
            using var periodicTimer = new PeriodicTimer(BankIdHelper.GetCheckLoopTimeSpan());
            using var cts = new CancellationTokenSource();

            try
            {
                while (await periodicTimer.WaitForNextTickAsync(cts.Token))
                {
                    if (retryCount < 20)
                    {
                        await InitializeSignFlowStep2();
                    }

                    retryCount++;

                    // The flag is checked only after the tick's work. When CancelBankIdCommand
                    // sets it, one more poll can still run before the loop stops.
                    if (LoopCanBeAborted)
                    {
                        cts.Cancel();
                    }

                    if (retryCount > 20)
                    {
                        try
                        {
                            // An OperationCanceledException from the cancel call is ignored. Any
                            // other exception is rethrown to the outer catch, which shows the
                            // exception dialog and the start page.
                            await _signService.CancelBankIdRequest();
                        }
                        catch (OperationCanceledException)
                        {
                            // User has cancelled the flow - just cancel the requrest and do not notify the user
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
                // User has aborted the procedure by tapping on the "Avbryt" link on sign page
            }
        }
        catch (System.Net.WebException webEx)
        {
            // Lower-casing makes the match case-insensitive. These two dropped-connection messages
            // are turned into OperationCanceledException, which SignBankIdCommand treats as a user
            // abort. Any other WebException is rethrown.
            if (webEx.Message.ToLower().Contains("unexpected end of stream on connection") || webEx.Message.ToLower().Contains("socket closed"))
            {
                throw new OperationCanceledException($"Android - end of stream OR socket closed");
            }
            throw;
        }
        catch (Exception ex)
        {
            // Any other failure shows the exception dialog and returns the screen to the start
            // view.
            ShowExceptionDialog(ex);
            ShowSignStartPage();
        }
    }

    /// <summary>
    /// Redraws the QR code from the order already held in SignInfo, which UpdateQrCodeContinuously
    /// starts. This method makes no step 1 call of its own, and each call gets a fresh image from
    /// the token, order reference and ResponseDate.
    /// </summary>
    private async Task InitializeSignWithQrCodeFlow()
    {
        IsNavigationbarVisible = false;
        
        try
        {
            if (SignInfo == null)
            {
                // Something went wrong. User will see popup (handled in VM) and be redirected to Sign page.
                ShowSignStartPage();
                return; // Terminate flow
            }
            if (!string.IsNullOrEmpty(SignInfo.ErrCode) || !string.IsNullOrEmpty(SignInfo.ErrCodeDescription))
            {
                BankIdHelper.HandleBankIdSignError(SignInfo.ErrCode, SignInfo.ErrCodeDescription);
            }

            // Validate...
            if (string.IsNullOrEmpty(SignInfo.BankIdOrderRef) || string.IsNullOrEmpty(SignInfo.BankIdAutoStartToken))
            {
                BankIdHelper.HandleBankIdSignError("Tekniskt fel vid BankID signering", $"BankIdOrderRef och/eller AutostartToken är tomt.");
            }

            var qrCode = await ExecuteRequestWithTryCatch(() => _signService.GenerateSignQrCodeAsync(SignInfo.BankIdAutoStartToken, SignInfo.BankIdOrderRef, SignInfo.ResponseDate), false, false);
            // An empty QR result returns to the start page. That clears IsQrCodeVisible, which
            // stops further redraws in the QR loop.
            if (string.IsNullOrEmpty(qrCode))
            {
                ShowSignStartPage();
                return;
            }

            // The service returns the image as a base64 string. BankIdHelper turns it into the
            // ImageSource that the view binds to.
            QrCodeImage = BankIdHelper.GenerateQrCodeImageFromBase64(qrCode);
        }
        catch (System.Net.WebException webEx)
        {
            if (webEx.Message.ToLower().Contains("unexpected end of stream on connection") || webEx.Message.ToLower().Contains("socket closed"))
            {
                throw new OperationCanceledException($"Android - end of stream OR socket closed");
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
    /// Polls the order in SignInfo once. It is shared by both loops. It sets LoopCanBeAborted and
    /// signs the offer when SignedStatus is 1. It ignores SignedStatus 0 with PENDING or a blank
    /// status. It shows an alert for any other state.
    /// </summary>
    private async Task InitializeSignFlowStep2()
    {
        try
        {
            // Call Step2 of the sign flow (throws LoginCancelledException be thrown when user cancels via BankID-app and at timeout)
            var signResult = await ExecuteRequestWithTryCatch(() => _signService.CheckBankIdSignAsync(SignInfo.BankIdOrderRef), false, false);

            if (!string.IsNullOrEmpty(signResult.ErrCode))
            {
                BankIdHelper.HandleBankIdSignError(signResult.ErrCode, "");
            }

            // On FAILED or CANCELLED the order is cancelled on the service before the error is
            // handled. The existing comment gives the reason, and the cancel result is ignored.
            if (!string.IsNullOrEmpty(signResult.ProgressStatusCode) && (signResult.ProgressStatusCode.Equals("FAILED") || signResult.ProgressStatusCode.Equals("CANCELLED")))
            {
                // Run this code explicitly in order to have the users' other bankIDs available when restarting the login procedure (otherwise recource may be missing).
                try
                {
                    await _signService.CancelBankIdRequest();
                }
                catch (Exception) { }

                BankIdHelper.HandleBankIdSignError(signResult.ProgressStatusCode, "");
            }

            if (signResult.SignedStatus == 1)
            {
                // The flag is set before signing, so the calling loop cancels its timer after this
                // tick instead of polling again.
                if (LoopCanBeAborted)
                    return;

                LoopCanBeAborted = true;
                await SignNewOffer();
            }
            else
            {
                if (signResult.SignedStatus == 0 && (signResult.ProgressStatusCode == "PENDING" || string.IsNullOrWhiteSpace(signResult.ProgressStatusCode)))
                {
                    // Nothing has happened, just continue loop...
                }
                else
                {
                    ShowAlert(Resources.Strings.BankID_Sign_In_Failed_Message, Resources.Strings.Gen_Error_Sign);
                }
            }
        }
        catch (LoginCancelledException)
        {
            // A cancel is turned into the start page only while the app-waiting view is showing.
            // When the QR or not-found view is active, that view is left in place.
            if (!IsQrCodeVisible && !IsBankIdAppNotFoundVisible && IsBankIdBusy)
            {
                ShowSignStartPage();
            }
        }
        catch (SignCancelledException)
        {
            // Unlike the LoginCancelledException case, this check does not look at
            // IsQrCodeVisible.
            if (!IsBankIdAppNotFoundVisible && IsBankIdBusy)
            {
                ShowSignStartPage();
            }
        }
        catch (System.Net.WebException webEx)
        {
            if (webEx.Message.ToLower().Contains("unexpected end of stream on connection") || webEx.Message.ToLower().Contains("socket closed"))
            {
                throw new OperationCanceledException($"Android - end of stream OR socket closed");
            }
            throw;
        }
        catch (OperationCanceledException)
        {
            // User has cancelled the flow in Initialize1 and the loop waiting for user decision is aborted
        }
        catch (Exception ex)
        {
            ShowExceptionDialog(ex);
        }
        finally
        {
            // Runs after every poll. If none of the waiting, QR or not-found views is active, the
            // flags are reset to the start page state. During normal app polling IsBankIdBusy
            // stays true, so this does nothing.
            if (!IsQrCodeVisible && !IsBankIdAppNotFoundVisible && !IsBankIdBusy)
            {
                ShowSignStartPage();
            }
        }
    }

    private System.Windows.Input.ICommand cancelBankIdCommand;

    /// <summary>
    /// Cancel errors are ignored. Setting LoopCanBeAborted lets whichever loop is running stop
    /// after its next tick, and the start page is shown at once.
    /// </summary>
    public ICommand CancelBankIdCommand =>
        cancelBankIdCommand ??= new Command(async () =>
        {
            try
            {
                await _signService.CancelBankIdRequest();
            }
            catch (Exception) { }  // Ignore errors since we don't want to involve end users in this activity

            LoopCanBeAborted = true;
            ShowSignStartPage();
        });

    private System.Windows.Input.ICommand cancelSubscribeCommand;

    /// <summary>
    /// Leaves the screen by popping it, with no confirmation and no BankID cleanup.
    /// </summary>
    public ICommand CancelSubscribeCommand =>
        cancelSubscribeCommand ??= new Command(async () =>
        {
            await Shell.Current.Navigation.PopAsync();
        });

    private bool _isBankIdAppNotFoundVisible;
    public bool IsBankIdAppNotFoundVisible
    {
        get => _isBankIdAppNotFoundVisible;
        set
        {
            if (_isBankIdAppNotFoundVisible == value)
                return;

            _isBankIdAppNotFoundVisible = value;
            OnPropertyChanged();
        }
    }

    private bool _isBankIdBusy;
    public bool IsBankIdBusy
    {
        get => _isBankIdBusy;
        set
        {
            if (_isBankIdBusy == value)
                return;

            _isBankIdBusy = value;
            OnPropertyChanged();
        }
    }

    private bool _isQrCodeVisible;
    public bool IsQrCodeVisible
    {
        get => _isQrCodeVisible;
        set
        {
            if (_isQrCodeVisible == value)
                return;

            _isQrCodeVisible = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Each Show...View helper writes all five visibility flags together, so exactly one sign state
    /// is active. This one is the idle state, and it also clears IsBusy, which reopens the busy
    /// guards.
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
    /// Waiting-for-BankID state. IsBusy and IsBankIdBusy are both true, and the other views are
    /// off.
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
    /// Not-found state, shown when the app could not be opened. Busy flags are cleared so the user
    /// can act again.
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
    /// QR state. It must be active before the QR loop starts, because the loop redraws the code
    /// only while IsQrCodeVisible is true.
    /// </summary>
    private void ShowQrCodeView()
    {
        IsNavigationbarVisible = false;
        IsBankIdAppNotFoundVisible = false;
        IsBankIdBusy = false;
        IsBusy = false;
        IsQrCodeVisible = true;
    }

    private System.Windows.Input.ICommand readTermsCommand;

    /// <summary>
    /// IsCommandExecuting blocks repeated taps while the browser opens. The finally block clears it
    /// even if opening fails. The terms page opens in the system browser.
    /// </summary>
    public ICommand ReadTermsCommand =>
        readTermsCommand ??= new Command(async () =>
        {
            if (IsCommandExecuting)
                return;

            IsCommandExecuting = true;

            try
            {
                await Browser.OpenAsync("https://www.lannoza.example/kundservice/avtalsvillkor-och-blanketter/", BrowserLaunchMode.SystemPreferred);
            }
            finally
            {
                IsCommandExecuting = false;
            }
        });

    private System.Windows.Input.ICommand toggleTermsAccepted;

    /// <summary>
    /// Flipping the terms state always hides the validation message, whichever way it flips.
    /// </summary>
    public ICommand ToggleTermsAccepted =>
        toggleTermsAccepted ??= new Command(() =>
        {
            TermsAccepted = !TermsAccepted;
            ShowTermsValidation = false;
        });

    private System.Windows.Input.ICommand updateTermsValidation;

    public ICommand UpdateTermsValidation =>
        updateTermsValidation ??= new Command(() =>
        {
            ShowTermsValidation = false;
        });

    private System.Windows.Input.ICommand showMoreAgreementInfoCommand;

    /// <summary>
    /// Inverts IsMoreAgreementInfoEnabled on each call.
    /// </summary>
    public ICommand ShowMoreAgreementInfoCommand =>
        showMoreAgreementInfoCommand ??= new Command(() =>
        {
            if (IsMoreAgreementInfoEnabled == false)
            {
                IsMoreAgreementInfoEnabled = true;
            }
            else
            {
                IsMoreAgreementInfoEnabled = false;
            }
        });

    private System.Windows.Input.ICommand displayQrCode;

    /// <summary>
    /// Shows the QR view first so IsQrCodeVisible is true when the loop checks it. The awaited call
    /// returns once its work is queued, not when the loop ends.
    /// </summary>
    public ICommand DisplayQrCode =>
        displayQrCode ??= new Command(async () =>
        {
            ShowQrCodeView();
            await UpdateQrCodeContinuously();
        });

    /// <summary>
    /// On the main thread it cancels any open order, including one started by the app flow, with
    /// errors ignored. It then resets the stop flag, starts a fresh order into SignInfo, draws the
    /// first QR code and polls once before entering the redraw loop.
    /// </summary>
    private async Task UpdateQrCodeContinuously()
    {
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            try
            {
                try
                {
                    try
                    {
                        await _signService.CancelBankIdRequest();
                    }
                    catch (Exception) { }  // Ignore errors since we don't want to involve end users in this activity
                    LoopCanBeAborted = false;

                    SignInfo = await ExecuteRequestWithTryCatch(() => _signService.SignBankIdAsync(Resources.Strings.Approve_New_Agreement), true, true);
                    await InitializeSignWithQrCodeFlow();
                    if (SignInfo == null)
                        return;
                    await InitializeSignFlowStep2();
                }
                catch (System.Net.WebException webEx)
                {
                    // A WebException becomes ConnectionNotFoundException when NetStatusHelper
                    // reports no connection, and ServerCommunicationGeneralException otherwise.
                    // Both are handled by the filtered catch below.
                    if (!NetStatusHelper.IsConnected)
                    {
                        throw new ConnectionNotFoundException(webEx.Message);
                    }
                    throw new ServerCommunicationGeneralException(webEx.Message);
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
            catch (System.Exception)
            {
                throw;
            }

            // Worked trace: on ticks 1 to 29 the QR code is redrawn, and the order is polled on
            // ticks 3, 6 through 27. From tick 29, retryCount is at least 30, the image is
            // cleared, and polling continues whenever retryCount is a multiple of 3 (30 through
            // 48). On tick 49, retryCount reaches 50 and the order is cancelled and the loop ends.
            var retryCount = 1;
            using var periodicTimer = new PeriodicTimer(BankIdHelper.GetGenerateNewTimeSpan());
            using var cts = new CancellationTokenSource();

            try
            {
                // Wait until the TimePeriod has passed
                while (await periodicTimer.WaitForNextTickAsync(cts.Token))
                {
                    if (IsQrCodeVisible && retryCount < 30)
                    {
                        // Generate new QR code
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

                    if (retryCount >= 30)
                    {
                        QrCodeImage = null;

                        // run this step a couple of more times - perhaps we've got lucky...
                        if (retryCount % 3 == 0)
                        {
                            await InitializeSignFlowStep2();
                        }
                    }

                    if (retryCount >= 50)
                    {
                        try
                        {
                            // An OperationCanceledException from the cancel call is ignored. Any
                            // other exception is rethrown to the loop's handler, which shows the
                            // exception dialog and the start page.
                            await _signService.CancelBankIdRequest();
                        }
                        catch (OperationCanceledException)
                        {
                            // User has cancelled the flow - just cancel the requrest and do not notify the user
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
                // User has aborted the procedure by tapping on the "Avbryt" link on sign page
            }
            catch (Exception ex)
            {
                ShowExceptionDialog(ex);
                ShowSignStartPage();
            }
        });
    }

    private Microsoft.Maui.Controls.ImageSource _qrCodeImage;

    /// <summary>
    /// Set by each QR redraw and cleared once the QR loop passes its redraw limit.
    /// </summary>
    public ImageSource QrCodeImage
    {
        get => _qrCodeImage;
        set
        {
            if (Equals(_qrCodeImage, value))
                return;

            _qrCodeImage = value;
            OnPropertyChanged();
        }
    }

    private bool _loopCanBeAborted;
    /// <summary>
    /// The stop signal the two polling loops share. Each loop reads it once per tick, after that
    /// tick's work. Step 2 sets it on a completed signature, and CancelBankIdCommand sets it on
    /// user cancel. Each new flow resets it to false.
    /// </summary>
    public bool LoopCanBeAborted
    {
        get => _loopCanBeAborted;
        set
        {
            if (_loopCanBeAborted == value)
                return;

            _loopCanBeAborted = value;
            OnPropertyChanged();
        }
    }

    private ObveDex.Core.ValidatableObject<string> _username;
    /// <summary>
    /// Username and Password are replaced with new not-empty validators on every OnAppearing, so
    /// earlier input and validation state are discarded.
    /// </summary>
    public ObveDex.Core.ValidatableObject<string> Username
    {
        get => _username;
        set
        {
            if (Equals(_username, value))
                return;

            _username = value;
            OnPropertyChanged();
        }
    }

    private ObveDex.Core.ValidatableObject<string> _password;
    public ObveDex.Core.ValidatableObject<string> Password
    {
        get => _password;
        set
        {
            if (Equals(_password, value))
                return;

            _password = value;
            OnPropertyChanged();
        }
    }

    private bool _rememberMe;
    public bool RememberMe
    {
        get => _rememberMe;
        set
        {
            if (_rememberMe == value)
                return;

            _rememberMe = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The current BankID order, which holds the order reference, autostart token, response date
    /// and error fields. It is replaced by each step 1 call and read by QR generation and by every
    /// poll.
    /// </summary>
    private BankIdSignInfoDto SignInfo;
    private Action<ObveDex.Core.Models.AppItems.SubscriptionItem> _callback;
    private bool _isMoreAgreementInfoEnabled;

	public AgreementSubscribeViewModel(ISignService signService)
	{
        _signService = signService;
	}

    /// <summary>
    /// Supplied through the "callback" query parameter. SignNewOffer invokes it with
    /// SelectedSubscription after a successful signing. If it is null, Invoke throws before
    /// navigation and the exception dialog is shown.
    /// </summary>
    public Action<ObveDex.Core.Models.AppItems.SubscriptionItem> Callback
    {
        get => _callback;
        set
        {
            if (Equals(_callback, value))
                return;

            _callback = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Also raises ShowMoreAgreementInfoCommand so bindings on that command re-read it.
    /// </summary>
    public bool IsMoreAgreementInfoEnabled
    {
        get => _isMoreAgreementInfoEnabled;
        set
        {
            if (_isMoreAgreementInfoEnabled == value)
                return;

            _isMoreAgreementInfoEnabled = value;
            OnPropertyChanged(nameof(ShowMoreAgreementInfoCommand));
            OnPropertyChanged();
        }
    }
    #region Overrides
    public override void OnAppearing()
    {
        try
        {
            base.OnAppearing();

            // Queued on the main thread, so LoggedInWithUserCredentials may be set after the rest
            // of this method has finished. With no stored user, the login method is null and the
            // flag is false.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                var loginMethod = (await DatabaseRepository.Current.LoadAllAsync<UserItem>())?.FirstOrDefault()?.LoginMethod;
                LoggedInWithUserCredentials = loginMethod == LoginMethod.UserCredentials;
            });

            // The proposal's own collections are assigned by reference, so IsAddonSigned changes
            // made on this screen are the same objects the proposal holds.
            Articles = SelectedProposal.Articles;
            Addons = SelectedProposal.Addons;
            // A proposal without an Addons collection throws here, which skips the rest of setup
            // and goes to the outer exception dialog.
            AddonsExist = SelectedProposal.Addons.Count > 0;
            IsFixedAgreement = !SelectedProposal.IsFurtherMore;

            // AgreementDate starts at the proposal's StartDate. The start-date block below
            // overwrites it with the selected date.
            SignAgreementItem = new SignAgreementItem
            {
                AgreementDate = SelectedProposal.StartDate,
                CurrentAgreementId = CurrentAgreement.Id,
                OfferId = SelectedProposal.OfferId
            };

            // Each discount lookup is wrapped in its own try, so a failure there is only printed
            // and the rest of setup still runs. Only the first discount article in each cost list
            // is shown.
            try
            {
                // Discount for variable costs
                var discount = SelectedProposal.VariableCostArticles.FirstOrDefault(a => a.IsDiscount);
                HasVariableCostDiscount = discount != null;
                if (HasVariableCostDiscount)
                {
                    VariableCostDiscountName = discount.Name;
                    VariableCostDiscountValue = discount.VatValue;
                    VariableCostTextColor = discount.TextColor;
                }

                // Discount for monthly costs
                var monthlyCostDiscount = SelectedProposal.MonthlyCostArticles.FirstOrDefault(a => a.IsDiscount);
                HasMonthlyCostDiscount = monthlyCostDiscount != null;
                if (HasMonthlyCostDiscount)
                {
                    MonthlyCostDiscountName = monthlyCostDiscount.Name;
                    MonthlyCostDiscountValue = monthlyCostDiscount.VatValue;
                    MonthlyCostTextColor = monthlyCostDiscount.TextColor;
                }

                UpdateFirstAddons();
            }
            catch (Exception ex)
            {
                ex.Print();
            }

            // If StartDates is null, this block only prints the error. The later StartDates.Count
            // for HasMultipleStartDates then throws to the outer handler, and Username and
            // Password are not created.
            try
            {
                StartDates = SelectedProposal.StartDates;

                // The first offered date becomes the default selection. With an empty list, the
                // proposal's single StartDate is used instead.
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

            // On first display a fixed agreement shows the proposal's own Period text. Only a
            // later date pick recomputes it from ProductLength.
            if (IsFixedAgreement)
            {
                SelectedPeriod = SelectedProposal.Period;
            }
            else
            {
                SelectedPeriod = SelectedStartDateText + " - Tillsvidare";
            }

            HasMultipleStartDates = StartDates.Count > 1;

            // Each field gets a single not-null-or-empty rule with its own missing-value message.
            // SignUserCredentialsCommand checks these rules before calling the service.
            Username = new ValidatableObject<string>(new List<IValidationRule<string>> { new IsNotNullOrEmptyRule<string>(Resources.Strings.Missing_Username) });
            Password = new ValidatableObject<string>(new List<IValidationRule<string>> { new IsNotNullOrEmptyRule<string>(Resources.Strings.Missing_Password) });
        }
        catch (Exception ex)
        {
            ShowExceptionDialog(ex);
        }
    }
    #endregion

    #region private methods
    /// <summary>
    /// Runs once a signature is confirmed by either path. It rebuilds the product list, picks the
    /// subscription service, sends the offer and, on StatusId 1, logs, alerts, calls Callback and
    /// navigates. Any other status shows the service's ErrorInfo. Exceptions show the exception
    /// dialog.
    /// </summary>
    private async Task SignNewOffer()
    {
        try
        {
            // The list is cleared first so a repeated signing attempt does not send duplicate ids.
            // The main product comes first, followed by every signed add-on.
            SignAgreementItem.SelectedProducts.Clear();
            SignAgreementItem.SelectedProducts.Add(SelectedProposal.ProductId);

            foreach (var item in Addons.Where(i => i.IsAddonSigned))
            {
                SignAgreementItem.SelectedProducts.Add(item.AddOnProductId);
            }

            // Takes the first electricity service. If none matches, reading its fields below
            // throws and the exception dialog is shown.
            var subscriptionService = SelectedSubscription.Services.Where(s => s.SubscriptionType == SubscrType.EL).FirstOrDefault();

            var result = await ExecuteRequestWithTryCatch(() => _signService.SignOfferAsync(subscriptionService.SourceType, subscriptionService.Utility, subscriptionService.SubscriptionNr, SignAgreementItem));

            if (result == null)
            {
                return;
            }

            if (result.StatusId == 1)
            {
                // Log for statistics
                try
                {
                    // Analytics logging is best-effort. A failure here is swallowed so it never
                    // blocks the success path.
                    FirebaseAnalyticsService.LogEvent("renew_agreement", "product_type_id", SelectedProposal.ProductTypeId.ToString());
                }
                catch (Exception) { };

                ShowAlert(Resources.Strings.Signed_New_Agreement_Dialog_Message, Resources.Strings.Signed_New_Agreement_Dialog_Title);

                Callback.Invoke(SelectedSubscription);
                await Shell.Current.Navigation.PopToRootAsync();

                var isExternalUser = await IsExternalUser();

                // After popping to the root, the user is taken to the agreements page unless they
                // are an external user. iOS gets two navigation steps (absolute route, then
                // relative); other platforms get one combined route.
                if (!isExternalUser)  // no dashboard for external user, but the others
                {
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
                ShowAlert(result.ErrorInfo, Resources.Strings.Gen_Error_Sign);
            }
        }
        catch (Exception ex)
        {
            ShowExceptionDialog(ex);
        }
    }

    /// <summary>
    /// A user counts as external when none of their subscriptions is in the local net area. An
    /// empty subscription list therefore returns true, and no agreements navigation follows.
    /// </summary>
    private async Task<bool> IsExternalUser()
    {
        var subscription = await SubscriptionService.GetSubscriptionsAsync();
        return !subscription.Any(x => x.IsLocalNetArea);
    }
    #endregion
    private string _variableCostDiscountName;
    private string _variableCostDiscountValue;
    private string _monthlyCostDiscountName;
    private string _monthlyCostDiscountValue;

    private bool _isFixedAgreement;
    private bool _loggedInWithUserCredentials;
    private bool _showTermsValidation;
    private bool _termsAccepted;
    private bool _signWithUserCredentialsIsPossible;
    private bool _isCommandExecuting = false;
    /// <summary>
    /// Only ReadTermsCommand sets this, as a guard against repeated taps. The private setter keeps
    /// other code from changing it.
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
}
