/*
 * Loads the current subscription's agreements through the agreement service, maps each one to an
 * item view model, and splits them into current and future collections for binding. Every load
 * path goes through LoadData: initialization, subscription changes, the thirty-minute tick and
 * pull-to-refresh. LoadData sets IsBusy and, when a cache-refresh request yields null, retries
 * once without refresh. Renewal fetches one agreement and navigates to one of two pages, handing
 * them a callback that reloads this list. Signing an add-on goes through the sign service, after
 * which the first-signed and first-unsigned add-on flags are recomputed.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Maui.Views;
using MvvmHelpers;
using ObveDex.Core;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Enums;
using ObveDex.Maui.Controls.CustomPopups;
using ObveDex.Maui.Resources;

namespace ObveDex.Maui.ViewModels;

public class AgreementsViewModel : BaseViewModel
{
    /// <summary>
    /// Holds agreements with IsFutureAgreement true; LoadData replaces its contents but never the
    /// instance, so bindings stay attached.
    /// </summary>
    public ObservableRangeCollection<AgreementItemViewModel> FutureAgreements { get; } = new ObservableRangeCollection<AgreementItemViewModel>();

    /// <summary>
    /// Holds agreements with IsFutureAgreement false. CurrentElAgreement is picked from here, and
    /// UpdateFirstAddons walks only this collection, so add-ons on future agreements are not
    /// re-flagged after signing.
    /// </summary>
    public ObservableRangeCollection<AgreementItemViewModel> CurrentAgreements { get; } = new ObservableRangeCollection<AgreementItemViewModel>();
    
    /// <summary>
    /// Backing fields for lazily created commands; each command property builds its Command on
    /// first read and returns that same instance afterwards.
    /// </summary>
    ICommand openEventsCommand;
    ICommand renewAgreementCommand;
    ICommand refreshAgreementsCommand;
    
    private AgreementItemViewModel _currentElAgreement;
    
    /// <summary>
    /// Starts true so the view shows the no-future-agreements state until the first load computes
    /// the real value.
    /// </summary>
    private bool _noFutureAgreements = true;
    private List<ServiceItem> _services;

    ICommand showAddonPopup;
    private bool _isRefreshingAgreements;
    
    readonly IAgreementService _agreementService;
    
    readonly ISignService _signService;

    public AgreementsViewModel(IAgreementService agreementService, ISignService signService)
    {
        _agreementService = agreementService;
        _signService = signService;
        // Reloads agreements whenever the current subscription switches; OnInitialize also calls
        // the same handler directly for the first load.
        SubscriptionService.CurrentSubscriptionChanged += SubscriptionService_CurrentSubscriptionChanged;
    }

    public override void OnAppearing()
    {
        base.OnAppearing();
    }

    public override async void OnInitialize()
    {
        try
        {
            base.OnInitialize();
            // The handler reads SubscriptionService.CurrentSubscription itself, so the
            // SelectedSubscription passed here only fills the signature.
            await SubscriptionService_CurrentSubscriptionChanged(this, SelectedSubscription);
        }
        catch (Exception ex)
        {
            ShowExceptionDialog(ex);
        }
    }
    
    /// <summary>
    /// Periodic reload using LoadAllData's defaults; finally clears the refresh indicator even if
    /// the load throws.
    /// </summary>
    protected override async void OnThirtyMinutesPassed()
    {
        try
        {
            base.OnThirtyMinutesPassed();

            IsRefreshingAgreements = true;

            await LoadAllData();
        }
        finally
        {
            IsRefreshingAgreements = false;
        }
    }
    
    /// <summary>
    /// Returns early for the empty-subscription sentinel and leaves the collections untouched.
    /// Otherwise it sets Services, refreshes subscription-dependent properties and updates the
    /// unseen events counter, in that order. It then loads with no cache refresh and with
    /// connection alerts suppressed.
    /// </summary>
    async Task SubscriptionService_CurrentSubscriptionChanged(object sender, SubscriptionItem e)
    {
        try
        {
            SubscriptionItem sub = SubscriptionService.CurrentSubscription;
            if (sub == SubscriptionService.EmptySubscription)
            {
                return;
            }
            
            Services = sub.Services;
            
            TriggerUpdateOfSubscriptionRelatedProperties();
            
            await SetUnseenEventsCounter();
            
            await LoadData(sub, false, false);
        }
        catch (Exception ex)
        {
            ShowExceptionDialog(ex);
        }
    }
    
    /// <summary>
    /// Uses the same empty-subscription guard as the change handler, but loads with LoadData's
    /// defaults: no cache refresh and connection alerts shown. It does not touch the events
    /// counter.
    /// </summary>
    async Task LoadAllData()
    {
        SubscriptionItem sub = SubscriptionService.CurrentSubscription;
        if (sub == SubscriptionService.EmptySubscription)
        {
            return;
        }
        
        Services = sub.Services;
            
        await LoadData(sub);
    }

    #region - Commands -
    
    public ICommand OpenEventsCommand =>
        openEventsCommand ?? (openEventsCommand = new Command(async () =>
        {
            // Re-entrancy guard: a second tap while navigation is in flight is ignored, and
            // finally resets the flag even if navigation fails.
            if (IsCommandExecuting)
                return;

            IsCommandExecuting = true;
            try
            {
                // Runs the route push on the UI thread whichever thread the command's continuation
                // runs on.
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Shell.Current.GoToAsync("Events");
                });
            }
            finally
            {
                IsCommandExecuting = false;
            }
        }));
    
    public ICommand RenewAgreementClickCommand =>
        renewAgreementCommand ?? (renewAgreementCommand = new Command(async param =>
        {
            // The command parameter must be the tapped item view model; any other parameter, or a
            // load in progress, makes the tap a no-op.
            AgreementItemViewModel currentAgreementItemViewModel = param as AgreementItemViewModel;
            if (currentAgreementItemViewModel == null || IsBusy)
                return;

            try
            {
                IsBusy = true;
                
                // Fetches the full agreement by id and title. A null result ends the command
                // without navigating, and finally still clears IsBusy.
                AgreementItem agreementItem = await ExecuteRequestWithTryCatch(() => _agreementService.GetAgreementAsync(currentAgreementItemViewModel.Id, currentAgreementItemViewModel.Title));

                if (agreementItem == null)
                    return;

                // The destination page calls this to reload the list after renewal. The reload
                // forces a cache refresh and shows connection alerts, using the subscription the
                // page passes back.
                Action<SubscriptionItem> callback = async subscription =>
                {
                    await LoadData(subscription, true, true);
                };

                // PROD agreements open the Mikroprod page and every other subscription type opens
                // the proposals page. Both get the same keys: agreementItem, services and
                // callback.
                if (currentAgreementItemViewModel.SubscrType.Equals(SubscrType.PROD))
                {
                    Dictionary<string, object> navParam = new()
                        {
                            { "agreementItem", agreementItem },
                            { "services", Services },
                            { "callback", callback}
                        };

                    await Shell.Current.GoToAsync(nameof(AgreementMikroprodPage), navParam);
                }
                else
                {
                    Dictionary<string, object> navParam = new()
                        {
                            { "agreementItem", agreementItem },
                            { "services", Services },
                            { "callback", callback}
                        };

                    await Shell.Current.GoToAsync(nameof(AgreementProposalsPage), navParam);
                }

                return;
            }
            catch (Exception ex)
            {
                ShowExceptionDialog(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }));

    /// <summary>
    /// Pull-to-refresh asks the service to refresh its cache. Exceptions are only printed, and
    /// finally always clears the refresh indicator.
    /// </summary>
    public ICommand RefreshAgreementsCommand =>
        refreshAgreementsCommand ?? (refreshAgreementsCommand = new Command(async param =>
        {
            try
            {
                IsRefreshingAgreements = true;

                await LoadData(SubscriptionService.CurrentSubscription, requestForCacheRefresh:true);

            }
            catch (Exception ex)
            {
                ex.Print();
            }
            finally
            {
                IsRefreshingAgreements = false;
            }
        }));
    
    #endregion

    #region - Load Agreements -
    /// <summary>
    /// Every reload path ends here. IsBusy is set for the duration. Exceptions are logged, not
    /// rethrown, so callers never see a failure, and a failure before the replace step leaves the
    /// previous contents in place.
    /// </summary>
    public async Task LoadData(SubscriptionItem subscriptionItem, bool requestForCacheRefresh = false, bool showConnectionAlert = true)
    {
        try
        {
            IsBusy = true;

            var agreements = await LoadAgreementsAsync(subscriptionItem.Services, requestForCacheRefresh, showConnectionAlert);
            
            // One fallback: a refresh request that yields null is retried once as a plain load. A
            // plain request that yields null goes straight to clearing.
            if (agreements == null && requestForCacheRefresh)
            {
                agreements = await LoadAgreementsAsync(subscriptionItem.Services, false, showConnectionAlert);
            }

            // Null after all attempts empties both lists instead of keeping stale agreements on
            // screen.
            if (agreements == null)
            {
                CurrentAgreements.Clear();
                FutureAgreements.Clear();
            }
            else
            {
                // The split is on IsFutureAgreement alone, so every loaded agreement lands in
                // exactly one of the two lists.
                CurrentAgreements.ReplaceRange(agreements.Where(a => a.IsFutureAgreement == false));

                FutureAgreements.ReplaceRange(agreements.Where(a => a.IsFutureAgreement));
            }

            // Raised in addition to the collections' own change events, so bindings to the
            // properties themselves also refresh.
            OnPropertyChanged(nameof(CurrentAgreements));
            OnPropertyChanged(nameof(FutureAgreements));
            // Null when no current agreement was flagged IsFirstElAgreement, meaning no current EL
            // agreement with variable costs exists.
            CurrentElAgreement = CurrentAgreements?.FirstOrDefault(x => x.IsFirstElAgreement);
            // True exactly when zero future agreements were loaded.
            NoFutureAgreements = FutureAgreements?.Count <= 0;
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, GetType()?.Name);
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Returns null when the wrapped service call yields null, which lets LoadData tell "no data"
    /// apart from an empty list. Otherwise it projects each AgreementItem into a view model in
    /// service order, then marks the first signed and the first unsigned add-on of each agreement.
    /// </summary>
    private async Task<IList<AgreementItemViewModel>?> LoadAgreementsAsync(List<ServiceItem> services, bool requestForCacheRefresh, bool showConnectionAlert)
    {
        List<AgreementItem>? agreements = await ExecuteRequestWithTryCatch(() => _agreementService.GetAgreementsAsync(services, requestForCacheRefresh), showConnectionAlert);

        if (agreements == null)
        {
            return null;
        }
        
        // Each IsFirst* condition increments its counter only after its earlier && terms pass, so
        // only the first qualifying agreement gets the flag. Example: three current EL agreements
        // with variable costs raise elAgreementCounter to 1, 2 and 3, and only the first gets
        // IsFirstElAgreement.
        var elAgreementCounter = 0;
        var elNatAgreementCounter = 0;
        var prodAgreementCounter = 0;
        var fjarrvarmeAgreementCounter = 0;
        
        // The list constructor enumerates the Select in order, so the counters captured by the
        // lambda advance in service order. Articles, Addons and their nested article lists become
        // empty collections, never null, when the source is null or empty.
        var agreementsList = agreements == null 
            ? new List<AgreementItemViewModel>()
            : new List<AgreementItemViewModel>(agreements.Select(agreement =>
            {
                // StartDate is the first ten characters of DisplayPeriod. The service's renew flag
                // is split into CanRenewAgreement for EL and CanRenewProdAgreement for PROD.
                // IsFurtherMoreEl also needs EL utility and a CodeKey containing "b" in either
                // case. LatestVariablePriceDate is the lowercase month name and year followed by
                // ")", or "-". The two non-EL-specific title checks use lowercase substring
                // matches on the literal words shown.
                return new AgreementItemViewModel
                {
                    Id = agreement.AgreementId,
                    Period = agreement.DisplayPeriod,
                    StartDate = agreement.DisplayPeriod.Substring(0,10),
                    Title = agreement.Title,
                    Description = agreement.Descriptions,
                    SubscrType = agreement.SubscriptionType,
                    Utility = agreement.Utility,
                    CanRenewAgreement = agreement.CanRenewAgreement
                            && agreement.SubscriptionType.Equals(SubscrType.EL),
                    CanRenewProdAgreement = agreement.CanRenewAgreement
                            && agreement.SubscriptionType.Equals(SubscrType.PROD) ,
                    CanShowSpotPrices = agreement.CanShowSpotPrices,
                    DeliveryTypeName = agreement.DeliveryTypeName,
                    IsFutureAgreement = agreement.IsFutureAgreement,
                    IsFurtherMore = agreement.IsFurtherMore,
                    IsFurtherMoreEl = agreement.IsFurtherMore
                                      && agreement.SubscriptionType.Equals(SubscrType.EL)
                                      && !string.IsNullOrWhiteSpace(agreement.CodeKey)
                                      && agreement.CodeKey.ToLower().IndexOf("b") > -1
                                      && agreement.Utility.Equals(UtilityType.EL),
                    Articles = agreement.ArticleItems == null || !agreement.ArticleItems.Any()
                        ? new ObservableCollection<ArticleItemViewModel>()
                        : new ObservableCollection<ArticleItemViewModel>(agreement.ArticleItems.Select(article => new ArticleItemViewModel
                        {
                            Name = article.ArticleName,
                            Value = article.ArticleVatValueFormatted + " ",
                            BoldName = article.BoldArticleName,
                            BoldValue = article.BoldArticleValue,
                            IsHeader = article.IsHeader,
                            Margin = article.Margin,
                            ArticleUnit = article.ArticleUnit,
                            IsDiscount = article.IsDiscount
                        })),
                    HasAddons = agreement.AddOnOffers != null && agreement.AddOnOffers.Any(),
                    Addons = agreement.AddOnOffers == null || !agreement.AddOnOffers.Any()
                            ? new ObservableCollection<AddonOfferItemViewModel>()
                            : new ObservableCollection<AddonOfferItemViewModel>(agreement.AddOnOffers.Select(addons =>
                            {
                                // IsAddonSigned always starts false here, so after each reload
                                // every add-on counts as unsigned until it is signed in this view
                                // model. A null MonthlyCosts yields a Value of just a space.
                                var addonViewModel = new AddonOfferItemViewModel
                                {

                                    Name = addons.FriendlyName,
                                    Value = addons.MonthlyCosts?.ToString() + " ",
                                    Description = addons.ProductDescription,
                                    PopupDescription = addons.ProductDescriptionPopup,
                                    SigningFeedback = addons.SigningFeedback,
                                    StartDate = addons.StartDate,
                                    ProductId = addons.ProductId,
                                    OfferId = addons.OfferId,
                                    IsAddonSigned = false,
                                    Articles = addons.Articles == null || !addons.Articles.Any()
                                        ? new ObservableCollection<AddonArticleItemViewModel>()
                                        : new ObservableCollection<AddonArticleItemViewModel>(addons.Articles.Select(article => new AddonArticleItemViewModel
                                        {
                                            Value = article.VatPriceFormatted + " ",
                                            Unit = article.Entity
                                        }))
                                };
                                return addonViewModel;
                            })),
                    HasArticleItems = agreement.HasArticleItems,
                    LatestVariablePriceDate = agreement.IsFurtherMore && agreement.LatestVariablePriceDate != null
                        ? $"{agreement.LatestVariablePriceDate.Value.Date.GetMonthName().ToLower()} {agreement.LatestVariablePriceDate.Value.Date:yyyy})"
                        : "-",
                    IsFirstElAgreement = agreement.SubscriptionType.Equals(SubscrType.EL) && !agreement.IsFutureAgreement && agreement.VariableCosts != null && agreement.VariableCosts.Any() && ++elAgreementCounter == 1,
                    IsFirstElNatAgreement = agreement.SubscriptionType.Equals(SubscrType.EL) && !agreement.IsFutureAgreement && 
                                            (agreement.Title.ToLower().Contains("säkring") || agreement.Title.ToLower().Contains("elnät")) && ++elNatAgreementCounter == 1,
                    IsFirstProdAgreement = agreement.SubscriptionType.Equals(SubscrType.PROD) && !agreement.IsFutureAgreement && ++prodAgreementCounter == 1,
                    IsFirstFjarrvarmeAgreement = agreement.SubscriptionType.Equals(SubscrType.FV) && !agreement.IsFutureAgreement && ++fjarrvarmeAgreementCounter == 1,
                    IsWithoutMikroProdAgreement = agreement.SubscriptionType.Equals(SubscrType.PROD) && !agreement.IsFutureAgreement && agreement.Title.ToLower().Contains("utan") && agreement.CanRenewAgreement,
                    VariableCostFormatted = agreement.VariableVatCostTotalWithDiscountFormatted + " ",
                    VariableArticleUnit = agreement.VariableCostEntity,
                    Icon = agreement.AgreementIconType
                };
            }));

        //Addon offers - Update IsFirstSignedAddon & IsFirstNonSignedAddon based on current state
        
        foreach (AgreementItemViewModel agreement in agreementsList)
        {
            // Clears both flags and then sets them on the first signed and the first unsigned
            // add-on, so each agreement has at most one of each. Freshly mapped add-ons are all
            // unsigned, so at this point the first add-on gets IsFirstNonSignedAddon and none gets
            // IsFirstSignedAddon.
            if (agreement.Addons != null && agreement.Addons.Any())
            {
                foreach (AddonOfferItemViewModel addon in agreement.Addons)
                {
                    addon.IsFirstSignedAddon = false;
                    addon.IsFirstNonSignedAddon = false;
                }
                    
                var firstSignedAddon = agreement.Addons.FirstOrDefault(x => x.IsAddonSigned);

                if (firstSignedAddon != null)
                {
                    firstSignedAddon.IsFirstSignedAddon = true;
                }
                    
                var firstNonSignedAddon = agreement.Addons.FirstOrDefault(x => x.IsAddonSigned == false);
                
                if (firstNonSignedAddon != null)
                {
                    firstNonSignedAddon.IsFirstNonSignedAddon = true;
                }
            }
        }

        return agreementsList;
    }

    /// <summary>
    /// Separate from IsBusy and used only by OpenEventsCommand; the private setter raises a change
    /// only when the value actually flips.
    /// </summary>
    private bool isCommandExecuting = false;

    public bool IsCommandExecuting
    {
        get => isCommandExecuting;
        private set
        {
            if (isCommandExecuting == value)
                return;

            isCommandExecuting = value;
            OnPropertyChanged(nameof(IsCommandExecuting));
        }
    }
    
    #endregion

    #region - Properties -

    /// <summary>
    /// Its Id becomes CurrentAgreementId when an add-on offer is signed.
    /// </summary>
    public AgreementItemViewModel CurrentElAgreement
    {
        get { return _currentElAgreement; }
        set
        {
            if (Equals(_currentElAgreement, value)) return;
            _currentElAgreement = value;
            OnPropertyChanged(nameof(CurrentElAgreement));
        }
    }

    public bool NoFutureAgreements
    {
        get { return _noFutureAgreements; }
        set
        {
            if (_noFutureAgreements == value) return;
            _noFutureAgreements = value;
            OnPropertyChanged(nameof(NoFutureAgreements));
        }
    }
    
    /// <summary>
    /// Set from the current subscription before each load and passed on to the renewal pages.
    /// List&lt;T&gt; Equals compares references, so reassigning the same list raises no change.
    /// </summary>
    public List<ServiceItem> Services
    {
        get { return _services; }
        set
        {
            if (Equals(_services, value)) return;
            _services = value;
            OnPropertyChanged(nameof(Services));
        }
    }
    
    #endregion
    
    #region - Addons -
    /// <summary>
    /// Ignores parameters that are not add-ons, and taps during a load. The popup's result is null
    /// when dismissed; only a true result signs the offer and recomputes the first-add-on flags.
    /// </summary>
    public ICommand ShowAddonPopup =>
            showAddonPopup ?? (showAddonPopup = new Command(async param =>
            {
                AddonOfferItemViewModel? addonOffer = param as AddonOfferItemViewModel;
                if (addonOffer == null || IsBusy)
                    return;
                
                StandardPopup popup = new($"Aktivera {addonOffer.Name.ToLower()} tillval", addonOffer.PopupDescription ?? "", "Lägg till tillval", "Avbryt", "", false);
                
                var result = await Application.Current.MainPage?.ShowPopupAsync(popup);
                if (result != null)
                {
                    if ((bool)result)
                    {
                        await SignNewAddonOffer(addonOffer);
                        
                        // Runs even when signing returned an error or nothing, recomputing the
                        // flags from whatever IsAddonSigned now holds.
                        UpdateFirstAddons(addonOffer);
                    }
                }
            }));
    
    /// <summary>
    /// Builds a request from the add-on's start date and offer id plus the current EL agreement's
    /// id, and sends it against the first EL service of the selected subscription. StatusId 1 marks
    /// the add-on signed; any other status shows the returned error text. A null result returns
    /// silently, and exceptions open a dialog.
    /// </summary>
    private async Task SignNewAddonOffer(AddonOfferItemViewModel addonOffer)
    {
        try
        {
            SignAgreementItem signAgreementItem = new()
            {
                AgreementDate = addonOffer.StartDate,
                CurrentAgreementId = CurrentElAgreement.Id,
                OfferId = addonOffer.OfferId
            };
            
            // Clearing first guarantees the request carries exactly one product, this add-on's.
            signAgreementItem.SelectedProducts.Clear();
            signAgreementItem.SelectedProducts.Add(addonOffer.ProductId);

            var subscriptionService = SelectedSubscription.Services
            .Where(s => s.SubscriptionType == SubscrType.EL)
            .FirstOrDefault();

            var result = await ExecuteRequestWithTryCatch(() => _signService.SignAddOnOfferAsync(subscriptionService.SourceType, subscriptionService.Utility, subscriptionService.SubscriptionNr, signAgreementItem));
            
            if (result == null)
            {
                return;
            }

            if (result.StatusId == 1)
            {
                addonOffer.IsAddonSigned = true;

            }
            else
            {
                ShowAlert(result.ErrorInfo, Strings.Gen_Err_Title);
            }
        }
        catch (Exception ex)
        {
            ShowExceptionDialog(ex);
        }
    }
    
    /// <summary>
    /// Matches on the add-on Name rather than the instance, so every current agreement that lists
    /// an add-on with that name is reprocessed with the same first-signed and first-unsigned logic.
    /// Example: add-ons A and B both unsigned, sign B; B becomes first signed and A stays first
    /// unsigned.
    /// </summary>
    private void UpdateFirstAddons(AddonOfferItemViewModel addonOffer)
    {
        foreach (AgreementItemViewModel agreement in CurrentAgreements)
        {
            if (agreement.Addons != null && agreement.Addons.Any(x => x.Name.Equals(addonOffer.Name)))
            {
                foreach (AddonOfferItemViewModel addon in agreement.Addons)
                {
                    addon.IsFirstSignedAddon = false;
                    addon.IsFirstNonSignedAddon = false;
                }
                                
                var firstSignedAddon = agreement.Addons.FirstOrDefault(x => x.IsAddonSigned);

                if (firstSignedAddon != null)
                {
                    firstSignedAddon.IsFirstSignedAddon = true;
                }
                
                var firstNonSignedAddon = agreement.Addons.FirstOrDefault(x => x.IsAddonSigned == false);

                if (firstNonSignedAddon != null)
                {
                    firstNonSignedAddon.IsFirstNonSignedAddon = true;
                }
            }
        }
    }
    
    #endregion

    /// <summary>
    /// Drives the refresh indicator; set by the pull-to-refresh command and by the thirty-minute
    /// reload, and cleared in their finally blocks.
    /// </summary>
    public bool IsRefreshingAgreements
    {
        get => _isRefreshingAgreements;
        set
        {
            if (_isRefreshingAgreements == value) return;
            _isRefreshingAgreements = value;
            OnPropertyChanged(nameof(IsRefreshingAgreements));
        }
    }
    
    /// <summary>
    /// Hides the base member. The star weight depends on platform and the local-net-area flag: iOS
    /// uses 14 or 20, other platforms 10 or 18, relative to the grid's other star columns.
    /// </summary>
    public new GridLength GridWidth
    {
        get
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                return SelectedSubscription.IsLocalNetArea
                    ? new GridLength(14, GridUnitType.Star)
                    : new GridLength(20, GridUnitType.Star);
            }
            else
            {
                return SelectedSubscription.IsLocalNetArea
                    ? new GridLength(10, GridUnitType.Star)
                    : new GridLength(18, GridUnitType.Star);
            }
        }
    }

    /// <summary>
    /// Hides the base member. The left margin is 0 or 22 on iOS and -16 or 16 elsewhere, the first
    /// value applying when the subscription is a local net area.
    /// </summary>
    public new Thickness LabelMargin
    {
        get
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                return SelectedSubscription.IsLocalNetArea
                    ? new Thickness(0, 0, 0, 0)
                    : new Thickness(22, 0, 0, 0);
            }
            else
            {
                return SelectedSubscription.IsLocalNetArea
                    ? new Thickness(-16, 0, 0, 0)
                    : new Thickness(16, 0, 0, 0);
            }
        }
    }
}
