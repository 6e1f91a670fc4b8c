/*
 * Wraps a ServiceItem as a selectable tile model. The constructor picks a localized name, tile
 * colour and hour-measurement flag from the service type, then copies the selection state and
 * start date. HelpText builds a spoken phrase from the type and the current selection. The
 * declared event is how bound views hear of changes.
 */
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Enums;
using ObveDex.Resources;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace ObveDex.ViewModels
{
    public class ServiceItemViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// serviceItem must not be null: its ServiceType is read first, so a null argument throws
        /// before any property is set.
        /// </summary>
        public ServiceItemViewModel(ServiceItem serviceItem, bool isSelected)
        {
            switch (serviceItem.ServiceType)
            {
                case ServiceType.Electricity:
                    Name = Strings.Gen_El;
                    BackgroundColor = Color.FromHex("#00a9e0");
                    IsHoursMeasured = serviceItem.IsHourMeasured;
                    break;
                case ServiceType.DistrictHeating:
                    Name = Strings.Gen_Fjarrvarme;
                    BackgroundColor = Color.FromHex("#f4633a");
                    IsHoursMeasured = serviceItem.IsHourMeasured;
                    break;
                case ServiceType.Production:
                    Name = Strings.Gen_Produktion;
                    BackgroundColor = Color.FromHex("#a7a8aa");
                    IsHoursMeasured = serviceItem.IsHourMeasured;
                    break;
                // An unrecognised service type keeps IsHoursMeasured at its default of false and
                // gets a fixed fallback name on a black tile.
                default:
                    Name = "Saknar namn";
                    BackgroundColor = Color.Black;
                    break;
            }
            IsSelected = isSelected;
            ServiceType = serviceItem.ServiceType;
            // Every tile starts enabled, whatever its type or selection.
            IsEnabled = true;
            StartDate = serviceItem.StartDate;
        }

        public string Name { get; set; }
        public ServiceType ServiceType { get; set; }
        public Color BackgroundColor { get; set; }
        public bool IsSelected { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsHoursMeasured { get; set; }
        public bool IsDayMeasured { get; set; }
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Computed on every read, so the second phrase follows IsSelected: a selected tile's text
        /// offers to hide the service and an unselected one offers to show it. An unknown type
        /// yields an empty string.
        /// </summary>
        public string HelpText
        {
            get
            {
                switch (ServiceType)
                {
                    case ServiceType.Electricity:
                        return $"Elförbrukning, {(IsSelected ? "dölj" : "visa")} förbrukning el";
                    case ServiceType.Production:
                        return $"Elproduktion, {(IsSelected ? "dölj" : "visa")} producerad el";
                    case ServiceType.DistrictHeating:
                        return $"Fjärrvärmeförbrukning, {(IsSelected ? "dölj" : "visa")} förbrukning fjärrvärme";
                    default:
                        return "";
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
