/*
 * Holds one set of readings for a vehicle or home device as nullable values, so a reading that is
 * absent stays null instead of zero. Each setter raises a change notification only when the value
 * really changes. Three read-only texts are computed from Plugged and Charging on every read. For
 * that reason the Plugged and Charging setters also notify those texts; without this, bound labels
 * would keep showing the old state.
 */
using System;

namespace ObveDex.Maui.ViewModels
{
    public class MeasurementItemViewModel : BaseViewModel
    {
        private int? hotWaterTemperature;
        private int? indoorTemperature;
        private decimal? power;
        private bool? plugged;
        private bool? charging;
        private decimal? stateOfCharge;
        private int? stateOfChargePercentage;
        private decimal? odometer;
        private decimal? range;

        /// <summary>
        /// Equals on the boxed nullables compares values, so assigning the same reading again
        /// raises nothing.
        /// </summary>
        public int? HotWaterTemperature { get => hotWaterTemperature; set { if (Equals(hotWaterTemperature, value)) return; hotWaterTemperature = value; OnPropertyChanged(nameof(HotWaterTemperature)); } }

        public int? IndoorTemperature { get => indoorTemperature; set { if (Equals(indoorTemperature, value)) return; indoorTemperature = value; OnPropertyChanged(nameof(IndoorTemperature)); } }
        public decimal? Power { get => power; set { if (Equals(power, value)) return; power = value; OnPropertyChanged(nameof(Power)); } }
        /// <summary>
        /// On any real change, all three computed texts are notified before Plugged itself.
        /// </summary>
        public bool? Plugged { get => plugged; set { if (Equals(plugged, value)) return; plugged = value; OnPropertyChanged(nameof(ChargingInformation)); OnPropertyChanged(nameof(ChargingInformationShort)); OnPropertyChanged(nameof(ChargingInformationWidget)); OnPropertyChanged(nameof(Plugged)); } }
        public bool? Charging { get => charging; set { if (Equals(charging, value)) return; charging = value; OnPropertyChanged(nameof(ChargingInformation)); OnPropertyChanged(nameof(ChargingInformationShort)); OnPropertyChanged(nameof(ChargingInformationWidget)); OnPropertyChanged(nameof(Charging)); } }
        public decimal? StateOfCharge { get => stateOfCharge; set { if (Equals(stateOfCharge, value)) return; stateOfCharge = value; OnPropertyChanged(nameof(StateOfCharge)); } }
        public int? StateOfChargePercentage { get => stateOfChargePercentage; set { if (Equals(stateOfChargePercentage, value)) return; stateOfChargePercentage = value; OnPropertyChanged(nameof(StateOfChargePercentage)); } }
        public decimal? Odometer { get => odometer; set { if (Equals(odometer, value)) return; odometer = value; OnPropertyChanged(nameof(Odometer)); } }
        public decimal? Range { get => range; set { if (Equals(range, value)) return; range = value; OnPropertyChanged(nameof(Range)); } }

        public string ChargingInformation
        {
            get
            {
                // Only an explicit false counts as not connected, and a null Plugged does not.
                // This check comes before Charging, so Plugged false with Charging true still
                // reports not connected.
                if (Plugged != null && Plugged.Value == false)
                {
                    return "Enheten är inte ansluten just nu.";
                }
                else if (Charging != null && Charging.Value == true)
                {
                    return "Laddning pågår.";
                }
                else
                {
                    // Reached when Plugged is true or null and Charging is false or null, so an
                    // unknown charging state reads as paused waiting for a lower price.
                    return "Laddning pausad i väntan på lägre elpris.";
                }
            }
        }
        public string ChargingInformationShort
        {
            get
            {
                // Uses the same order of checks as ChargingInformation, so the long and short
                // texts always describe the same state.
                if (Plugged != null && Plugged.Value == false)
                {
                    return "(ej ansluten)";
                }
                else if (Charging != null && Charging.Value == true)
                {
                    return "(laddar)";
                }
                else
                {
                    return "(pausad)";
                }
            }
        }
        /// <summary>
        /// Unlike the other two texts, this one separates Charging false from Charging null and
        /// gives each its own waiting text.
        /// </summary>
        public string ChargingInformationWidget
        {
            get
            {
                if (Plugged != null && Plugged.Value == false)
                {
                    // The leading spaces are part of the returned text, so editing them changes
                    // exactly what the widget shows.
                    return "     Ingen anslutning";
                }
                else if (Charging != null && Charging.Value == true)
                {
                    return "Laddar";
                }
                else if (Charging != null && Charging.Value == false)
                {
                    return "  Inväntar  bättre pris";
                }
                else
                {
                    return "inväntar bra pris";
                }
            }
        }
    }
}
