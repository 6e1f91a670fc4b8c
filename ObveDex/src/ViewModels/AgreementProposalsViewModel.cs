/*
 * Backs a page that shows the user's current agreement next to renewal offers fetched for a list
 * of services. The constructor turns an AgreementItem into an expiry or unbound notice and an
 * AgreementItemViewModel with formatted cost lines, stores the services, and resolves
 * IOfferService from the container. Each time the page appears, LoadProposals fetches offers for
 * those services on the main thread and maps each into a ProposalItemViewModel. Choosing a
 * proposal through RenewAgreementCommand pushes a subscribe page that receives that proposal, the
 * current agreement and the constructor's callback. Property setters return early when the new
 * value equals the stored one, so change notifications are raised only on a real change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Microsoft.AppCenter.Analytics;
using ObveDex.Core.Extensions;
using ObveDex.Core.Handlers;
using ObveDex.Core.Handlers.Avatar;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models;
using ObveDex.Core.Models.AppItems;
using ObveDex.Resources;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ObveDex.ViewModels
{
    /// <summary>
    /// Holds display state only; prices arrive as preformatted strings, and this class joins them
    /// with their unit text rather than calculating anything.
    /// </summary>
    public class AgreementProposalsViewModel : BaseViewModel
    {
        private ICommand moreInfoCommand;
        private ICommand renewAgreementCommand;
        private List<ServiceItem> services;
        private string currentAgreementInformation;
        /// <summary>
        /// Never invoked in this class; it is only stored and handed on to
        /// AgreementSubscribeViewModel when a proposal is chosen.
        /// </summary>
        private Action<SubscriptionItem> callback;
        private ObservableCollection<ProposalItemViewModel> proposalAgreements;
        private ObservableCollection<AddonItemViewModel> addons;
        private AgreementItemViewModel currentAgreement;
        /// <summary>
        /// Resolved once in the constructor and used by every LoadProposals call.
        /// </summary>
        private readonly IOfferService offerService;
        private SubscriptionsViewModel subscriptionsViewModel;
        
        /// <summary>
        /// agreementItem and its VariableCosts, MonthlyCosts and ComparePrices collections must be
        /// non-null, because the constructor reads them directly and LINQ Select throws
        /// ArgumentNullException on a null source.
        /// </summary>
        public AgreementProposalsViewModel(AgreementItem agreementItem, List<ServiceItem> services, Action<SubscriptionItem> callback)
        {
            Callback = callback;

            var currentAgreementInformationText = "";
            // An agreement length of zero months takes the unbound branch, so no expiry date is
            // shown.
            if (agreementItem.AgrLengthMonth == 0)
            {
                currentAgreementInformationText = Strings.Unbound_Current_Agreement;
            }
            else
            {
                // Builds "{expiry label} {day} {month}. {second text}" with the short month name
                // lowercased under the current culture; an agreement ending on the 5th gives
                // "<label> 5 <month>. <text>".
                currentAgreementInformationText = string.Format("{0} {1} {2}. {3}", Strings.Agreement_Expiration_Date, agreementItem.AgreementEnd.Day, agreementItem.AgreementEnd.GetShortMonthName().ToLower(), Strings.Agreement_Information_Text_Two);
            }

            CurrentAgreementInformation = currentAgreementInformationText;
            SubscriptionsViewModel = new SubscriptionsViewModel(false);

            // Each cost string is the formatted amount, a space, then its unit, so an amount "120"
            // with unit "X" becomes "120 X". Every article maps the same way: VatValue comes from
            // VatPriceFormatted, Value from PriceFormatted, and both get the article's unit
            // appended. Each ObservableCollection copies the Select results when it is built, so
            // later changes to agreementItem are not reflected.
            CurrentAgreement = new AgreementItemViewModel
            {
                Id = agreementItem.AgreementId,
                VariableCost = agreementItem.VariableVatCostTotalWithDiscountFormatted + " " + agreementItem.VariableCostEntity,
                MonthlyCost = agreementItem.MonthlyVatCostTotalWithDiscountFormatted + " " + agreementItem.MonthlyCostEntity,
                VariableCostArticles = new ObservableCollection<ArticleItemViewModel>
                (
                    agreementItem.VariableCosts.Select
                    (
                        article => new ArticleItemViewModel
                        {
                            Name = article.ArticleName, 
                            IsDiscount = article.IsDiscount,
                            VatValue = article.VatPriceFormatted + " " + article.Entity,
                            Value = article.PriceFormatted + " " + article.Entity
                        }
                    )
                ),
                MonthlyCostArticles = new ObservableCollection<ArticleItemViewModel>
                (
                    agreementItem.MonthlyCosts.Select
                    (
                        article => new ArticleItemViewModel
                        {
                            Name = article.ArticleName,
                            IsDiscount = article.IsDiscount,
                            VatValue = article.VatPriceFormatted + " " + article.Entity,
                            Value = article.PriceFormatted + " " + article.Entity
                        }
                    )
                ),
                ComparePrices = new ObservableCollection<ArticleItemViewModel>
                (
                    agreementItem.ComparePrices.Select
                    (
                        article => new ArticleItemViewModel
                        {
                            Name = article.ArticleName,
                            IsDiscount = article.IsDiscount,
                            VatValue = article.VatPriceFormatted + " " + article.Entity,
                            Value = article.PriceFormatted + " " + article.Entity
                        }
                    )
                ),
                Period = agreementItem.DisplayPeriod
            };

            // Services is the input that LoadProposals passes to GetOffersAsync. It is set through
            // the property, so a change notification is raised during construction.
            this.Services = services;
            // The container must be able to supply an IOfferService before this view model is
            // created.
            offerService = ComponentContainer.Current.Resolve<IOfferService>();
        }

        /// <summary>
        /// Runs on every appearance, so proposals are fetched again each time the page returns to
        /// view, for example after navigating back from the subscribe page.
        /// </summary>
        public override void Appearing()
        {
            base.Appearing();

            LoadProposals();
        }

        private void LoadProposals()
        {
            // Skips the call while a load started earlier is still marked busy.
            if (IsBusy)
                return;

            // LoadProposals returns at once; the fetch and all collection updates run in a
            // callback dispatched to the UI thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    IsBusy = true;
                    // Replacing the collection before the fetch clears the old proposals from the
                    // view. Items are then added one at a time, each raising CollectionChanged, so
                    // after a failure the list can be empty or partly filled.
                    ProposalAgreements = new ObservableCollection<ProposalItemViewModel>();

                    // Any exception thrown by the service or by the mapping, including iterating a
                    // null result, is caught below.
                    var offers = await offerService.GetOffersAsync(Services);
                    foreach (var offer in offers)
                    {
                        // Uses the same amount-plus-unit formatting as the constructor for the
                        // three cost totals and the four article lists. Linked add-ons are copied
                        // field by field into AddonItemViewModel without formatting.
                        ProposalAgreements.Add(new ProposalItemViewModel()
                        {
                            Title = offer.FriendlyName,
                            ProductLength = offer.ProductLength,
                            StartDates = offer.StartDates,
                            Description = offer.ProductDescription,
                            MonthlyCost = offer.MonthlyVatCostTotalWithDiscountFormatted + " " + offer.MonthlyCostEntity,
                            VariableCost = offer.VariableVatCostTotalWithDiscountFormatted + " " + offer.VariableCostEntity,
                            EstimatedMonthlyPrice = offer.EstimatedMonthlyVatCostTotalWithDiscountFormatted + " " + offer.EstimatedMonthlyEntity,
                            Articles = new ObservableCollection<ArticleItemViewModel>
                            (
                                offer.Articles.Select
                                (
                                    article => new ArticleItemViewModel
                                    {
                                        Name = article.ArticleName,
                                        IsDiscount = article.IsDiscount,
                                        VatValue = article.VatPriceFormatted + " " + article.Entity,
                                        Value = article.PriceFormatted + " " + article.Entity
                                    }
                                )
                            ),
                            VariableCostArticles = new ObservableCollection<ArticleItemViewModel>
                            (
                                offer.VariableCosts.Select
                                (
                                    article => new ArticleItemViewModel
                                    {
                                        Name = article.ArticleName, 
                                        IsDiscount = article.IsDiscount,
                                        VatValue = article.VatPriceFormatted + " " + article.Entity,
                                        Value = article.PriceFormatted + " " + article.Entity
                                    }
                                )
                            ),
                            MonthlyCostArticles = new ObservableCollection<ArticleItemViewModel>
                            (
                                offer.MonthlyCosts.Select
                                (
                                    article => new ArticleItemViewModel
                                    {
                                        Name = article.ArticleName,
                                        IsDiscount = article.IsDiscount,
                                        VatValue = article.VatPriceFormatted + " " + article.Entity,
                                        Value = article.PriceFormatted + " " + article.Entity
                                    }
                                )
                            ),
                            ComparePrices = new ObservableCollection<ArticleItemViewModel>
                            (
                                offer.ComparePrices.Select
                                (
                                    article => new ArticleItemViewModel
                                    {
                                        Name = article.ArticleName,
                                        IsDiscount = article.IsDiscount,
                                        VatValue = article.VatPriceFormatted + " " + article.Entity,
                                        Value = article.PriceFormatted + " " + article.Entity
                                    }
                                )
                            ),
                            Addons = new ObservableCollection<AddonItemViewModel>
                            (
                                offer.LinkedAddons.Select
                                (
                                    addon => new AddonItemViewModel
                                    {
                                        AddonProduct = addon.AddonProduct,
                                        AddOnProductFriendlyName = addon.AddOnProductFriendlyName,
                                        AddOnProductId = addon.AddOnProductId,
                                        AddOnProductName = addon.AddOnProductName,
                                        Mandatory = addon.Mandatory,
                                        Preselected = addon.Preselected,
                                        DisplayPrice = addon.DisplayPrice
                                    }
                                )
                            ),
                            Period = offer.DisplayPeriod,
                            PeriodLength = offer.DisplayPeriodLength,
                            ProductId = offer.ProductId,
                            OfferId = offer.OfferId,
                            StartDate = offer.StartDate
                        });
                    }

                }
                catch (Exception exception)
                {
                    // Reports the failure through the base dialog. Proposals added before the
                    // error stay in the list.
                    ShowExceptionDialog(exception, true, true);
                }
                finally
                {
                    // Clears the busy flag even after a failure, so a later appearance can load
                    // again.
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// Created on first access and cached in the field; the command parameter is ignored and
        /// only a static alert is shown.
        /// </summary>
        public ICommand MoreInfoCommand => moreInfoCommand ?? (moreInfoCommand = new Command((param) =>
        {
            ShowAlert(Strings.Agreement_More_Info_Message, 
                        Strings.Agreement_More_Info_Title, 
                        "Ok");
        }));

        /// <summary>
        /// Created on first access and cached. A parameter that is not a ProposalItemViewModel,
        /// including null, does nothing.
        /// </summary>
        public ICommand RenewAgreementCommand => renewAgreementCommand ?? (renewAgreementCommand = new Command(async (param) =>
        {
            if (!(param is ProposalItemViewModel proposalItem))
                return;

            // The new page's view model receives this page's CurrentAgreement and Callback, so the
            // renewal flow reports back through the callback supplied to this constructor.
            await Navigation.PushAsync(ViewContainer.Current.CreatePage(new AgreementSubscribeViewModel(proposalItem, CurrentAgreement, Callback)));
        }));

        public List<ServiceItem> Services
        {
            get => services;
            // List<T> uses reference equality, so assigning the same instance raises nothing,
            // while a different list with identical items still notifies.
            set { if (Equals(Services, value)) return; services = value; OnPropertyChanged(); }
        }

        public string CurrentAgreementInformation
        {
            get => currentAgreementInformation;
            // Compares ordinally, so a change that only differs in letter case still raises a
            // notification.
            set { if (string.Equals(currentAgreementInformation, value, StringComparison.Ordinal)) return; currentAgreementInformation = value; OnPropertyChanged(); }
        }

        public Action<SubscriptionItem> Callback
        {
            get => callback;
            // Delegate equality compares target and method, so assigning an equivalent delegate
            // does not notify.
            set { if (Equals(Callback, value)) return; callback = value; OnPropertyChanged(); }
        }

        public ObservableCollection<ProposalItemViewModel> ProposalAgreements
        {
            get => proposalAgreements;
            // LoadProposals assigns a new instance on every load, so this always notifies there.
            set { if (Equals(ProposalAgreements, value)) return; proposalAgreements = value; OnPropertyChanged(); }
        }

        public ObservableCollection<AddonItemViewModel> Addons
        {
            get => addons;
            set { if (Equals(Addons, value)) return; addons = value; OnPropertyChanged(); }
        }

        public AgreementItemViewModel CurrentAgreement
        {
            get => currentAgreement;
            set { if (Equals(currentAgreement, value)) return; currentAgreement = value; OnPropertyChanged(); }
        }

        public SubscriptionsViewModel SubscriptionsViewModel
        {
            get => subscriptionsViewModel;
            // The constructor creates this with a false argument; nothing else in this class reads
            // or replaces it.
            set { if (Equals(subscriptionsViewModel, value)) return; subscriptionsViewModel = value; OnPropertyChanged(); }
        }
    }
}
