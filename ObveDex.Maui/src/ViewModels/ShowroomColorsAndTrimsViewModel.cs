/*
 * Bindable item view models: a manufacturer with its list of models, one model, and a cost and
 * savings pair. Every setter returns early when the new value equals the stored one. Otherwise it
 * stores the value and calls OnPropertyChanged with no argument, which names the property through
 * the caller's member name. Bindings are therefore notified only on real changes. Strings are
 * compared ordinally, enums and bools with ==, and the models collection with Equals.
 */
using System;
using System.Collections.ObjectModel;
using MvvmHelpers;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Maui.ViewModels
{
    public class CompatibleManufacturerItemViewModel : BaseViewModel
    {
        private string _manufacturerId;
        private string _name;
        private ProductType _productType;
        private string _logoUrl;
        private string _aggregator;
        private bool _isLastItem;
        private string _manufacturerState;
        /// <summary>
        /// Replacing this collection raises Models; adding or removing items is reported by the
        /// collection's own change events.
        /// </summary>
        private ObservableCollection<CompatibleModelItemViewModel> _models;

        public string ManufacturerId
        {
            get => _manufacturerId;
            // Ordinal comparison is case-sensitive, so "abc" to "ABC" counts as a change and
            // notifies, while null to null counts as equal and returns early.
            set { if (string.Equals(_manufacturerId, value, StringComparison.Ordinal)) return; _manufacturerId = value; OnPropertyChanged(); }
        }

        public string Name
        {
            get => _name;
            set { if (string.Equals(_name, value, StringComparison.Ordinal)) return; _name = value; OnPropertyChanged(); }
        }

        public ProductType ProductType
        {
            get => _productType;
            set { if (_productType == value) return; _productType = value; OnPropertyChanged(); }
        }

        public string LogoUrl
        {
            get => _logoUrl;
            set { if (string.Equals(_logoUrl, value, StringComparison.Ordinal)) return; _logoUrl = value; OnPropertyChanged(); }
        }

        public string Aggregator
        {
            get => _aggregator;
            set { if (string.Equals(_aggregator, value, StringComparison.Ordinal)) return; _aggregator = value; OnPropertyChanged(); }
        }

        public bool IsLastItem
        {
            get => _isLastItem;
            // Nothing here derives this flag from the list. Whoever fills the list must set it,
            // and must update it if items are added or removed later.
            set { if (_isLastItem == value) return; _isLastItem = value; OnPropertyChanged(); }
        }

        public string ManufacturerState
        {
            get => _manufacturerState;
            set { if (string.Equals(_manufacturerState, value, StringComparison.Ordinal)) return; _manufacturerState = value; OnPropertyChanged(); }
        }

        public ObservableCollection<CompatibleModelItemViewModel> Models
        {
            get => _models;
            // For an ObservableCollection, Equals is reference equality. A new collection holding
            // the same items still notifies, while assigning the same instance again does not.
            set { if (Equals(_models, value)) return; _models = value; OnPropertyChanged(); }
        }
    }

    /// <summary>
    /// A single model entry in a manufacturer's Models list, with its name, product type and
    /// feature flags.
    /// </summary>
    public class CompatibleModelItemViewModel : BaseViewModel
    {
        private string _name;
        private ProductType _productType;
        private bool _optimizationEnabled;
        private bool _odometerAvailable;
        private bool _chargingStatusAvailable;
        private bool _batteryStateAvailable;
        private bool _isLastItem;

        public string Name
        {
            get => _name;
            set { if (string.Equals(_name, value, StringComparison.Ordinal)) return; _name = value; OnPropertyChanged(); }
        }

        public ProductType ProductType
        {
            get => _productType;
            set { if (_productType == value) return; _productType = value; OnPropertyChanged(); }
        }

        public bool OptimizationEnabled
        {
            get => _optimizationEnabled;
            // Each flag setter notifies only when the value actually flips between true and false.
            set { if (_optimizationEnabled == value) return; _optimizationEnabled = value; OnPropertyChanged(); }
        }

        public bool OdometerAvailable
        {
            get => _odometerAvailable;
            set { if (_odometerAvailable == value) return; _odometerAvailable = value; OnPropertyChanged(); }
        }

        public bool ChargingStatusAvailable
        {
            get => _chargingStatusAvailable;
            set { if (_chargingStatusAvailable == value) return; _chargingStatusAvailable = value; OnPropertyChanged(); }
        }

        public bool BatteryStateAvailable
        {
            get => _batteryStateAvailable;
            set { if (_batteryStateAvailable == value) return; _batteryStateAvailable = value; OnPropertyChanged(); }
        }

        public bool IsLastItem
        {
            get => _isLastItem;
            set { if (_isLastItem == value) return; _isLastItem = value; OnPropertyChanged(); }
        }
    }

    /// <summary>
    /// Nothing in this class computes or relates Cost and Savings; both are assigned from outside.
    /// </summary>
    public class DeviceCostAndSavingsItemViewModel : BaseViewModel
    {
        private double cost;
        private double savings;

        public double Cost
        {
            get => cost;
            // This is an exact == comparison on doubles. 0.1 + 0.2 against a stored 0.3 counts as
            // a change. NaN never equals itself, so assigning NaN again always raises the
            // notification.
            set { if (cost == value) return; cost = value; OnPropertyChanged(); }
        }

        public double Savings
        {
            get => savings;
            set { if (savings == value) return; savings = value; OnPropertyChanged(); }
        }
    }
}
