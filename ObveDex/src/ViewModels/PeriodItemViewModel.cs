/*
 * Describes one period choice for a picker. The caller sets PeriodName and PeriodType after
 * construction, and IconName is derived from PeriodType on each read.
 */
using ObveDex.Core.Models.Enums;
using System.ComponentModel;

namespace ObveDex.ViewModels
{
    public class PeriodItemViewModel : INotifyPropertyChanged
    {
        public PeriodItemViewModel()
        {
        }

        public string PeriodName { get; set; }
        public PeriodType PeriodType { get; set; }

        /// <summary>
        /// Maps each period type to a lowercase icon key. Any other value returns an empty string,
        /// so no icon name is given.
        /// </summary>
        public string IconName
        {
            get
            {
                switch (PeriodType)
                {
                    case PeriodType.Hour:
                        return "hour";
                    case PeriodType.Day:
                        return "day";
                    case PeriodType.Month:
                        return "month";
                    case PeriodType.Year:
                        return "year";
                    default:
                        return "";
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
