/*
 * Drives a page that shows the user's current agreement and a list of offers that can replace it.
 * Shell navigation sets AgreementItem, Services and Callback through query parameters. OnAppearing
 * then builds CurrentAgreement and its information text from AgreementItem, and starts
 * LoadProposals. LoadProposals fetches offers for Services on the main thread and turns each offer
 * into a ProposalItemViewModel. Choosing an offer runs RenewAgreementCommand, which passes the
 * offer, CurrentAgreement and Callback on to the subscribe page. Both steps read state set
 * earlier, so the navigation properties must be set before OnAppearing runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models;
using ObveDex.Maui.Resources;
using Microsoft.Maui.ApplicationModel;
using ObveDex.Core.Models.Enums;
using Microsoft.Maui.Controls;

namespace ObveDex.Maui.ViewModels;

/// <summary>
/// Shell copies the navigation parameters with these keys into the matching properties. This
/// happens before the page appears, which is what OnAppearing relies on.
/// </summary>
[QueryProperty(nameof(AgreementItem), "agreementItem")]
[QueryProperty(nameof(Services), "services")]
[QueryProperty(nameof(Callback), "callback")]
public class AgreementProposalsViewModel: BaseViewModel
{
    /// <summary>
    /// Backing fields for the commands. Each getter creates its command on first access and returns
    /// the same instance afterwards.
    /// </summary>
    private ICommand moreInfoCommand;
    private ICommand renewAgreementCommand;
    private ICommand showMoreAgreementInfoCommand;
    private bool _isMoreAgreementInfoEnabled;
    private List<ServiceItem> _services;
    private string _currentAgreementInformation;
    private Action<SubscriptionItem> _callback;
    private AgreementItem _agreementItem;
    private ObservableCollection<ProposalItemViewModel> _proposalAgreements;
    private ObservableCollection<AddonItemViewModel> _addons;
    private AgreementItemViewModel _currentAgreement;

    /// <summary>
    /// Supplies the offers through GetOffersAsync. It is injected through the constructor.
    /// </summary>
    private readonly IOfferService _offerService;

    public Page ParentPage { get; set; }

    /// <summary>
    /// Only stores the offer service. All data comes later, from the query properties and from
    /// OnAppearing.
    /// </summary>
    public AgreementProposalsViewModel(IOfferService offerService) : base()
    {
        _offerService = offerService;
    }

    /// <summary>
    /// Rebuilds CurrentAgreement and CurrentAgreementInformation from AgreementItem each time the
    /// page appears, then reloads the offers. If AgreementItem is null, or one of its cost lists is
    /// null, the resulting exception goes to ShowExceptionDialog and no proposals are loaded.
    /// </summary>
    public override void OnAppearing()
    {
        try
        {
            base.OnAppearing();

            string variablePriceText = "";
            string variablyPriceUntilFormatted = "-";
            // Open-ended (further-more) agreements show a fixed text and the latest variable price
            // date. Fixed-term agreements show their end date instead and keep the date field as
            // "-".
            if (AgreementItem.IsFurtherMore)
            {
                variablePriceText = Strings.Unbound_Current_Agreement;

                // Formats the date as the month name followed by the four-digit year, in
                // parentheses. The month name is not lower-cased here, unlike in the proposal
                // list. Without a date the field stays "-".
                variablyPriceUntilFormatted = AgreementItem.LatestVariablePriceDate.HasValue ? $"({AgreementItem.LatestVariablePriceDate.Value.Date.GetMonthName()} {AgreementItem.LatestVariablePriceDate.Value.Date.ToString("yyyy")})" : "-";
            }
            else
            {
                // For example, an AgreementEnd on day 5 gives the expiration label, then "5", then
                // the lower-cased short month name followed by a period, then the second
                // information text.
                variablePriceText = $"{Strings.Agreement_Expiration_Date} {AgreementItem.AgreementEnd.Day} {AgreementItem.AgreementEnd.GetShortMonthName().ToLower()}. {Strings.Agreement_Information_Text_Two }";
            }

            CurrentAgreementInformation = variablePriceText;

            // Projects AgreementItem into the view model the page binds to. Each formatted price
            // gets a trailing space. Variable, monthly and comparison articles are mapped the same
            // way, into separate collections. Assigning it raises change notifications for the
            // accessibility texts as well.
            CurrentAgreement = new AgreementItemViewModel
            {
                Title = AgreementItem.Title,
                Description = AgreementItem.Descriptions,
                Id = AgreementItem.AgreementId,
                VariableCost = $"{AgreementItem.VariableVatCostTotalWithDiscountFormatted} ",
                VariableArticleUnit = AgreementItem.VariableCostEntity,
                MonthlyCost = $"{AgreementItem.MonthlyVatCostTotalWithDiscountFormatted} ",
                MonthlyArticleUnit = AgreementItem.MonthlyCostEntity,
                VariableCostArticles = new ObservableCollection<ArticleItemViewModel>(AgreementItem.VariableCosts.Select(article => new ArticleItemViewModel()
                {
                    Name = article.ArticleName,
                    IsDiscount = article.IsDiscount,
                    VatValue = $"{article.VatPriceFormatted} ",
                    Value = $"{article.PriceFormatted} ",
                    ArticleUnit = article.Entity,
                })),
                MonthlyCostArticles = new ObservableCollection<ArticleItemViewModel>(AgreementItem.MonthlyCosts.Select(article => new ArticleItemViewModel()
                {
                    Name = article.ArticleName,
                    IsDiscount = article.IsDiscount,
                    VatValue = $"{article.VatPriceFormatted} ",
                    Value = $"{article.PriceFormatted} ",
                    ArticleUnit = article.Entity,
                })),
                ComparePrices = new ObservableCollection<ArticleItemViewModel>(AgreementItem.ComparePrices.Select(article => new ArticleItemViewModel()
                {
                    Name = article.ArticleName,
                    IsDiscount = article.IsDiscount,
                    VatValue = $"{article.VatPriceFormatted} ",
                    Value = $"{article.PriceFormatted} ",
                    ArticleUnit = article.Entity,
                })),
                Period = AgreementItem.DisplayPeriod,
                IsFurtherMore = AgreementItem.IsFurtherMore,
                LatestVariablePriceDate = variablyPriceUntilFormatted

            };

            // Runs after CurrentAgreement is set, so a later RenewAgreementCommand can pass a
            // populated CurrentAgreement.
            LoadProposals();
        }
        catch (Exception ex)
        {
            ShowExceptionDialog(ex, true);
        }
    }

    /// <summary>
    /// Returns at once if IsBusy is already set. Otherwise it queues the actual load on the main
    /// thread, so updates to ProposalAgreements and IsBusy happen there.
    /// </summary>
    private void LoadProposals()
    {
        if (IsBusy) return;

        // A local async void function is used because BeginInvokeOnMainThread takes an Action. Its
        // exceptions are therefore caught here, not by the caller.
        async void actualLoadProposals()
        {
            
            // These counters count further-more and fixed offers separately as the list is walked.
            // The first of each kind can then be flagged. Example: for offers fixed, further-more,
            // fixed, further-more, only the first gets IsFirstFast and only the second gets
            // IsFirstFurtherMore.
            int furtherMoreCounter = 0;
            int fastCounter = 0;
            try
            {
                IsBusy = true;
                // Starts a fresh collection before the request, so offers from an earlier load are
                // gone even if this request fails.
                ProposalAgreements = new();

                // Offers are asked for with the electricity subscription type, for the services
                // given by navigation.
                var proposals = await ExecuteRequestWithTryCatch(() => _offerService.GetOffersAsync(Services, SubscrType.EL), true, false);

                foreach (OfferProductItem item in proposals)
                {
                    if (item.IsFurtherMore)
                    {
                        furtherMoreCounter++;
                    }
                    else
                    {
                        fastCounter++;
                    }

                    // Each offer becomes a proposal with its formatted prices, its article groups
                    // and its addons. Addons always start with IsAddonSigned false. The estimated
                    // monthly price joins the value and its unit with a space. The latest variable
                    // price date is set only for further-more offers that have one, as a
                    // lower-cased month name and year in parentheses; otherwise it is "-".
                    ProposalAgreements.Add(new ProposalItemViewModel
                    {
                        Title = item.FriendlyName,
                        IsFirstFurtherMore = item.IsFurtherMore && furtherMoreCounter == 1,
                        IsFirstFast = !item.IsFurtherMore && fastCounter == 1,
                        ProductLength = item.ProductLength,
                        StartDates = item.StartDates,
                        Description = item.ProductDescription,
                        ShowDescription = item.ShowProductDescription,
                        MonthlyCost = $"{item.MonthlyVatCostTotalWithDiscountFormatted} ",
                        MonthlyCostEntity = item.MonthlyCostEntity,
                        VariableCost = $"{item.VariableVatCostTotalWithDiscountFormatted} ",
                        VariableCostEntity = item.VariableCostEntity,
                        EstimatedMonthlyPrice = $"{item.EstimatedMonthlyVatCostTotalWithDiscountFormatted} {item.EstimatedMonthlyEntity}",
                        Articles = new ObservableCollection<ArticleItemViewModel>(item.Articles.Select(article => new ArticleItemViewModel()
                        {
                            Name = article.ArticleName,
                            IsDiscount = article.IsDiscount,
                            VatValue = $"{article.VatPriceFormatted} ",
                            Value = $"{article.PriceFormatted} ",
                            ArticleUnit = article.Entity,
                        })),
                        VariableCostArticles = new ObservableCollection<ArticleItemViewModel>(item.VariableCosts.Select(article => new ArticleItemViewModel()
                        {
                            Name = article.ArticleName,
                            IsDiscount = article.IsDiscount,
                            VatValue = $"{article.VatPriceFormatted} ",
                            Value = $"{article.PriceFormatted} ",
                            ArticleUnit = article.Entity,
                        })),
                        MonthlyCostArticles = new ObservableCollection<ArticleItemViewModel>(item.MonthlyCosts.Select(article => new ArticleItemViewModel()
                        {
                            Name = article.ArticleName,
                            IsDiscount = article.IsDiscount,
                            VatValue = $"{article.VatPriceFormatted} ",
                            Value = $"{article.PriceFormatted} ",
                            ArticleUnit = article.Entity,
                        })),
                        ComparePrices = new ObservableCollection<ArticleItemViewModel>(item.ComparePrices.Select(article => new ArticleItemViewModel()
                        {
                            Name = article.ArticleName,
                            IsDiscount = article.IsDiscount,
                            VatValue = $"{article.VatPriceFormatted} ",
                            Value = $"{article.PriceFormatted} ",
                            ArticleUnit = article.Entity,
                        })),
                        Addons = new ObservableCollection<AddonItemViewModel>(item.LinkedAddons.Select(addon => new AddonItemViewModel()
                        {
                            AddOnProduct = addon.AddonProduct,
                            AddOnProductFriendlyName = addon.AddOnProductFriendlyName,
                            AddOnProductId = addon.AddOnProductId,
                            AddOnProductName = addon.AddOnProductName,
                            IsAddonSigned = false,
                            Mandatory = addon.Mandatory,
                            Preselected = addon.Preselected,
                            DisplayPrice = addon.DisplayPrice,
                            DisplayUnit = addon.DisplayUnit,

                        })),
                        Period = item.DisplayPeriod,
                        PeriodLength = item.DisplayPeriodLength,
                        ProductId = item.ProductId,
                        ProductTypeId = item.ProductTypeId,
                        OfferId = item.OfferId,
                        StartDate = item.StartDate,
                        IsFurtherMore = item.IsFurtherMore,
                        LatestVariablePriceDate = item.IsFurtherMore && item.LatestVariablePriceDate.HasValue ? $"({item.LatestVariablePriceDate.Value.Date.GetMonthName().ToLower()} {item.LatestVariablePriceDate.Value.Date.ToString("yyyy")})" : "-"
                    });
                }
            }
            catch (Exception ex)
            {
                // A failure partway through the list leaves the offers added so far in
                // ProposalAgreements.
                ShowExceptionDialog(ex, true);

            }
            finally
            {
                // Cleared whether the load succeeded or failed, so a later LoadProposals is not
                // blocked.
                IsBusy = false;
            }
        }

        MainThread.BeginInvokeOnMainThread(actualLoadProposals);
    }
    /// <summary>
    /// Shows a fixed information alert. The command parameter is ignored.
    /// </summary>
    public ICommand MoreInfoCommand
    {
        get => moreInfoCommand ?? (moreInfoCommand = new Command((param) =>
        {
            ShowAlert(Strings.Agreement_More_Info_Message, Strings.Agreement_More_Info_Title, "OK");
        }));
    }

    /// <summary>
    /// Opens the subscribe page for the chosen proposal. Parameters of any other type do nothing.
    /// </summary>
    public ICommand RenewAgreementCommand
    {
        get => renewAgreementCommand ?? (renewAgreementCommand = new Command(async (param) =>
        {
            if (param is ProposalItemViewModel proposalItem)
            {
                // Stops a second tap from starting another navigation while the first GoToAsync is
                // still awaited.
                if (IsCommandExecuting)
                {
                    return;
                }

                IsCommandExecuting = true;

                try
                {
                    // These keys must match the query parameter names on AgreementSubscribePage.
                    // The callback is passed on unchanged, so that page can report the resulting
                    // SubscriptionItem.
                    Dictionary<string, object> navParam = new Dictionary<string, object>()
                    {
                        { "proposalItem", proposalItem},
                        { "currentAgreement", CurrentAgreement},
                        { "callback", Callback}

                    };
                    await Shell.Current.GoToAsync("AgreementSubscribePage", navParam);
                }
                finally
                {
                    // Reset in finally, so the command becomes usable again even if navigation
                    // throws.
                    IsCommandExecuting = false;
                }
            }
        }));
    }

    /// <summary>
    /// Flips IsMoreAgreementInfoEnabled between true and false on each execution.
    /// </summary>
    public ICommand ShowMoreAgreementInfoCommand
    {
        get => showMoreAgreementInfoCommand ?? (showMoreAgreementInfoCommand = new Command(() =>
        {
            if (!IsMoreAgreementInfoEnabled)
            {
                IsMoreAgreementInfoEnabled = true;
            }
            else
            {
                IsMoreAgreementInfoEnabled = false;
            }
        }));
    }

    /// <summary>
    /// Guard flag for RenewAgreementCommand. It can only be changed inside this class.
    /// </summary>
    private bool isCommandExecuting = false;
    public bool IsCommandExecuting
    {
        get => isCommandExecuting;
        private set
        {
            // Raises a notification only on a real change, so bindings are not refreshed on
            // repeated sets.
            if (isCommandExecuting == value) return;
            isCommandExecuting = value;
            OnPropertyChanged(nameof(IsCommandExecuting));
        }
    }
    public bool IsMoreAgreementInfoEnabled
    {
        get
        {
            return _isMoreAgreementInfoEnabled;
        }
        set
        {
            if (_isMoreAgreementInfoEnabled == value) return;
            _isMoreAgreementInfoEnabled = value;
            // Also raises a notification under the command's name, so bindings tied to
            // ShowMoreAgreementInfoCommand are refreshed when the flag changes.
            OnPropertyChanged(nameof(ShowMoreAgreementInfoCommand));
            OnPropertyChanged(nameof(IsMoreAgreementInfoEnabled));
        }
    }

    public List<ServiceItem> Services
    {
        get
        {
            return _services;
        }
        set
        {
            // List equality is by reference, so assigning a new list with the same items still
            // counts as a change.
            if (Equals(_services, value)) return;
            _services = value;
            OnPropertyChanged(nameof(Services));
            // Also notifies under the query key name as well as the property name.
            OnPropertyChanged("services");
        }
    }

    public string CurrentAgreementInformation
    {
        get
        {
            return _currentAgreementInformation;
        }
        set
        {
            // Ordinal comparison: only an exact character match skips the notification.
            if (string.Equals(_currentAgreementInformation, value, StringComparison.Ordinal)) return;
            _currentAgreementInformation = value;
            OnPropertyChanged(nameof(CurrentAgreementInformation));
        }
    }

    public Action<SubscriptionItem> Callback
    {
        get
        {
            return _callback;
        }
        set
        {
            // Delegate equality compares target and method, so reassigning the same handler does
            // not notify.
            if (Equals(_callback, value)) return;
            _callback = value;
            OnPropertyChanged(nameof(Callback));
            // Same double notification as Services, using the "callback" query key.
            OnPropertyChanged("callback");
        }
    }

    public AgreementItem AgreementItem
    {
        get
        {
            return _agreementItem;
        }
        set
        {
            if (Equals(_agreementItem, value)) return;
            _agreementItem = value;
            OnPropertyChanged(nameof(AgreementItem));
            // Same double notification, using the "agreementItem" query key.
            OnPropertyChanged("agreementItem");
        }
    }

    /// <summary>
    /// Replaced as a whole on each load. Items are then added one by one, which the
    /// ObservableCollection reports to the view.
    /// </summary>
    public ObservableCollection<ProposalItemViewModel> ProposalAgreements
    {
        get
        {
            return _proposalAgreements;
        }
        set
        {
            if (Equals(_proposalAgreements, value)) return;
            _proposalAgreements = value;
            OnPropertyChanged(nameof(ProposalAgreements));
        }
    }

    public ObservableCollection<AddonItemViewModel> Addons
    {
        get => _addons;
        set
        {
            if (Equals(_addons, value)) return;
            _addons = value;
            OnPropertyChanged(nameof(Addons));
        }
    }
    /// <summary>
    /// Spoken descriptions for accessibility, built from CurrentAgreement. They return an empty
    /// string until OnAppearing has set it. They have no setters, so they are refreshed only
    /// through the notifications raised in the CurrentAgreement setter.
    /// </summary>
    public string KilowattPriceAccessibiltiy
    {
        get
        {
            return _currentAgreement != null ? $"Kilowattimmepris {_currentAgreement.VariableCost} öre per kilowattimme" : string.Empty;
        }
    }

    public string MonthCostAccessibiltiy
    {
        get
        {
            return _currentAgreement != null ? $"Månadsavgift {_currentAgreement.MonthlyCost} kronor per månad" : string.Empty;
        }
    }

    public string MonthMomsAccessibiltiyText
    {
        get
        {
            return _currentAgreement != null ? $"Moms {_currentAgreement.MonthlyCost} kronor per månad" : string.Empty;
        }
    }

    /// <summary>
    /// Joins the title, the variable cost (which already ends with a space) and its unit.
    /// </summary>
    public string CurrentAgreementFoldedAccessibility
    {
        get
        {
            return _currentAgreement != null ? $"{_currentAgreement.Title} {_currentAgreement.VariableCost} {_currentAgreement.VariableArticleUnit}" : string.Empty;
        }
    }

    public AgreementItemViewModel CurrentAgreement
    {
        get
        {
            return _currentAgreement;
        }
        // Notifies the four accessibility texts before CurrentAgreement itself, since they are
        // derived from it.
        set
        {
            if (Equals(_currentAgreement, value)) return;
            _currentAgreement = value;
            OnPropertyChanged(nameof(KilowattPriceAccessibiltiy));
            OnPropertyChanged(nameof(MonthCostAccessibiltiy));
            OnPropertyChanged(nameof(MonthMomsAccessibiltiyText));
            OnPropertyChanged(nameof(CurrentAgreementFoldedAccessibility));
            OnPropertyChanged(nameof(CurrentAgreement));

        }
    }
}
