/*
 * Models a single home profile question: its label, data type and required flag, its answers for
 * text, single choice, multiple choice or number, and the limits or possible values it is answered
 * from. The data type and limits decide which input the view shows. A picker of generated limit
 * values is used when the range holds at most ten steps, and free entry when it holds more, so the
 * setters for data type and limits also announce these derived flags. The view pushes answers back
 * through UpdateValueCommand, which stores the chosen number or option text and clears the missing
 * input flag. A new multi-picker selection is turned into option values by UpdateValueStringMulti.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls;
using ObveDex.Core;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Maui.ViewModels
{
    public class HomeProfileOptionItemViewModel : BaseViewModel
    {
        private string _name;
        private string _key;
        private SIDataType _dataType;
        private bool _isRequired;
        private bool _isMissingInput;
        private string _valueString;
        private double? _valueNumber;
        private ValidatableObject<string> _validateNumber;
        private string _icon;
        private string _unit;
        private List<string> _valueStringMulti;
        private LimitsItemViewModel _limits;
        private List<PossibleValueItemViewModel> _possibleValues;
        private List<string> _possibleValuesMultiPicker;
        private List<DependentPropertyItemViewModel> _dependentProperties;
        private int _selectedValue;
        /// <summary>
        /// Items start visible until IsVisible is assigned false.
        /// </summary>
        private bool _isVisible = true;
        private double _selectedLimit;
        private string _requiredFieldText;

        public string Name
        {
            get => _name;
            set
            {
                // Setters compare with ordinal string equality, so values that differ only by case
                // still count as changes and raise a notification.
                if (string.Equals(_name, value, StringComparison.Ordinal)) return;
                _name = value;
                OnPropertyChanged();
            }
        }
        public string Key
        {
            get => _key;
            set
            {
                if (string.Equals(_key, value, StringComparison.Ordinal)) return;
                _key = value;
                OnPropertyChanged();
            }
        }
        public SIDataType DataType
        {
            get => _dataType;
            set
            {
                if (_dataType == value) return;
                _dataType = value;
                // ShowLimit, ShowSingleSelect, ShowMultipleSelect and ShowEntry are computed from
                // DataType and have no setters, so a bound view refreshes them only because they
                // are announced here.
                OnPropertyChanged(nameof(ShowLimit));
                OnPropertyChanged(nameof(ShowSingleSelect));
                OnPropertyChanged(nameof(ShowMultipleSelect));
                OnPropertyChanged(nameof(ShowEntry));
                OnPropertyChanged();
            }
        }
        public bool IsRequired
        {
            get => _isRequired;
            set
            {
                if (_isRequired == value) return;
                _isRequired = value;
                OnPropertyChanged();
            }
        }
        public bool IsMissingInput
        {
            get => _isMissingInput;
            set
            {
                if (_isMissingInput == value) return;
                _isMissingInput = value;
                OnPropertyChanged();
            }
        }
        public string ValueString
        {
            get => _valueString;
            set
            {
                if (string.Equals(_valueString, value, StringComparison.Ordinal)) return;
                _valueString = value;
                OnPropertyChanged();
            }
        }
        public double? ValueNumber
        {
            get => _valueNumber;
            set
            {
                if (Equals(_valueNumber, value)) return;
                _valueNumber = value;
                OnPropertyChanged();
            }
        }
        public ValidatableObject<string> ValidateNumber
        {
            get => _validateNumber;
            set
            {
                if (Equals(_validateNumber, value)) return;
                _validateNumber = value;
                // ValidateNumberLength reads through this object, so it is announced when the
                // object is replaced; edits inside the same object do not reach it from here.
                OnPropertyChanged(nameof(ValidateNumberLength));
                OnPropertyChanged();
            }
        }
        public string Icon
        {
            get => _icon;
            set
            {
                if (string.Equals(_icon, value, StringComparison.Ordinal)) return;
                _icon = value;
                OnPropertyChanged();
            }
        }
        public string Unit
        {
            get => _unit;
            set
            {
                if (string.Equals(_unit, value, StringComparison.Ordinal)) return;
                _unit = value;
                OnPropertyChanged();
            }
        }
        public List<string> ValueStringMulti
        {
            get => _valueStringMulti;
            set
            {
                if (Equals(_valueStringMulti, value)) return;
                _valueStringMulti = value;
                OnPropertyChanged();
            }
        }
        public LimitsItemViewModel Limits
        {
            get => _limits;
            set
            {
                if (Equals(_limits, value))
                    return;
                _limits = value;
                // MaxLimits, LimitValues, ShowLimit and ShowEntry are all computed from Limits, so
                // each is announced when a different limits object is assigned.
                OnPropertyChanged(nameof(MaxLimits));
                OnPropertyChanged(nameof(LimitValues));
                OnPropertyChanged(nameof(ShowLimit));
                OnPropertyChanged(nameof(ShowEntry));
                OnPropertyChanged();
            }
        }
        public int MaxLimits
        {
            get
            {
                // Uses the character count of Max's text form, so a Max of 250 gives 3; without
                // limits the count is 255.
                return Limits != null ? Limits.Max.ToString().Length : 255;
            }
        }

        /// <summary>
        /// Builds a new list from the current limits on every read, and the list is empty when
        /// Limits is null.
        /// </summary>
        public List<double> LimitValues => (List<double>)GenerateValuesFromLimits();

        public List<PossibleValueItemViewModel> PossibleValues
        {
            get => _possibleValues;
            set
            {
                if (Equals(_possibleValues, value)) return;
                _possibleValues = value;
                OnPropertyChanged();
            }
        }
        public List<string> PossibleValuesMultiPicker
        {
            get => _possibleValuesMultiPicker;
            set
            {
                if (Equals(_possibleValuesMultiPicker, value)) return;
                _possibleValuesMultiPicker = value;
                OnPropertyChanged();
            }
        }

        public List<DependentPropertyItemViewModel> DependentProperties
        {
            get => _dependentProperties;
            set
            {
                if (Equals(_dependentProperties, value)) return;
                _dependentProperties = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Holds the index of the chosen entry in PossibleValues for a single choice, which
        /// UpdateValueCommand reads to pick the option text.
        /// </summary>
        public int SelectedPropertyItem
        {
            get => _selectedValue;
            set
            {
                if (_selectedValue == value) return;
                _selectedValue = value;
                OnPropertyChanged();
            }
        }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible == value) return;
                _isVisible = value;
                OnPropertyChanged();
            }
        }

        private List<int> _selectedValuesMultiPicker;
        public List<int> SelectedValuesMultiPicker
        {
            get => _selectedValuesMultiPicker;
            set
            {
                // Compares list references, so changing the current list in place neither notifies
                // nor rebuilds ValueStringMulti; a new list must be assigned.
                if (_selectedValuesMultiPicker != value)
                {
                    _selectedValuesMultiPicker = value;
                    OnPropertyChanged();
                    UpdateValueStringMulti();
                }
            }
        }

        public double SelectedLimit
        {
            get => _selectedLimit;
            set
            {
                if (_selectedLimit == value) return;
                _selectedLimit = value;
                OnPropertyChanged();
            }
        }

        public bool ShowLimit
        {
            // The picker is used when the range spans at most ten steps. Min 0, Max 10, Step 1
            // gives 10 and shows a picker of 11 values, while ShowEntry takes the cases above ten.
            // Both stay false for other data types or when Limits is null.
            get { return DataType.Equals(SIDataType.Number) && Limits != null && ((Limits.Max - Limits.Min) / Limits.Step) <= 10; }
        }

        public bool ShowSingleSelect
        {
            get { return DataType.Equals(SIDataType.SingleSelect); }
        }

        public bool ShowMultipleSelect
        {
            get { return DataType.Equals(SIDataType.MultipleSelect); }
        }

        public int ValidateNumberLength
        {
            get { return ValidateNumber.Value != null ? ValidateNumber.Value.Length : 0; }
        }

        public bool ShowEntry
        {
            get
            {
                // Exact complement of ShowLimit for number questions with limits: Min 0, Max 100,
                // Step 5 gives 20, which is above ten, so free entry is shown.
                if (DataType.Equals(SIDataType.Number) && Limits != null && (Limits.Max - Limits.Min) / Limits.Step > 10)
                {
                    return true;
                }
                
                return false;
            }
        }

        private void UpdateValueStringMulti()
        {
            // No option text can be looked up without PossibleValues, so the previous
            // ValueStringMulti is left as it is.
            if (PossibleValues == null)
            {
                return; // Ensure PossibleValues is initialized
            }

            // Refills the existing list rather than assigning a new one, so no change notification
            // is raised for ValueStringMulti; a question without answers starts a new list.
            ValueStringMulti ??= new List<string>();
            ValueStringMulti.Clear();
            foreach (var index in SelectedValuesMultiPicker)
            {
                // Indexes outside PossibleValues are skipped and the order follows the selection:
                // with values a, b, c and selection 2, 5, 0 the result is c, a.
                if (index >= 0 && index < PossibleValues.Count)
                {
                    ValueStringMulti.Add(PossibleValues[index].Value);
                }
            }
        }

        private System.Windows.Input.ICommand updateValueCommand;
        public System.Windows.Input.ICommand UpdateValueCommand
        {
            // The command is created on first read and cached, so every binding shares one
            // instance.
            get => updateValueCommand ?? (updateValueCommand = new Command(async (object param) =>
                {
                    double value;
                    // A validatable entry is validated and clears the missing input flag once its
                    // text is non-empty. It is neither a double nor an item, so the next check
                    // then ends the call.
                    if (param is ValidatableObject<string> tempValue)
                    {
                        tempValue.Validate();
                        if (tempValue.Value != "")
                            IsMissingInput = false;
                    }

                    if (!(param is double) && !(param is HomeProfileOptionItemViewModel)) return;

                    // A double is stored as the number answer unchanged.
                    switch (param is double)
                    {
                        case true:
                            value = (double)param;
                            ValueNumber = value;
                            break;
                        default:
                            if (param is HomeProfileOptionItemViewModel model)
                            {
                                // For an item, the flag check uses this item's
                                // SelectedPropertyItem, which starts at 0 and passes unless set to
                                // -1. The answer is read from the passed item: SelectedLimit for a
                                // number question, or the option at its SelectedPropertyItem for a
                                // single choice. Other data types change nothing.
                                if (model.DataType.Equals(SIDataType.Number))
                                {
                                    if (SelectedPropertyItem > -1)
                                    {
                                        IsMissingInput = false;
                                    }

                                    ValueNumber = model.SelectedLimit;
                                }
                                else if (model.DataType.Equals(SIDataType.SingleSelect))
                                {
                                    if (SelectedPropertyItem > -1)
                                    {
                                        IsMissingInput = false;
                                    }

                                    // The passed item's index must lie within its PossibleValues;
                                    // for example, index 1 of options x, y stores y.
                                    if (model.SelectedPropertyItem > -1)
                                        ValueString = model.PossibleValues[model.SelectedPropertyItem].Value;
                                }
                            }

                            break;
                    }
                }
                )); }

        private IEnumerable<double> GenerateValuesFromLimits()
        {
            // Starts at Min and adds Step while the value stays at or below Max: Min 1, Max 3,
            // Step 0.5 yields 1, 1.5, 2, 2.5, 3.
            var limits = new List<double>();
            if (Limits != null)
            {
                for (decimal i = (decimal)Limits.Min; i <= (decimal)Limits.Max; i += (decimal)Limits.Step)
                {
                    limits.Add((double)i);
                }
            }
            return limits;
        }

        public string RequiredFieldText
        {
            get => _requiredFieldText;
            // Only code in the same assembly can set the text; bindings can still read it.
            internal set
            {
                if (string.Equals(_requiredFieldText, value, StringComparison.Ordinal)) return;

                _requiredFieldText = value;
                OnPropertyChanged();
            }
        }
    }
}
