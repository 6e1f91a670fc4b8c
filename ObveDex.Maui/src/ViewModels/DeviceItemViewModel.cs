/*
 * Holds the displayable state of one device as bindable properties. Each property is backed by a
 * private field and calls OnPropertyChanged only when the new value differs from the stored one.
 * Identity, connection, optimization and list-position values are stored as given. IsCar,
 * IsCharger and IsHeater are computed from ProductType, so its setter also announces them. Nested
 * view models for measurements, settings, insights and status are held by reference and replaced
 * whole, and the selected Status is kept apart from the per-instance list of three status options.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ObveDex.Core.Models;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Maui.ViewModels
{
    /// <summary>
    /// Nothing here loads or saves data; a caller fills the properties, and no setter checks
    /// another, so combinations such as OptimizationEnabled true with OptimizationSupported false
    /// are stored as given.
    /// </summary>
    public class DeviceItemViewModel : BaseViewModel
    {
        /// <summary>
        /// DebuggerBrowsable Never hides each backing field from the debugger's variable views, so
        /// only the matching public property shows there.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _deviceId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _customDeviceName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _logoUrl;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _carImageUrl;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ProductType _productType;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _integration;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _manufacturer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _connected;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _missingLocation;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private MeasurementItemViewModel _measurements;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _pending;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _optimizationSupported;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _unsupportedReason;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _optimizationEnabled;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isBroken;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isLastItem;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SettingsItemViewModel _settings;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private InsightsItemViewModel _insights;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private StatusItemViewModel _status;

        /// <summary>
        /// A field initializer builds this list, so every device item gets its own three
        /// StatusItemViewModel objects, with Value 0, 1 and 2 paired with the labels in Name.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<StatusItemViewModel> _statusList = new()
        {
            new StatusItemViewModel() { Name = "Aktiv", Value = 0 },
            new StatusItemViewModel() { Name = "Pausad (24h)", Value = 1 },
            new StatusItemViewModel() { Name = "Inaktiv", Value = 2 },
        };

        public string DeviceId
        {
            get => _deviceId;
            set
            {
                // Ordinal comparison means a change in letter case alone, such as "abc" to "ABC",
                // counts as a new value and notifies, while two nulls compare equal and are
                // skipped.
                if (string.Equals(_deviceId, value, StringComparison.Ordinal))
                {
                    return;
                }

                _deviceId = value;
                // The notification is raised only after the field is written, so a handler reading
                // DeviceId sees the new value.
                OnPropertyChanged(nameof(DeviceId));
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal))
                {
                    return;
                }

                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public string CustomDeviceName
        {
            get => _customDeviceName;
            set
            {
                if (string.Equals(_customDeviceName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _customDeviceName = value;
                OnPropertyChanged(nameof(CustomDeviceName));
            }
        }

        public string LogoUrl
        {
            get => _logoUrl;
            set
            {
                if (string.Equals(_logoUrl, value, StringComparison.Ordinal))
                {
                    return;
                }

                _logoUrl = value;
                OnPropertyChanged(nameof(LogoUrl));
            }
        }

        public string CarImageUrl
        {
            get => _carImageUrl;
            set
            {
                if (string.Equals(_carImageUrl, value, StringComparison.Ordinal))
                {
                    return;
                }

                _carImageUrl = value;
                OnPropertyChanged(nameof(CarImageUrl));
            }
        }

        public ProductType ProductType
        {
            get => _productType;
            set
            {
                // Setting the same product type again raises nothing for ProductType or for the
                // three derived flags.
                if (_productType == value)
                {
                    return;
                }

                _productType = value;
                // IsCar, IsCharger and IsHeater have no fields or setters, so this setter is the
                // only place their bindings learn of a change. Without these calls a view would
                // keep showing the old product kind. Example: Car to Heater turns IsCar from true
                // to false and IsHeater from false to true.
                OnPropertyChanged(nameof(IsCar));
                OnPropertyChanged(nameof(IsCharger));
                OnPropertyChanged(nameof(IsHeater));
                OnPropertyChanged(nameof(ProductType));
            }
        }

        public bool IsCar
        {
            get
            {
                // ProductType names the property on the left and the enum type inside Equals. When
                // the property holds any member other than Car, Charger or Heater, all three flags
                // are false.
                return ProductType.Equals(ProductType.Car);
            }
        }

        public bool IsCharger
        {
            get
            {
                return ProductType.Equals(ProductType.Charger);
            }
        }

        public bool IsHeater
        {
            get
            {
                return ProductType.Equals(ProductType.HeatPump);
            }
        }

        public string Integration
        {
            get => _integration;
            set
            {
                if (string.Equals(_integration, value, StringComparison.Ordinal))
                {
                    return;
                }

                _integration = value;
                OnPropertyChanged(nameof(Integration));
            }
        }

        public string Manufacturer
        {
            get => _manufacturer;
            set
            {
                if (string.Equals(_manufacturer, value, StringComparison.Ordinal))
                {
                    return;
                }

                _manufacturer = value;
                OnPropertyChanged(nameof(Manufacturer));
            }
        }

        public bool Connected
        {
            get => _connected;
            set
            {
                if (_connected == value)
                {
                    return;
                }

                _connected = value;
                OnPropertyChanged(nameof(Connected));
            }
        }

        public bool MissingLocation
        {
            get => _missingLocation;
            set
            {
                if (_missingLocation == value)
                {
                    return;
                }

                _missingLocation = value;
                OnPropertyChanged(nameof(MissingLocation));
            }
        }

        public MeasurementItemViewModel Measurements
        {
            get => _measurements;
            set
            {
                // Equals(object, object) is true for the same reference or two nulls and otherwise
                // uses the type's own Equals. So unless MeasurementItemViewModel overrides it, a
                // new instance with identical contents still counts as a change and notifies.
                if (Equals(_measurements, value))
                {
                    return;
                }

                _measurements = value;
                OnPropertyChanged(nameof(Measurements));
            }
        }

        public bool Pending
        {
            get => _pending;
            set
            {
                if (_pending == value)
                {
                    return;
                }

                _pending = value;
                OnPropertyChanged(nameof(Pending));
            }
        }

        /// <summary>
        /// Gets or sets whether or not the device is capable of optimization.
        /// </summary>
        public bool OptimizationSupported
        {
            get => _optimizationSupported;
            set
            {
                if (_optimizationSupported == value)
                {
                    return;
                }

                _optimizationSupported = value;
                OnPropertyChanged(nameof(OptimizationSupported));
            }
        }

        /// <summary>
        /// Gets or sets the reason why the device is not supported.
        /// </summary>
        public string UnsupportedReason
        {
            get => _unsupportedReason;
            set
            {
                if (string.Equals(_unsupportedReason, value, StringComparison.Ordinal))
                {
                    return;
                }

                // Nothing clears this when OptimizationSupported changes; both values are kept
                // exactly as the caller sets them.
                _unsupportedReason = value;
                OnPropertyChanged(nameof(UnsupportedReason));
            }
        }

        public bool OptimizationEnabled
        {
            get => _optimizationEnabled;
            set
            {
                if (_optimizationEnabled == value)
                {
                    return;
                }

                _optimizationEnabled = value;
                OnPropertyChanged(nameof(OptimizationEnabled));
            }
        }

        public bool IsBroken
        {
            get => _isBroken;
            set
            {
                if (_isBroken == value)
                {
                    return;
                }

                _isBroken = value;
                OnPropertyChanged(nameof(IsBroken));
            }
        }

        /// <summary>
        /// Property used to indicate whether or not this item is the last item.
        /// </summary>
        public bool IsLastItem
        {
            get => _isLastItem;
            set
            {
                if (_isLastItem == value)
                {
                    return;
                }

                // Nothing here derives this from a list, so adding or moving items leaves an
                // earlier true value in place until a caller changes it.
                _isLastItem = value;
                OnPropertyChanged(nameof(IsLastItem));
            }
        }

        public SettingsItemViewModel Settings
        {
            get => _settings;
            set
            {
                if (Equals(_settings, value))
                {
                    return;
                }

                // Only replacing the object notifies here; changes made inside the current
                // SettingsItemViewModel raise nothing on Settings.
                _settings = value;
                OnPropertyChanged(nameof(Settings));
            }
        }

        public InsightsItemViewModel Insights
        {
            get => _insights;
            set
            {
                if (Equals(_insights, value))
                {
                    return;
                }

                // Replacing the object notifies bindings on Insights itself, while updates to its
                // counts and amounts notify through its own properties.
                _insights = value;
                OnPropertyChanged(nameof(Insights));
            }
        }

        public StatusItemViewModel Status
        {
            get => _status;
            set
            {
                // Status starts as null and is not tied to StatusList. Assigning one of the list's
                // instances keeps it equal to a list entry, but a new StatusItemViewModel with the
                // same Name and Value matches only if that type overrides Equals.
                if (Equals(_status, value))
                {
                    return;
                }

                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        public List<StatusItemViewModel> StatusList
        {
            get => _statusList;
            set
            {
                // Replacing the list notifies, but adding or removing entries in the existing List
                // raises nothing, because List<T> has no change events.
                if (Equals(_statusList, value))
                {
                    return;
                }

                _statusList = value;
                OnPropertyChanged(nameof(StatusList));
            }
        }
    }
}
