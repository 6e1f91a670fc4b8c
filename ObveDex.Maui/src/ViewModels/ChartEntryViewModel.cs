/*
 * Holds one chart entry's display values, all set by the caller after construction, and builds a
 * spoken description from them.
 */
using ObveDex.Core.Models.Enums;
using System.ComponentModel;

namespace ObveDex.Maui.ViewModels
{
    public class ChartEntryViewModel : INotifyPropertyChanged
    {
        public ChartEntryViewModel()
        {
        }

        public int Id { get; set; }
        public string Value { get; set; }
        public string Date { get; set; }
        public Color BackgroundColor { get; set; }
        public Color TextColor { get; set; }

        /// <summary>
        /// Id doubles as the service type. It is cast to ServiceType, so an entry must carry that
        /// enum's numeric value, and any other Id gives an empty help text. Date and Value are
        /// inserted as already formatted strings.
        /// </summary>
        public string HelpText
        {
            get
            {
                switch ((ServiceType)Id)
                {
                    case ServiceType.El:
                        return $"Elförbrukning för {Date}, {Value}";
                    case ServiceType.Produktion:
                        return $"Elproduktion för {Date}, {Value}";
                    case ServiceType.Fjarrvarme:
                        return $"Fjärrvärmeförbrukning för {Date}, {Value}";
                    default:
                        return "";
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
