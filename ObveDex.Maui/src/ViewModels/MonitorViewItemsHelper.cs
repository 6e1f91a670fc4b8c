/*
 * Turns a MonitorTriggedItem into a row view model with Swedish text. It first checks whether
 * consumption fell below the lower limit, then whether it rose above the upper limit. When neither
 * applies, or a value is missing, the main text and both date strings stay empty. Only the
 * notification date feeds DateLabelText.
 */
using ObveDex.Core.Models.AppItems;

namespace ObveDex.Maui.ViewModels;
public static class MonitorViewItemsHelper
{
    public static MonitorTriggedViewItemViewModel MapMonitorTriggedViewItemViewModel(MonitorTriggedItem monitorTriggedItem)
    {
        string mainText = "";
        string Date = "";
        string acessibilityDate = "";
        // Int32 "d" gives the plain day number, so day 5 becomes "5", followed by a space and the
        // lowercased GetMonthName result.
        string helpText = (monitorTriggedItem.NotificationDate.Day.ToString("d")) + " " + monitorTriggedItem.NotificationDate.Date.GetMonthName().ToLower();

        // The lower limit is tested first, so it wins if both limits could match.
        if (monitorTriggedItem.Consumption.HasValue && monitorTriggedItem.LowerLimit.HasValue && monitorTriggedItem.Consumption < monitorTriggedItem.LowerLimit)
        {
            // Custom format for day, then a literal slash, then month, without leading zeros: 5
            // March becomes "5/3".
            var date = monitorTriggedItem.ReadingDate.ToString("d'/'M");
            // Standard "M" format uses the current culture's month-day pattern for the spoken
            // date.
            var acessibilityDateOut = monitorTriggedItem.ReadingDate.ToString("M");

            mainText = $"Din elförbrukning var lägre än **{monitorTriggedItem.LowerLimit.Value} kWh.**";
            Date = date + ".";
            acessibilityDate = acessibilityDateOut + ".";
        }
        else if (monitorTriggedItem.Consumption.HasValue && monitorTriggedItem.UpperLimit.HasValue && monitorTriggedItem.Consumption > monitorTriggedItem.UpperLimit)
        {
            var date = monitorTriggedItem.ReadingDate.ToString("d'/'M");
            var acessibilityDateOut = monitorTriggedItem.ReadingDate.ToString("M");

            mainText = $"Din elförbrukning var högre än **{monitorTriggedItem.UpperLimit.Value} kWh.**";
            Date = date + ".";
            acessibilityDate = acessibilityDateOut + ".";
        }

        // The visible row reads "Bevakning", the main text, " den " and then the short date.
        // IsUnseen is the inverse of IsSeen.
        return new MonitorTriggedViewItemViewModel
        {
            Id = monitorTriggedItem.Id,
            ReadingDate = monitorTriggedItem.ReadingDate,
            NotificationDate = monitorTriggedItem.NotificationDate,

            FirstLabelText = "Bevakning",
            SecondLabelText = mainText,
            ThirdLabelText = " den ",
            FourthLabelText = Date,
            AcessibilityLabelText = acessibilityDate,
            DateLabelText = helpText,
            IsUnseen = !monitorTriggedItem.IsSeen
        };
    }
}
