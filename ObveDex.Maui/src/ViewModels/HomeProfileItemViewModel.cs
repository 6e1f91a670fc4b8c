/*
 * Groups a home profile's questions into five lists of option item view models, each exposed as a
 * property that a bound view can list. Every setter follows the same pattern: it returns early
 * when handed the list it already holds, otherwise it stores the list and raises a change
 * notification under the property's own name.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ObveDex.Core;

namespace ObveDex.Maui.ViewModels
{
    public class HomeProfileItemViewModel : BaseViewModel
    {
        private List<HomeProfileOptionItemViewModel> _properties;
        private List<HomeProfileOptionItemViewModel> _cooking;
        private List<HomeProfileOptionItemViewModel> _appliances;
        private List<HomeProfileOptionItemViewModel> _coolingEquipments;
        private List<HomeProfileOptionItemViewModel> _extras;

        public List<HomeProfileOptionItemViewModel> Properties
        {
            get => _properties;
            set
            {
                // Equals on two lists compares references, so adding or removing items in the
                // current list raises no notification; only assigning a different list instance
                // does. The other four setters behave the same way.
                if (Equals(_properties, value)) return;
                _properties = value;
                OnPropertyChanged();
            }
        }

        public List<HomeProfileOptionItemViewModel> Cooking
        {
            get => _cooking;
            set
            {
                if (Equals(_cooking, value)) return;
                _cooking = value;
                OnPropertyChanged();
            }
        }

        public List<HomeProfileOptionItemViewModel> Appliances
        {
            get => _appliances;
            set
            {
                if (Equals(_appliances, value)) return;
                _appliances = value;
                OnPropertyChanged();
            }
        }

        public List<HomeProfileOptionItemViewModel> CoolingEquipments
        {
            get => _coolingEquipments;
            set
            {
                if (Equals(_coolingEquipments, value)) return;
                _coolingEquipments = value;
                OnPropertyChanged();
            }
        }

        public List<HomeProfileOptionItemViewModel> Extras
        {
            get => _extras;
            set
            {
                if (Equals(_extras, value)) return;
                _extras = value;
                OnPropertyChanged();
            }
        }
    }
}
