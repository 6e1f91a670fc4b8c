/*
 * Wraps one ServiceItem for display and selection in the UI. The constructor maps the service type
 * to a display name and copies the measurement flags, the selection state and the start date. It
 * then builds the list of periods the user can choose from, based on how finely the service is
 * measured. Each setter returns early when the value is unchanged, so notifications fire only on
 * real changes. ServiceType and IsSelected also notify HelpText, because that text is computed
 * from both of them.
 */
using System.Timers;
using ObveDex.Maui.Resources;
using LiveChartsCore;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Enums;
using Microsoft.Maui.Controls.Shapes;

namespace ObveDex.Maui.ViewModels;

/// <summary>
/// Denna klassen hanterar services
/// </summary>
public class ServiceItemViewModel : BaseViewModel
{
    string name;

    ServiceType serviceType;
    public string Name
    {
        get => name;
        set
        {
            if (name == value)
                return;
            name = value;
            OnPropertyChanged();
        }
    }
    public ServiceType ServiceType
    {
        get => serviceType;
        set
        {
            if (serviceType == value)
                return;
            serviceType = value;
            // HelpText is derived from ServiceType, so it must be re-notified here; without this,
            // a bound help label would keep the previous service's wording.
            OnPropertyChanged(nameof(HelpText));
            OnPropertyChanged();
        }
    }

    bool isSelected;
    public bool IsSelected
    {
        get => isSelected;
        set
        {
            if (isSelected == value)
                return;
            isSelected = value;
            // HelpText switches its verb according to IsSelected, so toggling the selection must
            // refresh it as well.
            OnPropertyChanged(nameof(HelpText));

            OnPropertyChanged();
        }
    }

    bool isEnabled;
    public bool IsEnabled
    {
        get => isEnabled;
        set
        {
            if (isEnabled == value)
                return;
            isEnabled = value;
            OnPropertyChanged();
        }
    }

    bool isHoursMeasured;

    public bool IsHoursMeasured
    {
        get => isHoursMeasured;
        set
        {
            if (isHoursMeasured == value)
                return;
            isHoursMeasured = value;
            OnPropertyChanged();
        }
    }

    bool isDayMeasured;
    public bool IsDayMeasured
    {
        get => isDayMeasured;
        set
        {
            if (isDayMeasured == value)
                return;
            isDayMeasured = value;
            OnPropertyChanged();
        }
    }

    DateTime startDate;

    public DateTime StartDate
    {
        get => startDate;
        set
        {
            if (startDate == value)
                return;
            startDate = value;
            OnPropertyChanged();
        }
    }


    /// <summary>
    /// Runs its steps in a fixed order: the name first, then the flags and the service type, then
    /// ServicePeriods, which reads IsHoursMeasured, IsDayMeasured and ServiceType and therefore
    /// depends on them being set above.
    /// </summary>
    public ServiceItemViewModel(ServiceItem serviceItem, bool isSelected)
	{
        switch (serviceItem.ServiceType)
        {
            case ServiceType.El:
                Name = Strings.Gen_El;
                break;
            case ServiceType.Fjarrvarme:
                Name = Strings.Gen_Fjarrvarme;
                break;
            case ServiceType.Produktion:
                Name = Strings.Gen_Produktion;
                break;
            default:
                // Any ServiceType without a case here gets a fixed literal name instead of a
                // resource string.
                Name = "Saknar namn";
                break;
        }

        IsHoursMeasured = serviceItem.IsHourMeasured;
        IsDayMeasured = serviceItem.ShowDay;
        IsSelected = isSelected;
        ServiceType = serviceItem.ServiceType;
        IsEnabled = true;
        StartDate = serviceItem.StartDate;


        // All four period view models start unselected; only the ones placed in the list below are
        // exposed.
        var hour = new PeriodItemViewModel() { PeriodName = Strings.Gen_Hour, PeriodType = PeriodType.Hour, IsSelected = false };
        var day = new PeriodItemViewModel()  { PeriodName = Strings.Gen_Day, PeriodType = PeriodType.Day, IsSelected = false };
        var month = new PeriodItemViewModel() { PeriodName = Strings.Gen_Month, PeriodType = PeriodType.Month, IsSelected = false };
        var year = new PeriodItemViewModel() { PeriodName = Strings.Gen_Year, PeriodType = PeriodType.Year, IsSelected = false };

        // The finest granularity wins. Hour-measured gives hour, day, month and year.
        // Day-measured, or any Fjarrvarme service, gives day, month and year. Anything else gives
        // month and year. For example, a Fjarrvarme item with both flags false still gets three
        // periods.
        if (IsHoursMeasured)
        {
            ServicePeriods = new List<PeriodItemViewModel>() { hour, day, month, year };
        }
        else if (IsDayMeasured || ServiceType == ServiceType.Fjarrvarme)
        {
            ServicePeriods = new List<PeriodItemViewModel>() { day, month, year };
        }
        else
        {
            ServicePeriods = new List<PeriodItemViewModel>() { month, year };
        }
        

    }

    /// <summary>
    /// Returnerar en text i helptexten när användaren har valt att visa data från servicetypen eller inte
    /// </summary>
    public string HelpText
    {
        get
        {
            // Service types without a case here yield an empty string.
            return ServiceType switch
            {
                ServiceType.El => $"Elförbrukning, {(IsSelected ? "dölj" : "visa")} förbrukning el",
                ServiceType.Produktion => $"Elproduktion, {(IsSelected ? "dölj" : "visa")} producerad el",
                ServiceType.Fjarrvarme => $"Fjärrvärmeförbrukning, {(IsSelected ? "dölj" : "visa")} förbrukning fjärrvärme",
                _ => "",
            };
        }
    }

    /// <summary>
    /// The list is replaced as a whole; the setter compares references, so assigning the same
    /// instance raises no notification.
    /// </summary>
    List<PeriodItemViewModel> servicePeriods;
    public List<PeriodItemViewModel> ServicePeriods
    {
        get => servicePeriods;
        set
        {
            if (servicePeriods == value)
                return;
            servicePeriods = value;
            OnPropertyChanged();
        }
    }
}
