/*
 * Maps invoice requests to view models, computes the home page's ElConsumption, Fjarrvarme and
 * ElProduction figures with their period labels, sets the skeleton margin from screen height, and
 * provides navigation. SetConsumptionValues takes this year's months, last year's months and this
 * month's days, all in ServiceItems' order. For each service it uses this month's monthly value,
 * else the sum of this month's days, else the previous month. The three navigation commands share
 * IsCommandExecuting, so while one navigation runs, taps on any of them are ignored.
 */
using System.Windows.Input;
using ObveDex.Core;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Maui.Controls.Charts;
using System.Linq;

namespace ObveDex.Maui.ViewModels;

public partial class HomePageViewModel : BaseViewModel
{
    /// <summary>
    /// Both overloads pass 18 and the cache-refresh flag straight through and map results
    /// identically; they differ only in selecting invoices by service list here and by address
    /// below.
    /// </summary>
    async Task<IList<InvoiceItemViewModel>> LoadInvoicesAsync(List<ServiceItem> services, bool requestForCacheRefresh, bool showConnectionAlert)
    {
        var invoices = await ExecuteRequestWithTryCatch(() => _invoiceService.GetInvoicesAsync(services, 18, requestForCacheRefresh), showConnectionAlert, false);
        // Callers get null, not an empty list, whenever the request yields null.
        if (invoices == null)
            return null;
        else
        {
            // ExpiryDate becomes a year-month-day string, while ExpiryMonth and ExpiryMonthName
            // keep the month as a number and a name.
            return new List<InvoiceItemViewModel>(invoices.Select(invoice => new InvoiceItemViewModel
            {
                InvoiceNr = invoice.InvoiceNumber,
                Amount = invoice.Amount,
                ExpiryDate = invoice.ExpiryDate.ToString("yyyy-MM-dd"),
                ExpiryMonth = invoice.ExpiryDate.Month,
                ExpiryMonthName = invoice.ExpiryDate.GetMonthName(),
                OCR = invoice.Ocr,
                HasPDF = invoice.PdfExists,
                Status = invoice.Status,
                Balance = invoice.Balance
            }));
        }
    }

    async Task<IList<InvoiceItemViewModel>> LoadInvoicesAsync(string address, bool requestForCacheRefresh, bool showConnectionAlert)
    {
        var invoices = await ExecuteRequestWithTryCatch(() => _invoiceService.GetInvoicesByAddressAsync(address, 18, requestForCacheRefresh), showConnectionAlert, false);
        if (invoices == null)
            return null;
        else
        {
            return new List<InvoiceItemViewModel>(invoices.Select(invoice => new InvoiceItemViewModel
            {
                InvoiceNr = invoice.InvoiceNumber,
                Amount = invoice.Amount,
                ExpiryDate = invoice.ExpiryDate.ToString("yyyy-MM-dd"),
                ExpiryMonth = invoice.ExpiryDate.Month,
                ExpiryMonthName = invoice.ExpiryDate.GetMonthName(),
                OCR = invoice.Ocr,
                HasPDF = invoice.PdfExists,
                Status = invoice.Status,
                Balance = invoice.Balance
            }));
        }
    }

    /// <summary>
    /// Monthly lists' Items are indexed by month number minus one, so each must hold an entry for
    /// every month up to the one read; all three lists must share the per-service order used below.
    /// </summary>
    public void SetConsumptionValues(List<ChartItem> list,
                                     List<ChartItem> listPrevYear,
                                     List<ChartItem> listCurrentMonthDays)
    {
        try
        {
            // Reset first, so an absent service, or one not reached because of an exception,
            // reports 0 rather than an earlier figure.
            ElConsumption = 0;
            Fjarrvarme = 0;
            ElProduction = 0;

            // 999 marks a service with no position; it is read only when the matching Has flag is
            // set, and every such flag gets a real index below.
            int iEl = 999;
            int iFj = 999;
            int iEln = 999;

            // In January this yields December's short name, lowercased.
            var prevDay = DateTime.Now;
            prevDay = prevDay.AddMonths(-1);
            PreviousMonthShort = prevDay.Date.GetShortMonthName().ToLower();
            CurrentMonthShort = DateTime.Now.Date.GetShortMonthName().ToLower();
            DaysCurrentMonth = DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month);
            DaysPreviousMonth = DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.AddMonths(-1).Month);
            CurrentMonth = DateTime.Now.Month;
            CurrentDay = DateTime.Now.Day;

            // Default labels name the days already elapsed: on day 1 the whole previous month,
            // e.g. "1 - 30" plus its short name after a 30-day month; on day 2 just day 1; from
            // day 3 a range, e.g. on day 15 "1 - 14" plus this month's short name.
            if (CurrentDay == 1)
            {
                ConsumptionString = $"1 - {DaysPreviousMonth} {PreviousMonthShort}";
                FjarrvarmeString = $"1 - {DaysPreviousMonth} {PreviousMonthShort}";
                ProductionString = $"1 - {DaysPreviousMonth} {PreviousMonthShort}";
            }
            else if (CurrentDay == 2)
            {
                ConsumptionString = $"{CurrentDay - 1} {CurrentMonthShort}";
                FjarrvarmeString = $"{CurrentDay - 1} {CurrentMonthShort}";
                ProductionString = $"{CurrentDay - 1} {CurrentMonthShort}";
            }
            else
            {
                ConsumptionString = $"1 - {CurrentDay - 1} {CurrentMonthShort}";
                FjarrvarmeString = $"1 - {CurrentDay - 1} {CurrentMonthShort}";
                ProductionString = $"1 - {CurrentDay - 1} {CurrentMonthShort}";
            }

            // Positions follow the list order: ElConsumption's series first, then ElProduction's,
            // then Fjarrvarme's, each absent service moving later ones forward; e.g. with only
            // Fjarrvarme and ElProduction, ElProduction is 0 and Fjarrvarme 1.
            if (HasElConsumption && HasFjarrvarme && HasElProduction)
            {
                iEl = 0;
                iEln = 1;
                iFj = 2;
            }
            else if (HasElConsumption && HasFjarrvarme)
            {
                iEl = 0;
                iFj = 1;
            }
            else if (HasElConsumption && HasElProduction)
            {
                iEl = 0;
                iEln = 1;
            }
            else if (HasFjarrvarme && HasElProduction)
            {
                iEln = 0;
                iFj = 1;
            }
            else if (HasElConsumption)
                iEl = 0;
            else if (HasFjarrvarme)
                iFj = 0;
            else
                iEln = 0;

            // A monthly value for the current month wins; otherwise the sum of this month's days
            // if any day has data; otherwise the previous full month; otherwise -1 with "Ingen
            // data".
            if (HasElConsumption)
            {
                // A null entry counts as missing through ?? true; an Items list too short for
                // CurrentMonth makes indexing throw, which the catch below logs.
                if (list[iEl].Items[CurrentMonth - 1]?.MissingValue ?? true)
                {
                    if (listCurrentMonthDays[iEl].Items.Any(i => i.MissingValue == false))
                    {
                        // Sums every day point of the month, including any flagged missing, and
                        // the elapsed-days label set above stays.
                        ElConsumption = (int)listCurrentMonthDays[iEl].Items.Sum(i => i.Value).ToRounded(0);
                        // View year and month come from the first day point's date, or null when
                        // it has none.
                        ElConsumptionViewYear = listCurrentMonthDays[iEl].Items.FirstOrDefault()?.Date.HasValue == false ? null : listCurrentMonthDays[iEl].Items.FirstOrDefault()?.Date.Value.Year;
                        ElConsumptionViewMonth = listCurrentMonthDays[iEl].Items.FirstOrDefault()?.Date.HasValue == false ? null : listCurrentMonthDays[iEl].Items.FirstOrDefault()?.Date.Value.Month;
                    }
                    else
                    {
                        var now = DateTime.Now;
                        // In January the previous month is last year's December, read from
                        // listPrevYear at index 11; in other months it is this year's list at
                        // Month - 2, e.g. in March index 1.
                        if (now.Month == 1)
                        {
                            var element = listPrevYear[iEl].Items[now.AddMonths(-1).Month - 1];
                            // No usable previous-month value: -1 greys out the widget and "Ingen
                            // data" replaces the range label.
                            if (element == null || element.MissingValue)
                            {
                                ConsumptionString = "Ingen data";
                                ElConsumption = -1;
                            }
                            else
                            {
                                // The element is non-null here, so the cast does not meet a null
                                // value.
                                ElConsumption = (int)listPrevYear[iEl].Items[now.AddMonths(-1).Month - 1]?.Value.ToRounded(0);
                                ConsumptionString = $"1 - {DaysPreviousMonth} {PreviousMonthShort}";
                            }
                            // View year and month come from the previous-month element in both
                            // branches, the -1 case included, and are null when it has no date.
                            ElConsumptionViewYear = listPrevYear[iEl].Items[now.AddMonths(-1).Month - 1]?.Date.HasValue != true ? null : listPrevYear[iEl].Items[now.AddMonths(-1).Month - 1].Date.Value.Year;
                            ElConsumptionViewMonth = listPrevYear[iEl].Items[now.AddMonths(-1).Month - 1]?.Date.HasValue != true ? null : listPrevYear[iEl].Items[now.AddMonths(-1).Month - 1].Date.Value.Month;
                        }
                        else
                        {
                            var element = list[iEl].Items[now.AddMonths(-1).Month - 1];
                            if (element == null || element.MissingValue)
                            {
                                ConsumptionString = "Ingen data";
                                ElConsumption = -1;
                            }
                            else
                            {
                                ElConsumption = (int)list[iEl].Items[now.AddMonths(-1).Month - 1]?.Value.ToRounded(0);
                                ConsumptionString = $"1 - {DaysPreviousMonth} {PreviousMonthShort}";
                            }
                            ElConsumptionViewYear = list[iEl].Items[now.AddMonths(-1).Month - 1]?.Date.HasValue != true ? null : list[iEl].Items[now.AddMonths(-1).Month - 1].Date.Value.Year;
                            ElConsumptionViewMonth = list[iEl].Items[now.AddMonths(-1).Month - 1]?.Date.HasValue != true ? null : list[iEl].Items[now.AddMonths(-1).Month - 1].Date.Value.Month;
                        }
                    }
                }
                else
                {
                    // The current month's value is used as is and the elapsed-days label stays.
                    ElConsumption = (int)list[iEl].Items[CurrentMonth - 1]?.Value.ToRounded(0);
                    ElConsumptionViewYear = list[iEl].Items[CurrentMonth - 1].Date.HasValue == false ? null : list[iEl].Items[CurrentMonth - 1].Date.Value.Year;
                    ElConsumptionViewMonth = list[iEl].Items[CurrentMonth - 1].Date.HasValue == false ? null : list[iEl].Items[CurrentMonth - 1].Date.Value.Month;
                }
            }

            // Same fallback chain as ElConsumption, but no view year or month is set for
            // Fjarrvarme.
            if (HasFjarrvarme)
            {
                if (list[iFj].Items[CurrentMonth - 1]?.MissingValue ?? true)
                {
                    if (listCurrentMonthDays[iFj].Items.Any(i => i.MissingValue == false))
                    {
                        Fjarrvarme = (int)listCurrentMonthDays[iFj].Items.Sum(i => i.Value).ToRounded(0);
                    }
                    else
                    {
                        var now = DateTime.Now;
                        if (now.Month == 1)
                        {
                            var element = listPrevYear[iFj].Items[now.AddMonths(-1).Month - 1];
                            if (element == null || element.MissingValue)
                            {
                                Fjarrvarme = -1;
                                FjarrvarmeString = "Ingen data";
                            }
                            else
                            {
                                Fjarrvarme = (int)listPrevYear[iFj].Items[now.AddMonths(-1).Month - 1]?.Value.ToRounded(0);
                                FjarrvarmeString = $"1 - {DaysPreviousMonth} {PreviousMonthShort}";
                            }
                        }
                        else
                        {
                            var element = list[iFj].Items[now.AddMonths(-1).Month - 1];
                            if (element == null || element.MissingValue)
                            {
                                Fjarrvarme = -1;
                                FjarrvarmeString = "Ingen data";
                            }
                            else
                            {
                                Fjarrvarme = (int)list[iFj].Items[now.AddMonths(-1).Month - 1]?.Value.ToRounded(0);
                                FjarrvarmeString = $"1 - {DaysPreviousMonth} {PreviousMonthShort}";
                            }
                        }
                    }
                }
                else
                {
                    Fjarrvarme = (int)list[iFj].Items[CurrentMonth - 1]?.Value.ToRounded(0);
                }
            }

            // Same chain again for ElProduction, also without view year or month.
            if (HasElProduction)
            {
                if (list[iEln].Items[CurrentMonth - 1]?.MissingValue ?? true)
                {
                    if (listCurrentMonthDays[iEln].Items.Any(i => i.MissingValue == false))
                    {
                        ElProduction = (int)listCurrentMonthDays[iEln].Items.Sum(i => i.Value).ToRounded(0);
                    }
                    else
                    {
                        var now = DateTime.Now;
                        if (now.Month == 1)
                        {
                            var element = listPrevYear[iEln].Items[now.AddMonths(-1).Month - 1];
                            if (element == null || element.MissingValue)
                            {
                                ElProduction = -1;
                                ProductionString = "Ingen data";
                            }
                            else
                            {
                                ElProduction = (int)listPrevYear[iEln].Items[now.AddMonths(-1).Month - 1]?.Value.ToRounded(0);
                                ProductionString = $"1 - {DaysPreviousMonth} {PreviousMonthShort}";
                            }
                        }
                        else
                        {
                            var element = list[iEln].Items[now.AddMonths(-1).Month - 1];
                            if (element == null || element.MissingValue)
                            {
                                ElProduction = -1;
                                ProductionString = "Ingen data";
                            }
                            else
                            {
                                ElProduction = (int)list[iEln].Items[now.AddMonths(-1).Month - 1]?.Value.ToRounded(0);
                                ProductionString = $"1 - {DaysPreviousMonth} {PreviousMonthShort}";
                            }
                        }
                    }
                }
                else
                {
                    ElProduction = (int)list[iEln].Items[CurrentMonth - 1]?.Value.ToRounded(0);
                }
            }
        }
        catch (Exception ex)
        {
            // The exception is logged and swallowed: figures set before it stay, later ones keep
            // their reset 0 and labels keep what they last held.
            Logger.LogException(ex, GetType().ToString());
        }
    }

    void SetSkeletonMargin()
    {
        // MainDisplayInfo.Height is in pixels; screens up to 1920 tall get 4 above and below,
        // taller ones 10, both with 8 at the sides.
        if (DeviceDisplay.MainDisplayInfo.Height <= 1920)
        {
            SkeletonMargin = new Thickness(8, 4, 8, 4);
        }
        else
        {
            SkeletonMargin = new Thickness(8, 10, 8, 10);
        }
    }

    async Task RefreshHomePage()
    {
        // From AgreementsPage it waits 100 ms and goes straight to HomePage.
        if (Shell.Current.CurrentPage is AgreementsPage)
        {
            await Task.Delay(100);
            await Shell.Current.GoToAsync("//HomePage");
        }
        else
        {
            // From any other page it goes through SettingsPage with a 100 ms pause, so the shell
            // leaves the current page before returning to HomePage, even when already on HomePage.
            await Shell.Current.GoToAsync("//SettingsPage");
            await Task.Delay(100);
            await Shell.Current.GoToAsync("//HomePage");
        }
    }

    #region Commands
    /// <summary>
    /// Each command is built once on first read through ??= and reused afterwards.
    /// </summary>
    public ICommand OpenEventsCommand
    {
        get => openEventsCommand ??= new Command(async () =>
        {
            // IsCommandExecuting is shared by all three commands in this region, so a tap while
            // any of them runs returns at once.
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;
            try
            {
                // Navigation runs on the main thread; the finally clears the flag even when
                // navigation throws.
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Shell.Current.GoToAsync("Events");
                });
            }
            finally
            {
                IsCommandExecuting = false;
            }
        });
    }

    public ICommand OpenSmartInsightsCommand
    {
        get => openSmartInsightsCommand ??= new Command(async () =>
        {
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;
            try
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    // IsExternalUser chooses between the external and the regular consumption
                    // page.
                    if (await IsExternalUser())
                    {
                        await Shell.Current.GoToAsync("//ConsumptionPageExternal");
                    }
                    else
                    {
                        await Shell.Current.GoToAsync("//ConsumptionPage");
                    }
                });
            }
            finally
            {
                IsCommandExecuting = false;
            }
        });
    }

    public ICommand OpenOperatingInfoCommand
    {
        // Same guard and main-thread pattern, opening OperatingInformationPage.
        get => openOperatingInfoCommand ??= new Command(async () =>
        {
            if (IsCommandExecuting) return;
            IsCommandExecuting = true;
            try
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Shell.Current.GoToAsync("//OperatingInformationPage");
                });
            }
            finally
            {
                IsCommandExecuting = false;
            }
        });
    }
    #endregion
}
