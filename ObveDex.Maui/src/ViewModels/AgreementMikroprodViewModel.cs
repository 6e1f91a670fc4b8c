/*
 * Backs a screen that shows the customer's self-production agreement. Shell navigation fills
 * AgreementItem, Services and Callback from query parameters; OnAppearing then calls
 * LoadProposals, which fetches Mikroprod offers for those Services on the main thread and builds
 * item view models from the first offer. The renew command forwards the loaded Offers,
 * CurrentMikroprodAgreement and Callback to the subscribe page, so it passes nulls if run before
 * loading completes. The contact and renew commands share IsCommandExecuting, so while either is
 * running, both ignore new invocations.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Interfaces.Services;

namespace ObveDex.Maui.ViewModels;

/// <summary>
/// The query keys are matched to these property names when Shell navigates here, so AgreementItem
/// must be supplied before LoadProposals reads AgreementItem.AgreementId.
/// </summary>
[QueryProperty(nameof(AgreementItem), "agreementItem")]
[QueryProperty(nameof(Services), "services")]
 [QueryProperty(nameof(Callback), "callback")]
public class AgreementMikroprodViewModel : BaseViewModel
{

    #region Properties
    
    /// <summary>
    /// Replaced with a fresh collection on every load, so repeated appearances do not pile up
    /// entries.
    /// </summary>
    private ObservableCollection<MikroprodItemViewModel> _mikroprodAgreements;
    public ObservableCollection<MikroprodItemViewModel> MikroprodAgreements
    {
        get { return _mikroprodAgreements; }
        set
        {
            if (Equals(_mikroprodAgreements, value)) return;
            _mikroprodAgreements = value;
            OnPropertyChanged(nameof(MikroprodAgreements));
        }
    }

    private List<ServiceItem> _services;
    public List<ServiceItem> Services
    {
        get { return _services; }
        set
        {
            if (Equals(_services, value)) return;
            _services = value;
            OnPropertyChanged(nameof(Services));
            // Raises a second change notification under the query-parameter key as well as the
            // property name.
            OnPropertyChanged("services");
        }
    }
    
    private List<OfferProductItem> _offers;
    public List<OfferProductItem> Offers
    {
        get { return _offers; }
        set
        {
            if (Equals(_offers, value)) return;
            _offers = value;
            OnPropertyChanged(nameof(Offers));
        }
    }

    /// <summary>
    /// Not invoked here; it is only handed on to the subscribe page during renewal.
    /// </summary>
    private Action<SubscriptionItem> _callback;
    public Action<SubscriptionItem> Callback
    {
        get { return _callback; }
        set
        {
            if (Equals(_callback, value)) return;
            _callback = value;
            OnPropertyChanged(nameof(Callback));
            OnPropertyChanged("callback");
        }
    }
    
    private AgreementItem _agreementItem;
    public AgreementItem AgreementItem
    {
        get { return _agreementItem; }
        set
        {
            if (Equals(_agreementItem, value)) return;
            _agreementItem = value;
            OnPropertyChanged(nameof(AgreementItem));
            OnPropertyChanged("agreementItem");
        }
    }
    
    

    private string _compensationPrice;
    public string CompensationPrice
    {
        get
        {
            return _compensationPrice;
        }

        set
        {
            // Ordinal comparison means a change in letter case still counts as a new value and
            // notifies.
            if (string.Equals(_compensationPrice, value, StringComparison.Ordinal))
                return;
            _compensationPrice = value;
            OnPropertyChanged(nameof(CompensationPrice));
        }
    }
    
    #endregion
    #region Commands

    private ICommand contactCustomerServiceCommand;
    /// <summary>
    /// Created lazily on first access and then reused, so bindings always see the same command
    /// instance.
    /// </summary>
    public ICommand ContactCustomerServiceCommand =>
        contactCustomerServiceCommand ?? (contactCustomerServiceCommand = new Command(async () =>
        {
            // Ignores taps while any guarded command is running; the finally block clears the flag
            // even if the browser fails to open.
            if (IsCommandExecuting)
                return;
            
            IsCommandExecuting = true;
            try
            {
                await Browser.OpenAsync("https://www.energy-company.example/kundservice/kontakt/", BrowserLaunchMode.SystemPreferred);
            }
            finally
            {
                IsCommandExecuting = false;
            }
        }));
    
    private ICommand showMoreAgreementInfoCommand;
    public ICommand ShowMoreAgreementInfoCommand =>
        showMoreAgreementInfoCommand ?? (showMoreAgreementInfoCommand = new Command(() =>
        {
            // Toggles the flag: false becomes true, and true becomes false.
            if (IsMoreAgreementInfoEnabled == false)
            {
                IsMoreAgreementInfoEnabled = true;
                return;
            }

            IsMoreAgreementInfoEnabled = false;
        }));
    
    private ICommand renewAgreementCommand;
    public ICommand RenewAgreementCommand =>
        renewAgreementCommand ?? (renewAgreementCommand = new Command<object>(async param =>
        {
            // The command parameter must be this view model itself; any other parameter, including
            // null, makes the command do nothing.
            if (param is not AgreementMikroprodViewModel proposalMikroItem) return;
            if (IsCommandExecuting ){
                return;
            }
            IsCommandExecuting = true;
            try
            {
                // Sent as Shell navigation parameters under these string keys; the proposal entry
                // is this same view model, passed from the command parameter.
                var navParam = new Dictionary<string, object>
                {
                    { "offers", Offers },
                    {"currentMikroprodAgreement", CurrentMikroprodAgreement},
                    {"callback", Callback},
                    {"proposalMikroItem", proposalMikroItem }
                };
                await Shell.Current.GoToAsync($"{nameof(AgreementMikroSubscribePage)}", navParam);
            }
            finally
            {
                IsCommandExecuting = false;
            }

            
        }));
    #endregion
    
    
    #region Properties
    #region CommandExecuting
    /// <summary>
    /// Shared by the contact and renew commands; the setter is private, so only those commands
    /// change it.
    /// </summary>
    private bool _isCommandExecuting = false;
    public bool IsCommandExecuting
    {
        get => _isCommandExecuting;
        private set  {
            if (_isCommandExecuting == value) return;
            _isCommandExecuting = value;
            OnPropertyChanged(nameof(IsCommandExecuting));
        }
    }
    #endregion

    #endregion
    
        
    private bool _isMoreAgreementInfoEnabled;
    
    public bool IsMoreAgreementInfoEnabled
    {
        get { return _isMoreAgreementInfoEnabled; }
        set
        {
            if (_isMoreAgreementInfoEnabled == value) return;
            _isMoreAgreementInfoEnabled = value;
            // Also notifies for ShowMoreAgreementInfoCommand, so bindings on that command are
            // re-evaluated when the flag flips.
            OnPropertyChanged(nameof(ShowMoreAgreementInfoCommand));
            OnPropertyChanged(nameof(IsMoreAgreementInfoEnabled));
        }
    }
    
    /// <summary>
    /// Set only by LoadProposals, from the first returned offer; it stays null until an offer has
    /// loaded.
    /// </summary>
    private MikroprodItemViewModel _currentMikroprodAgreement;
    public MikroprodItemViewModel CurrentMikroprodAgreement
    {
        get { return _currentMikroprodAgreement; }
        set
        {
            if (Equals(_currentMikroprodAgreement, value)) return;
            _currentMikroprodAgreement = value;
            OnPropertyChanged(nameof(CurrentMikroprodAgreement));
        }
    }
    #region Lifecycle
    public override void OnAppearing()
    {
        try
        {
            // LoadProposals returns as soon as its work is queued on the main thread, so this
            // catch covers only the synchronous part; failures during the fetch are handled inside
            // LoadProposals.
            LoadProposals();
            base.OnAppearing();
        }
        catch (Exception e)
        {
            ShowExceptionDialog(e, true);
        }
    }
    #endregion
    
    #region Constructor
    
    private readonly IOfferService _offerService;
    
    /// <summary>
    /// The offer service is injected and is the only source of offer data for this screen.
    /// </summary>
    public AgreementMikroprodViewModel(IOfferService offerService)
    {
        _offerService = offerService;
    }
    
    #endregion
    
    
    private void LoadProposals()
    {
        // Skips the load while a load is still running. IsBusy is set only inside the queued work,
        // not at this check.
        if (IsBusy)
        { 
            return;
        } 
        
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            try
            {
                IsBusy = true;
                // Cleared before the request, so the list shows nothing while the fetch runs and
                // does not keep entries from an earlier load.
                MikroprodAgreements = new ObservableCollection<MikroprodItemViewModel>();
                Offers = await ExecuteRequestWithTryCatch(async () => await _offerService.GetOffersAsync(Services, Core.Models.Enums.SubscrType.PROD), true, false);
                // Only the first offer is used. For example, with three offers returned, a single
                // agreement item is built.
                foreach (var offer in Offers.Take(1))
                {
                    // The list entry and CurrentMikroprodAgreement are built as two separate
                    // objects with the same values, so a change to one is not seen through the
                    // other. Id comes from the navigated AgreementItem, not from the offer.
                    MikroprodAgreements.Add(new MikroprodItemViewModel()
                    {
                        ProductDescription = offer.ProductDescription,
                        DisplayPeriod = offer.DisplayPeriod,
                        StartDate = offer.StartDate,
                        StartDates = offer.StartDates,
                        ProductLength = offer.ProductLength,
                        OfferId = offer.OfferId,
                        FriendlyName = offer.FriendlyName,
                        Id = AgreementItem.AgreementId,
                        ProductTypeId = offer.ProductTypeId,
                        ProductId = offer.ProductId,
                        Articles = new ObservableCollection<MikroprodArticleItemViewModel>(offer.Articles.Select(article =>
                            new MikroprodArticleItemViewModel()
                            {
                                Entity = article.Entity,
                                PriceFormatted = article.PriceFormatted,
                                ArticleName = article.ArticleName,
                                IsDiscount = article.IsDiscount
                            }))
                    });
                    
                    
                    CurrentMikroprodAgreement = new MikroprodItemViewModel()
                    {
                        ProductDescription = offer.ProductDescription,
                        DisplayPeriod = offer.DisplayPeriod,
                        StartDate = offer.StartDate,
                        StartDates = offer.StartDates,
                        ProductLength = offer.ProductLength,
                        OfferId = offer.OfferId,
                        FriendlyName = offer.FriendlyName,
                        Id = AgreementItem.AgreementId,
                        ProductTypeId = offer.ProductTypeId,
                        ProductId = offer.ProductId,
                        Articles = new ObservableCollection<MikroprodArticleItemViewModel>(offer.Articles.Select(article =>
                            new MikroprodArticleItemViewModel()
                            {
                                Entity = article.Entity,
                                PriceFormatted = article.PriceFormatted,
                                ArticleName = article.ArticleName,
                                IsDiscount = article.IsDiscount
                            }))
                    };
                }

                // Copies the current agreement's product description into CompensationPrice. This
                // runs once the loop has finished.
                CompensationPrice = CurrentMikroprodAgreement?.ProductDescription;
            }
            catch (Exception ex)
            {
                // Any failure while fetching or building the items is shown in a dialog, and the
                // finally block still clears IsBusy so a later appearance can load again.
                ShowExceptionDialog(ex, true);
            }
            finally
            {
                IsBusy = false;
            }
            
        });
    }
}
