/*
 * Holds the home page's bindable state. Each public property wraps one private field, skips the
 * assignment when the new value equals the stored one, and otherwise raises a change notification.
 * Setters for the headline strings, the invoice currency and the spot price also notify a derived
 * help-text property; that property has no field and is rebuilt from those values on each read.
 * Some setters are private, so only code inside this class can change them. IsExternalSubscription
 * and IsExternalUser read SubscriptionService instead of a field.
 */
using Microsoft.Maui.Graphics;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Color = Microsoft.Maui.Graphics.Color;

namespace ObveDex.Maui.ViewModels;

public partial class HomePageViewModel : BaseViewModel
{
    /// <summary>
    /// Backing fields for the properties below. Writing a field directly skips both the equality
    /// check and the change notification.
    /// </summary>
    private int ifh, ifk, ifl;
    private string ifi, ifj, ifm, ifn, ifo, ifp, ifq, ifr, ift, ifu, igf, igh, igk, igw, igx;
    private Color ifs;
    private DateTime ifv;
    private bool ifw, ifx, ify, ifz, iga, igb, igc, igi, igj, igl, igm, ign, igo, igp, igq, igr, igs, igt, igy, igz;
    private double igd, ige, igg;
    private SIConnectStatusType igu;
    private int? igv;
    private List<string> iha;

    /// <summary>
    /// Ints and bools compare with ==, so assigning the stored value again raises nothing and
    /// bindings are not refreshed for identical updates.
    /// </summary>
    public int CurrentMonth
    {
        get { return ifh; }
        set
        {
            if (ifh == value)
                return;

            ifh = value;
            OnPropertyChanged(nameof(CurrentMonth));
        }
    }

    /// <summary>
    /// Strings compare with static Equals, which compares text by value and treats two nulls as
    /// equal, so setting null twice notifies once.
    /// </summary>
    public string PreviousMonthShort
    {
        get { return ifi; }
        set
        {
            if (Equals(ifi, value))
                return;

            ifi = value;
            OnPropertyChanged(nameof(PreviousMonthShort));
        }
    }


    public string CurrentMonthShort
    {
        get { return ifj; }
        set
        {
            if (Equals(ifj, value))
                return;

            ifj = value;
            OnPropertyChanged(nameof(CurrentMonthShort));
        }
    }

    public int DaysCurrentMonth
    {
        get { return ifk; }
        set
        {
            if (ifk == value)
                return;

            ifk = value;
            OnPropertyChanged(nameof(DaysCurrentMonth));
        }
    }

    public int DaysPreviousMonth
    {
        get { return ifl; }
        set
        {
            if (ifl == value)
                return;

            ifl = value;
            OnPropertyChanged(nameof(DaysPreviousMonth));
        }
    }

    public string CurrentWeather
    {
        get { return ifm; }
        set
        {
            if (Equals(ifm, value))
                return;

            ifm = value;
            OnPropertyChanged(nameof(CurrentWeather));
        }
    }

    public string WeatherIconSource
    {
        get { return ifn; }
        set
        {
            if (Equals(ifn, value))
                return;

            ifn = value;
            OnPropertyChanged(nameof(WeatherIconSource));
        }
    }

    /// <summary>
    /// Also notifies ElConsumptionHelpText, because that text embeds this string and bindings would
    /// otherwise keep the old help text.
    /// </summary>
    public string ConsumptionString
    {
        get { return ifo; }
        set
        {
            if (Equals(ifo, value))
                return;

            ifo = value;
            OnPropertyChanged(nameof(ElConsumptionHelpText));
            OnPropertyChanged(nameof(ConsumptionString));
        }
    }

    /// <summary>
    /// Same pattern: a change here also refreshes FvConsumptionHelpText.
    /// </summary>
    public string FjarrvarmeString
    {
        get { return ifp; }
        set
        {
            if (Equals(ifp, value))
                return;

            ifp = value;
            OnPropertyChanged(nameof(FvConsumptionHelpText));
            OnPropertyChanged(nameof(FjarrvarmeString));
        }
    }

    public string ProductionString
    {
        get { return ifq; }
        set
        {
            if (Equals(ifq, value))
                return;

            ifq = value;
            OnPropertyChanged(nameof(ProdConsumptionHelpText));
            OnPropertyChanged(nameof(ProductionString));
        }
    }

    /// <summary>
    /// InvoiceHelpText depends on both this string and InvoiceCurrency, so both setters notify it.
    /// </summary>
    public string InvoiceString
    {
        get { return ifr; }
        set
        {
            if (Equals(ifr, value))
                return;

            ifr = value;
            OnPropertyChanged(nameof(InvoiceHelpText));
            OnPropertyChanged(nameof(InvoiceString));
        }
    }

    /// <summary>
    /// Private setter, so only this class can change the status color.
    /// </summary>
    public Color InvoiceStatusColor
    {
        get { return ifs; }
        private set
        {
            if (Equals(ifs, value))
                return;

            ifs = value;
            OnPropertyChanged(nameof(InvoiceStatusColor));
        }
    }

    public string InvoiceIcon
    {
        get { return ift; }
        set
        {
            if (Equals(ift, value))
                return;

            ift = value;
            OnPropertyChanged(nameof(InvoiceIcon));
        }
    }

    public string InvoiceCurrency
    {
        get { return ifu; }
        set
        {
            if (Equals(ifu, value))
                return;

            ifu = value;
            OnPropertyChanged(nameof(InvoiceHelpText));
            OnPropertyChanged(nameof(InvoiceCurrency));
        }
    }

    /// <summary>
    /// FetchGroupedServicesData uses this as the compare date when comparison is active, once as it
    /// is and once shifted back a year. DateTime Equals ignores Kind, so the same instant with
    /// another Kind counts as equal and raises nothing.
    /// </summary>
    public DateTime CompareDate
    {
        get { return ifv; }
        set
        {
            if (Equals(ifv, value))
                return;

            ifv = value;
            OnPropertyChanged(nameof(CompareDate));
        }
    }

    /// <summary>
    /// True when there is no current subscription or it is not flagged IsLocalNetArea, since !=
    /// true also matches null. SetServiceType marks every service day-measured when this is false.
    /// </summary>
    private bool IsExternalSubscription => SubscriptionService.CurrentSubscription?.IsLocalNetArea != true;

    /// <summary>
    /// True when none of the user's subscriptions is flagged IsLocalNetArea. An empty list gives
    /// true, because Any finds nothing.
    /// </summary>
    private async Task<bool> IsExternalUser()
    {
        var list = await SubscriptionService.GetSubscriptionsAsync();
        return !list.Any(x => x.IsLocalNetArea);
    }

    /// <summary>
    /// LoadSmartControlDataAsync adds device savings widgets only while this is true.
    /// </summary>
    public bool HasHourAgreement
    {
        get { return ifw; }
        set
        {
            if (ifw == value)
                return;

            ifw = value;
            OnPropertyChanged(nameof(HasHourAgreement));
        }
    }

    /// <summary>
    /// This flag and the next two are cleared and set by SetServiceType from the subscription's
    /// services. CreateLoadingWidgets reads them to decide which service placeholders to build.
    /// </summary>
    public bool HasElConsumption
    {
        get { return ifx; }
        set
        {
            if (ifx == value)
                return;

            ifx = value;
            OnPropertyChanged(nameof(HasElConsumption));
        }
    }

    public bool HasFjarrvarme
    {
        get { return ify; }
        set
        {
            if (ify == value)
                return;

            ify = value;
            OnPropertyChanged(nameof(HasFjarrvarme));
        }
    }

    public bool HasElProduction
    {
        get { return ifz; }
        set
        {
            if (ifz == value)
                return;

            ifz = value;
            OnPropertyChanged(nameof(HasElProduction));
        }
    }

    public bool HasInvoices
    {
        get { return iga; }
        set
        {
            if (iga == value)
                return;

            iga = value;
            OnPropertyChanged(nameof(HasInvoices));
        }
    }

    public bool IsBusyLoadEvents
    {
        get => igb;
        set
        {
            if (igb == value)
                return;

            igb = value;
            OnPropertyChanged(nameof(IsBusyLoadEvents));
        }
    }

    public bool IsOperatingInformationVisible
    {
        get => igc;
        set
        {
            if (igc == value)
                return;

            igc = value;
            OnPropertyChanged(nameof(IsOperatingInformationVisible));
        }
    }

    /// <summary>
    /// Doubles compare exactly, and NaN never equals itself, so assigning NaN raises a notification
    /// every time.
    /// </summary>
    public double EllipseWidth
    {
        get => igd;
        set
        {
            if (igd == value)
                return;

            igd = value;
            OnPropertyChanged(nameof(EllipseWidth));
        }
    }

    public double EllipseHeight
    {
        get => ige;
        set
        {
            if (ige == value)
                return;

            ige = value;
            OnPropertyChanged(nameof(EllipseHeight));
        }
    }

    public string CurrentSpotPrice
    {
        get => igf;
        set
        {
            if (Equals(igf, value))
                return;

            igf = value;
            OnPropertyChanged(nameof(SpotPriceHelpText));
            OnPropertyChanged(nameof(CurrentSpotPrice));
        }
    }

    public double CurrentSpotPriceRounded
    {
        get => igg;
        set
        {
            if (igg == value)
                return;

            igg = value;
            OnPropertyChanged(nameof(CurrentSpotPriceRounded));
        }
    }

    public string CurrentSpotPriceString
    {
        get => igh;
        set
        {
            if (Equals(igh, value))
                return;

            igh = value;
            OnPropertyChanged(nameof(SpotPriceHelpText));
            OnPropertyChanged(nameof(CurrentSpotPriceString));
        }
    }

    /// <summary>
    /// Set by LoadSmartControlDataAsync, which makes it false only when the connect status is
    /// NoService.
    /// </summary>
    public bool IsSmartControlVisible
    {
        get => igi;
        set
        {
            if (igi == value)
                return;

            igi = value;
            OnPropertyChanged(nameof(IsSmartControlVisible));
        }
    }

    public bool ShowHomeProfile
    {
        get => igj;
        set
        {
            if (igj == value)
                return;

            igj = value;
            OnPropertyChanged(nameof(ShowHomeProfile));
        }
    }

    public string ServerDisturbancesText
    {
        get => igk;
        set
        {
            if (Equals(igk, value))
                return;

            igk = value;
            OnPropertyChanged(nameof(ServerDisturbancesText));
        }
    }

    public bool DoesServerDisturbancesExist
    {
        get => igl;
        set
        {
            if (igl == value)
                return;

            igl = value;
            OnPropertyChanged(nameof(DoesServerDisturbancesExist));
        }
    }

    /// <summary>
    /// Set right after the device list is replaced, from whether the list has any devices.
    /// </summary>
    public bool HasSmartControlDevices
    {
        get => igm;
        set
        {
            if (igm == value)
                return;

            igm = value;
            OnPropertyChanged(nameof(HasSmartControlDevices));
        }
    }

    public bool HasWidgets
    {
        get => ign;
        set
        {
            if (ign == value)
                return;

            ign = value;
            OnPropertyChanged(nameof(HasWidgets));
        }
    }

    public bool IsRefreshing
    {
        get => igo;
        set
        {
            if (igo == value)
                return;

            igo = value;
            OnPropertyChanged(nameof(IsRefreshing));
        }
    }

    /// <summary>
    /// This flag and the next four smart-insights flags have private setters, so they change only
    /// from code inside this class.
    /// </summary>
    public bool ApprovedSmartInsightsWithData
    {
        get => igp;
        private set
        {
            if (igp == value)
                return;

            igp = value;
            OnPropertyChanged(nameof(ApprovedSmartInsightsWithData));
        }
    }

    public bool ApprovedSmartInsightsWithoutData
    {
        get => igq;
        private set
        {
            if (igq == value)
                return;

            igq = value;
            OnPropertyChanged(nameof(ApprovedSmartInsightsWithoutData));
        }
    }

    public bool SmartInsightsNotApproved
    {
        get => igr;
        private set
        {
            if (igr == value)
                return;

            igr = value;
            OnPropertyChanged(nameof(SmartInsightsNotApproved));
        }
    }

    public bool SmartInsightsNotAvailable
    {
        get => igs;
        private set
        {
            if (igs == value)
                return;

            igs = value;
            OnPropertyChanged(nameof(SmartInsightsNotAvailable));
        }
    }

    public bool HasSmartInsightsData
    {
        get => igt;
        private set
        {
            if (igt == value)
                return;

            igt = value;
            OnPropertyChanged(nameof(HasSmartInsightsData));
        }
    }

    public SIConnectStatusType SmartInsightsStatus
    {
        get => igu;
        set
        {
            if (igu == value)
                return;

            igu = value;
            OnPropertyChanged(nameof(SmartInsightsStatus));
        }
    }

    /// <summary>
    /// Comparison on int? is lifted: null equals null, and null never equals a number. Going from a
    /// value to null therefore still notifies.
    /// </summary>
    public int? HomeProfileCompletion
    {
        get => igv;
        set
        {
            if (igv == value)
                return;

            igv = value;
            OnPropertyChanged(nameof(HomeProfileCompletion));
        }
    }

    /// <summary>
    /// Private setter, like the three compare members below.
    /// </summary>
    public string HouseHoldCompareText
    {
        get { return igw; }
        private set
        {
            if (Equals(igw, value))
                return;

            igw = value;
            OnPropertyChanged(nameof(HouseHoldCompareText));
        }
    }

    public string PreviousMonthCompareText
    {
        get { return igx; }
        private set
        {
            if (Equals(igx, value))
                return;

            igx = value;
            OnPropertyChanged(nameof(PreviousMonthCompareText));
        }
    }

    public bool HasComparePreviousMonth
    {
        get { return igy; }
        private set
        {
            if (igy == value)
                return;

            igy = value;
            OnPropertyChanged(nameof(HasComparePreviousMonth));
        }
    }

    public bool HasCompareHouseHold
    {
        get { return igz; }
        private set
        {
            if (igz == value)
                return;

            igz = value;
            OnPropertyChanged(nameof(HasCompareHouseHold));
        }
    }

    /// <summary>
    /// The widget builders in this class skip any widget whose id is in this list. Equals compares
    /// list references, so assigning a new list with the same contents still notifies.
    /// </summary>
    public List<string> WidgetSettings
    {
        get => iha;
        private set
        {
            if (Equals(iha, value))
                return;

            iha = value;
            OnPropertyChanged(nameof(WidgetSettings));
        }
    }

    /// <summary>
    /// Rebuilt on each read by interpolation, and a null part turns into empty text. For example, a
    /// null ConsumptionString with ElConsumption 120 gives ". 120 kWh.".
    /// </summary>
    public string ElConsumptionHelpText => $"{ConsumptionString}. {ElConsumption} kWh.";
    public string FvConsumptionHelpText => $"{FjarrvarmeString}. {Fjarrvarme} kWh.";
    public string ProdConsumptionHelpText => $"{ProductionString}. {ElProduction} kWh.";
    /// <summary>
    /// Combines the invoice text, InvoiceAmount and InvoiceCurrency. The InvoiceString and
    /// InvoiceCurrency setters notify this property.
    /// </summary>
    public string InvoiceHelpText => $"{InvoiceString}. {InvoiceAmount} {InvoiceCurrency}.";
    /// <summary>
    /// Built by concatenation, which also turns null parts into empty text. Both CurrentSpotPrice
    /// and CurrentSpotPriceString notify it.
    /// </summary>
    public string SpotPriceHelpText => CurrentSpotPriceString + ". " + CurrentSpotPrice + " öre/kWh.";
}
