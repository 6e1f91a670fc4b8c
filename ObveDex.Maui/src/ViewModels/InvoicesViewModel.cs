/*
 * Backs an invoices screen: it reads the current subscription, fetches its invoices by service
 * list or, for an inactive subscription, by address, and wraps each one in an
 * InvoiceItemViewModel. LoadData fills Invoices and splits out paid and transferred invoices. It
 * also keeps only the last new, partly paid and expired invoice, then turns on at most one Show
 * flag, in the order expired, partly paid, new. Loading starts on initialize, each time
 * OnThirtyMinutesPassed runs, on a subscription change and from the refresh command. Selecting an
 * invoice that has a PDF checks storage permission where needed and then asks the invoice service
 * for the PDF. IsBusy is set both while loading and while a PDF is requested, and a tap on an
 * invoice while it is set does nothing.
 */
using System.ComponentModel;
using System.Windows.Input;
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Maui.Views;
using MvvmHelpers;
using ObveDex.Core;
using ObveDex.Core.Exceptions;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Enums;
using ObveDex.Maui.Controls.CustomPopups;
using ObveDex.Maui.Helpers;

namespace ObveDex.Maui.ViewModels;

public class InvoicesViewModel : BaseViewModel, INotifyPropertyChanged
{
    /// <summary>
    /// Command instances are created lazily on first access by the ??= in each command property and
    /// then reused.
    /// </summary>
    ICommand? openEventsCommand;
    ICommand? invoiceSelectedCommand;
    ICommand? refreshInvoicesCommand;
    /// <summary>
    /// Holds a selection only during the setter; the setter clears it again after handling so a
    /// later tap on the same item still registers.
    /// </summary>
    private InvoiceItemViewModel _selectedInvoiceItem;
    private List<ServiceItem> _services;
    private bool _isRefreshingInvoices;
    public ObservableRangeCollection<InvoiceItemViewModel> Invoices { get; } = new();
    public ObservableRangeCollection<InvoiceItemViewModel> NewInvoices { get; } = new();
    public ObservableRangeCollection<InvoiceItemViewModel> ExpiredInvoices { get; } = new();
    public ObservableRangeCollection<InvoiceItemViewModel> PartlyPaidInvoices { get; } = new();
    public ObservableRangeCollection<InvoiceItemViewModel> PaidInvoices { get; } = new();
    private bool _showPartlyPaidInvoice;
    private bool _showNewInvoice;
    private bool _showExpiredInvoice;
    private bool _noInvoices;
    /// <summary>
    /// Guards OpenEventsCommand so repeated taps during navigation are ignored.
    /// </summary>
    private bool _isCommandExecuting;
    private readonly IInvoiceService _invoiceService;

    public InvoicesViewModel()
    {
        // The invoice service is resolved once here and used for every invoice and PDF request.
        _invoiceService = DependencyResolver.Resolve<IInvoiceService>();
        // Every later subscription switch reloads invoices through the handler below.
        SubscriptionService.CurrentSubscriptionChanged += SubscriptionService_CurrentSubscriptionChanged;
    }

    public override void OnAppearing()
    {
        base.OnAppearing();
    }

    /// <summary>
    /// Because this override is async void, no caller can observe its exceptions, so any failure is
    /// shown in a dialog here.
    /// </summary>
    protected override async void OnThirtyMinutesPassed()
    {
        try
        {
            base.OnThirtyMinutesPassed();
            await CheckSubscriptionAndLoadData();
        }
        catch (Exception ex)
        {
            ShowExceptionDialog(ex);
        }
    }
    
    public override async void OnInitialize()
    {
        try
        {
            base.OnInitialize();
            // LoadData also sets and clears IsBusy, so busy is already false by the time this
            // finally runs after a load.
            IsBusy = true;
            await CheckSubscriptionAndLoadData();
        }
        catch (Exception ex)
        {
            ShowExceptionDialog(ex);
        }
        finally
        {
            IsBusy = false;
        }
    }

    private async Task SubscriptionService_CurrentSubscriptionChanged(object? sender, SubscriptionItem e)
    {
        try
        {
            var sub = SubscriptionService.CurrentSubscription;
            // With the empty subscription nothing is loaded and the current lists stay as they
            // are.
            if (sub == ObveDex.Core.Services.SubscriptionService.EmptySubscription)
            {
                return;
            }
            
            Services = sub.Services;
            
            TriggerUpdateOfSubscriptionRelatedProperties();

            // Passing false suppresses the connection alert for loads triggered by a subscription
            // switch.
            await CheckSubscriptionAndLoadData(false);
            await SetUnseenEventsCounter();
        }
        catch (Exception ex)
        {
            ShowExceptionDialog(ex);
        }
    }

    /// <summary>
    /// Always asks for a cache refresh; showConnectionAlert is passed through to the request
    /// wrapper.
    /// </summary>
    private async Task CheckSubscriptionAndLoadData(bool showConnectionAlert = true)
    {
        var sub = SubscriptionService.CurrentSubscription;
        if (sub == ObveDex.Core.Services.SubscriptionService.EmptySubscription)
        {
            return;
        }
        
        Services = sub.Services;

        await LoadData(sub, true, showConnectionAlert);
    }
    
    public ICommand OpenEventsCommand =>
        openEventsCommand ??= new Command(async () =>
        {
            // Second taps while the first navigation is still running return here.
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;
            try
            {
                // Navigation to the "Events" route is forced onto the main thread.
                await MainThread.InvokeOnMainThreadAsync(async () => await Shell.Current.GoToAsync("Events"));
            }
            finally
            {
                IsCommandExecuting = false;
            }
        });

    public ICommand InvoiceSelectedCommand =>
        invoiceSelectedCommand ??= new Command<object>((param => {
            // Parameters that are not invoice rows, and invoices without a PDF, are ignored
            // silently.
            if (param is not InvoiceItemViewModel invoiceItem) return;
			
            if (!invoiceItem.HasPDF) return;
			
            InvoiceSelected(invoiceItem.InvoiceNr);
        }));

    public ICommand RefreshInvoicesCommand =>
        refreshInvoicesCommand ??= new Command<object>(async (param) =>
        {
            // Errors are only printed here, with no dialog; the finally resets the refreshing flag
            // even on failure.
            try
            {
                IsRefreshingInvoices = true;
					
                await LoadData(SubscriptionService.CurrentSubscription, true);
            }
            catch (Exception ex)
            {
                ex.Print();
            }
            finally
            {
                IsRefreshingInvoices = false;
            }
        });

    /// <summary>
    /// Loads invoices for a subscription and rebuilds all five collections and the Show flags;
    /// exceptions are printed and logged here and not rethrown, so callers continue normally.
    /// </summary>
    public async Task LoadData(SubscriptionItem subscriptionItem, bool requestForCacheRefresh = false, bool showConnectionAlert = true)
    {
        try
        {
            IsBusy = true;
            
            // Inactive subscriptions are queried by their address, active ones by their list of
            // services.
            var invoices = subscriptionItem.IsInactiveSubscription ? 
                await LoadInvoicesAsync(subscriptionItem.SubscriptionAddress, requestForCacheRefresh, showConnectionAlert) : 
                await LoadInvoicesAsync(subscriptionItem.Services, requestForCacheRefresh, showConnectionAlert);

            // When a refreshed request yields null, a second request is made without cache refresh
            // and without an alert, so an earlier result can still be shown.
            if (invoices == null && requestForCacheRefresh)
            {
                invoices = subscriptionItem.IsInactiveSubscription ?
                    await LoadInvoicesAsync(subscriptionItem.SubscriptionAddress, false, false) :
                    await LoadInvoicesAsync(subscriptionItem.Services, false, false);
            }
                        
            // Example: statuses in order [Paid, New, Transferred, New, Expired] give two paid
            // entries, the second New only (TakeLast keeps the last match in list order) and the
            // one Expired.
            var paidInvoices = invoices?.Where(x => x.Status == InvoiceStatus.Paid || x.Status == InvoiceStatus.Transferred);
            var newInvoices = invoices?.Where(x => x.Status == InvoiceStatus.New).TakeLast(1);
            var partlyPaidInvoices = invoices?.Where(x => x.Status == InvoiceStatus.PartlyPaid).TakeLast(1);
            var expiredInvoices = invoices?.Where(x => x.Status == InvoiceStatus.Expired).TakeLast(1);
            
            
            // A null result empties each list instead of keeping stale invoices.
            if (invoices == null)
            {
                Invoices.Clear();
            }
            else
            {
                Invoices.ReplaceRange(invoices);
            }

            if (newInvoices == null)
            {
                NewInvoices.Clear();
            }
            else
            {
                NewInvoices.ReplaceRange(newInvoices);
            }
            
            if (expiredInvoices == null)
            {
                ExpiredInvoices.Clear();
            }
            else
            {
                ExpiredInvoices.ReplaceRange(expiredInvoices);
            }
            
            if (partlyPaidInvoices == null)
            {
                PartlyPaidInvoices.Clear();
            }
            else
            {
                PartlyPaidInvoices.ReplaceRange(partlyPaidInvoices);
            }
            
            if (paidInvoices == null)
            {
                PaidInvoices.Clear();
            }
            else
            {
                PaidInvoices.ReplaceRange(paidInvoices);
            }       

            // Change notifications for the collection properties are raised explicitly after all
            // five lists are replaced.
            OnPropertyChanged(nameof(Invoices));
            OnPropertyChanged(nameof(NewInvoices));
            OnPropertyChanged(nameof(ExpiredInvoices));
            OnPropertyChanged(nameof(PartlyPaidInvoices));
            OnPropertyChanged(nameof(PaidInvoices));

            // Priority is expired over partly paid over new; in the example above only
            // ShowExpiredInvoice becomes true.
            if (ExpiredInvoices.Count > 0)
            {
                ShowExpiredInvoice = true;
                ShowNewInvoice = false;
                ShowPartlyPaidInvoice = false;
            }
            else if (PartlyPaidInvoices.Count > 0)
            {
                ShowExpiredInvoice = false;
                ShowNewInvoice = false;
                ShowPartlyPaidInvoice = true;
            }
            else if(NewInvoices.Count > 0)
            {
                ShowExpiredInvoice = false;
                ShowNewInvoice = true;
                ShowPartlyPaidInvoice = false;
            }
            else
            {
                ShowExpiredInvoice = false;
                ShowNewInvoice = false;
                ShowPartlyPaidInvoice = false;
            }
        }
        catch (Exception ex)
        {
            // Any failure leaves the collections in whatever state they reached before the
            // exception.
            ex.Print();
            Logger.LogException(ex, this.GetType()?.Name);
        }
        finally
        {
            IsBusy = false;
        }
    }
    

    /// <summary>
    /// Maps service-based invoices into row view models; a null response from the request wrapper
    /// is passed on as null.
    /// </summary>
    private async Task<IList<InvoiceItemViewModel>> LoadInvoicesAsync(List<ServiceItem> services, bool requestForCacheRefresh, bool showConnectionAlert)
    {
        List<InvoiceItem> invoices = await ExecuteRequestWithTryCatch(() =>
                _invoiceService.GetInvoicesAsync(services, 18, requestForCacheRefresh),
            showConnectionAlert);
        if (invoices == null)
        {
            return null;
        }
        
        // NoInvoices is updated only on a non-null response, so after a null result it keeps its
        // previous value.
        NoInvoices = invoices?.Count == 0;
        // Dates become "yyyy-MM-dd" strings for display, and the "d MMMM yyyy" form uses the
        // current culture's month name for accessibility text.
        return new List<InvoiceItemViewModel>(invoices.Select(invoice => new InvoiceItemViewModel()
        {
            InvoiceNr = invoice.InvoiceNumber,
            Amount = invoice.Amount,
            ExpiryMonth = invoice.ExpiryDate.Month,
            ExpiryMonthShortName = invoice.ExpiryDate.GetShortMonthName(),
            ExpiryDate = invoice.ExpiryDate.ToString("yyyy-MM-dd"),
            ExpiryDateAccessibility = invoice.ExpiryDate.ToString("d MMMM yyyy"),
            InvoiceDate = invoice.InvoiceDate.ToString("yyyy-MM-dd"),
            OCR = invoice.Ocr,
            HasPDF = invoice.PdfExists,
            Status = invoice.Status,
            Balance = invoice.Balance
        }));
    }

    /// <summary>
    /// Same mapping as the service overload, but the invoices are requested by subscription
    /// address.
    /// </summary>
    private async Task<IList<InvoiceItemViewModel>> LoadInvoicesAsync(string address, bool requestForCacheRefresh, bool showConnectionAlert)
    {
        List<InvoiceItem> invoices = await ExecuteRequestWithTryCatch(() =>
                _invoiceService.GetInvoicesByAddressAsync(address, 18, requestForCacheRefresh),
            showConnectionAlert);
        
        if (invoices == null)
        {
            return null;
        }
        
        NoInvoices = invoices?.Count == 0;
        return new List<InvoiceItemViewModel>(invoices.Select(invoice => new InvoiceItemViewModel()
        {
            InvoiceNr = invoice.InvoiceNumber,
            Amount = invoice.Amount,
            ExpiryMonth = invoice.ExpiryDate.Month,
            ExpiryMonthShortName = invoice.ExpiryDate.GetShortMonthName(),
            ExpiryDate = invoice.ExpiryDate.ToString("yyyy-MM-dd"),
            ExpiryDateAccessibility = invoice.ExpiryDate.ToString("d MMMM yyyy"),
            InvoiceDate = invoice.InvoiceDate.ToString("yyyy-MM-dd"),
            OCR = invoice.Ocr,
            HasPDF = invoice.PdfExists,
            Status = invoice.Status,
            Balance = invoice.Balance
        }));
    }

    /// <summary>
    /// Requests the PDF for one invoice on the main thread; the caller returns immediately because
    /// the work is only queued.
    /// </summary>
    private void InvoiceSelected(string invoiceNr)
    {
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            // Also blocks a tap while LoadData is running, since both share IsBusy.
            if (IsBusy) return;

            try
            {
                IsBusy = true;

                // Starts as Granted so platforms outside the check below go straight to the PDF
                // request.
                var status = PermissionStatus.Granted;
                // Storage-write permission is checked on iOS and on Android with a major version
                // below 13.
                if (DeviceInfo.Platform == DevicePlatform.iOS ||
                    (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version.Major < 13))
                {
                    status = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
                    if (status != PermissionStatus.Granted)
                    {
                        // The permission prompt is shown only when the status check did not
                        // already return Granted.
                        status = await Permissions.RequestAsync<Permissions.StorageWrite>();
                    }

                    if (status != PermissionStatus.Granted)
                    {
                        var permissionPopup = new StandardPopup("Tillåt lagring i inställningar.", "Vi behöver ditt godkännande för att visa faktura", "Gå till inställningar", "Avbryt", "");
                        var goToSettings = await Application.Current.MainPage?.ShowPopupAsync(permissionPopup);
                        // The popup result is read as a nullable bool; only true opens the app
                        // settings.
                        if ((bool?)goToSettings == true)
                        {
                            DependencyResolver.Resolve<ISettingsService>().OpenSettings();
                        }
                        // Without permission no PDF is requested, whichever popup button was
                        // chosen.
                        return;
                    }
                }

                if (status == PermissionStatus.Granted)
                {
                    // The returned value is not used here; the request goes through the shared
                    // wrapper.
                    await ExecuteRequestWithTryCatch(() => _invoiceService.GetPDFInvoiceAsync(invoiceNr));
                }
            }
            catch (PermissionException)
            {
                var permissionPopup = new StandardPopup("Tillåt lagring i inställningar.", "Vi behöver ditt godkännande för att visa faktura", "Gå till inställningar", "Avbryt", "");
                var goToSettings = await Application.Current.MainPage?.ShowPopupAsync(permissionPopup);
                if ((bool?)goToSettings == true)
                {
                    DependencyResolver.Resolve<ISettingsService>().OpenSettings();
                }
            }
            catch (Exception ex)
            {
                ex.Print();
                ShowExceptionDialog(ex);
            }
            finally
            {
                // Reset even after an error or the early return, so later taps are accepted again.
                IsBusy = false;
            }
        });
    }

    /// <summary>
    /// Acts as a one-shot trigger: setting an item with a PDF starts the PDF request, then the
    /// value is reset to null.
    /// </summary>
    public InvoiceItemViewModel SelectedInvoiceItem
    {
        get => _selectedInvoiceItem;

        set
        {
            if (Equals(_selectedInvoiceItem, value)) return;
            
            _selectedInvoiceItem = value;

            if (_selectedInvoiceItem is not null)
            {
                if (_selectedInvoiceItem.HasPDF)
                {
                    InvoiceSelected(_selectedInvoiceItem.InvoiceNr);
                }

                // Example: selecting A runs the request, the field is nulled and the change notice
                // pushes null to the view; selecting A again passes the Equals check because the
                // stored value is null.
                _selectedInvoiceItem = null;
            }

            OnPropertyChanged(nameof(SelectedInvoiceItem));
        }
    }

    /// <summary>
    /// Equals on a List compares references, so a new list instance always raises the change even
    /// with identical items.
    /// </summary>
    public List<ServiceItem> Services
    {
        get => _services;
        
        set
        {
            if (Equals(_services, value)) return;
            
            _services = value;
            
            OnPropertyChanged(nameof(Services));
        }
    }

    /// <summary>
    /// Changes are raised only on real transitions, so repeated sets cause no extra notifications.
    /// </summary>
    public bool IsRefreshingInvoices
    {
        get => _isRefreshingInvoices;
        set
        {
            if (_isRefreshingInvoices == value)
                return;

            _isRefreshingInvoices = value;
            OnPropertyChanged(nameof(IsRefreshingInvoices));
        }
    }

    public bool ShowPartlyPaidInvoice
    {
        get => _showPartlyPaidInvoice;
        set
        {
            if (_showPartlyPaidInvoice == value)
                return;

            _showPartlyPaidInvoice = value;
            // ShowCurrentInvoice is derived from the three flags, so each flag setter raises it
            // too.
            OnPropertyChanged(nameof(ShowCurrentInvoice));
            OnPropertyChanged(nameof(ShowPartlyPaidInvoice));
        }
    }
    
    public bool ShowNewInvoice
    {
        get => _showNewInvoice;
        set
        {
            if (_showNewInvoice == value)
                return;

            _showNewInvoice = value;
            OnPropertyChanged(nameof(ShowCurrentInvoice));
            OnPropertyChanged(nameof(ShowNewInvoice));
        }
    }
    
    public bool ShowExpiredInvoice
    {
        get => _showExpiredInvoice;
        set
        {
            if (_showExpiredInvoice == value)
                return;

            _showExpiredInvoice = value;
            OnPropertyChanged(nameof(ShowCurrentInvoice));
            OnPropertyChanged(nameof(ShowExpiredInvoice));
        }
    }
    
    /// <summary>
    /// True when any one of the three invoice cards is shown; LoadData sets at most one of the
    /// flags.
    /// </summary>
    public bool ShowCurrentInvoice => ShowExpiredInvoice || ShowNewInvoice || ShowPartlyPaidInvoice;

    public bool NoInvoices
    {
        // Set by the loaders when a non-null response holds zero invoices.
        get => _noInvoices;
        set
        {
            if (_noInvoices == value)
                return;

            _noInvoices = value;
            OnPropertyChanged(nameof(NoInvoices));
        }
    }
    
    public bool IsCommandExecuting
    {
        get => _isCommandExecuting;
        // The private setter keeps the guard under this class's control.
        private set
        {
            if (_isCommandExecuting == value)
                return;

            _isCommandExecuting = value;
            OnPropertyChanged(nameof(IsCommandExecuting));
        }
    }
}
