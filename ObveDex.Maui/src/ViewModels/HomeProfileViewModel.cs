/*
 * Backs a page for editing a home profile. It loads the profile and its completion percentage for
 * the current subscription, and turns each option of the service model into an editable item view
 * model. It then maps the edited items back to the service model for saving. OnAppearing and the
 * subscription-change handler both load the profile and attach a value-change handler to every
 * item of the Properties list, and Disappearing detaches it from the current profile. A changed
 * ValueString on one of those items recomputes visibility across all five lists. The send command
 * checks the Properties items, saves through UpdateHomeProfile and then offers a popup to go back
 * or keep editing, while IsBusyLoadingUI keeps the two commands from overlapping.
 */
using System.ComponentModel;
using System.Net.Http.Json;
using MvvmHelpers;
using ObveDex.Core.Helpers;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.AppItems.SmartInsightsItems;
using ObveDex.Core.Models.Dtos;
using ObveDex.Core.Models.Enums;
using ObveDex.Core;
using ObveDex.Maui.Controls.CustomPopups;
using ObveDex.Maui.Helpers;
using System.Windows.Input;
using Newtonsoft.Json;
using CommunityToolkit.Maui.Views;

namespace ObveDex.Maui.ViewModels
{
    public partial class HomeProfileViewModel : BaseViewModel
    {
        /// <summary>
        /// Both commands are built on first read of their properties and cached here, so bindings
        /// always get the same instance.
        /// </summary>
        private ICommand sendHomeProfileCommand;
        private ICommand openEventsCommand;

        /// <summary>
        /// Backing field of IsBusyLoadingUI. Both commands share this one flag, so while either
        /// runs, the other returns at once.
        /// </summary>
        private bool isBusyLoadingUI;
        private readonly ISmartInsightsService _smartInsightsService;

        private HomeProfileItemViewModel homeProfile;
        private string homeProfileButtonText;
        private string multiSelectionPickerText;
        private int? homeProfileCompletion;
        private bool isMissingInput;
        /// <summary>
        /// Created up front and only replaced through a private setter, so the send command can
        /// Clear and Add without a null check.
        /// </summary>
        private ObservableRangeCollection<string> missingValueList = new ObservableRangeCollection<string>();

        /// <summary>
        /// Subscribing here lets a subscription switch reload the profile for the new
        /// subscription's services while the page is alive.
        /// </summary>
        public HomeProfileViewModel(ISmartInsightsService smartInsightsService)
        {
            _smartInsightsService = smartInsightsService;
            SubscriptionService.CurrentSubscriptionChanged += SubscriptionService_CurrentSubscriptionChanged;
        }
        
        /// <summary>
        /// Being async void, this method cannot pass failures to its caller, so every exception is
        /// shown in a dialog here. IsBusy stays true for the whole load and is reset in finally
        /// even on failure. Handlers go only on Properties items, because only their value changes
        /// drive visibility in UpdateVisibilityForAllItems.
        /// </summary>
        public override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                IsBusy = true;
                // LoadHomeProfileAsync returns an empty view model rather than null when the
                // service gives nothing back, and it replaces the earlier HomeProfile object.
                HomeProfile = await LoadHomeProfileAsync();
                if (HomeProfile != null)
                {
                    foreach (var item in HomeProfile.Properties)
                    {
                        item.PropertyChanged += OnHomeProfileOptionItemPropertyChanged;
                    }
                }
            }
            catch (Exception ex)
            {
                ShowExceptionDialog(ex, true);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Detaches the handlers that OnAppearing put on the items of the current HomeProfile. A
        /// failure here is only logged, not shown, since the page is leaving.
        /// </summary>
        public override void Disappearing()
        {
            try
            {
                base.Disappearing();

                if (HomeProfile != null)
                {
                    foreach (var item in HomeProfile.Properties)
                    {
                        item.PropertyChanged -= OnHomeProfileOptionItemPropertyChanged;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, GetType().ToString());
            }
        }
        /// <summary>
        /// Runs when the current subscription changes. Subscription-bound properties and the unseen
        /// events counter are refreshed before the profile is reloaded with the new subscription's
        /// services, and new handlers are then attached to the new Properties items.
        /// </summary>
        private async Task SubscriptionService_CurrentSubscriptionChanged(object sender, SubscriptionItem e)
        {
            try
            {
                TriggerUpdateOfSubscriptionRelatedProperties();
                await SetUnseenEventsCounter();

                IsBusy = true;
                HomeProfile = await LoadHomeProfileAsync();
                if (HomeProfile != null)
                {
                    foreach (var item in HomeProfile.Properties)
                    {
                        item.PropertyChanged += OnHomeProfileOptionItemPropertyChanged;
                    }
                }
            }
            catch (Exception ex)
            {
                ShowExceptionDialog(ex, true);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Only a ValueString change recomputes visibility. Changes to any other property of an
        /// item, and senders that are not option items, are ignored.
        /// </summary>
        private void OnHomeProfileOptionItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is not HomeProfileOptionItemViewModel changedItem)
                return;

            if (e.PropertyName == nameof(HomeProfileOptionItemViewModel.ValueString))
            {
                UpdateVisibilityForAllItems(changedItem);
            }
        }
        /// <summary>
        /// For each item in the five lists, visibility is decided only by dependency entries whose
        /// Property equals "properties/" plus the changed item's Key. The item is shown when any
        /// such entry's AcceptedValues holds the changed ValueString or any of its ValueStringMulti
        /// values, and hidden otherwise. Example: an entry {Property "properties/k", AcceptedValues
        /// ["x"]}: key k with value "x" shows the item, and "y" hides it. Items without
        /// dependencies are set visible, and items depending only on other keys keep their current
        /// visibility.
        /// </summary>
        private void UpdateVisibilityForAllItems(HomeProfileOptionItemViewModel selectedItem)
        {
            // Combine all lists for processing
            var allItems = new List<List<HomeProfileOptionItemViewModel>>
            {
                HomeProfile.Properties,
                HomeProfile.Cooking,
                HomeProfile.Appliances,
                HomeProfile.CoolingEquipments,
                HomeProfile.Extras
            };

            // Iterate over each list and update visibility
            foreach (var propertyList in allItems)
            {
                foreach (var item in propertyList)
                {
                    // Only check for possible dependencies if an item exist for the selected item
                    if (item.DependentProperties?.Any(x => x.Property?.Equals("properties/" + selectedItem.Key) ?? false) ?? false)
                    {
                        if (item.DependentProperties
                            .Where(x => x.Property.Equals("properties/" + selectedItem.Key))
                            .Any(x => (selectedItem.ValueString != null && x.AcceptedValues.Contains(selectedItem.ValueString)) ||
                                      (selectedItem.ValueStringMulti != null && selectedItem.ValueStringMulti.Any(val => x.AcceptedValues.Contains(val)))))
                        {
                            item.IsVisible = true;
                        }
                        else
                        {
                            item.IsVisible = false;
                        }
                    }
                    else if (!(item.DependentProperties?.Any() ?? false))
                    {
                        item.IsVisible = true;
                    }
                }
            }
        }

        /// <summary>
        /// The profile and the completion percentage are fetched one after the other for the
        /// current subscription's services. A completion of 10 or less labels the button as
        /// creating the profile; anything higher, or null, labels it as updating. Example: 10 gives
        /// the create label, while 11 or null gives the update label. Properties items get icons
        /// and no default number, and the other four lists get no icons and a default number of 0.
        /// </summary>
        private async Task<HomeProfileItemViewModel> LoadHomeProfileAsync()
        {
            var homeProfile = await ExecuteRequestWithTryCatch(() => _smartInsightsService.GetHomeProfileAsync(SubscriptionService.CurrentSubscription.Services), true, false);
            HomeProfileCompletion = await ExecuteRequestWithTryCatch(() => _smartInsightsService.CompletionHomeProfileAsync(SubscriptionService.CurrentSubscription.Services), false, false);

            if (HomeProfileCompletion is not null && HomeProfileCompletion <= 10)
            {
                HomeProfileButtonText = "Skapa hemprofil";
            }
            else
            {
                HomeProfileButtonText = "Uppdatera hemprofil";
            }
            return homeProfile != null ? new HomeProfileItemViewModel
            {
                Properties = homeProfile.Properties.Select(propertyItemViewModel => ToHomeProfileOptionItemViewModel(propertyItemViewModel, true)).ToList(),
                Cooking = homeProfile.Cooking.Select(cookingItemViewModel => ToHomeProfileOptionItemViewModel(cookingItemViewModel, false, 0)).ToList(),
                Appliances = homeProfile.Appliances.Select(applianceItemViewModel => ToHomeProfileOptionItemViewModel(applianceItemViewModel, false, 0)).ToList(),
                CoolingEquipments = homeProfile.CoolingEquipments.Select(coolingEquipmentItemViewModel => ToHomeProfileOptionItemViewModel(coolingEquipmentItemViewModel, false, 0)).ToList(),
                Extras = homeProfile.Extras.Select(extraItemViewModel => ToHomeProfileOptionItemViewModel(extraItemViewModel, false, 0)).ToList()
            } : new HomeProfileItemViewModel();
        }
        /// <summary>
        /// Returns null for a null option. Missing possible values become an empty list, but
        /// missing dependent properties stay null, which UpdateVisibilityForAllItems treats as no
        /// dependency, so the item is shown.
        /// </summary>
        private static HomeProfileOptionItemViewModel ToHomeProfileOptionItemViewModel(HomeProfileOptionItem optionItem, bool getIcons, double? defaultValueOfNumber = null)
        {
            if (optionItem == null) return null;

            var limits = optionItem.Limits == null ? null : new LimitsItemViewModel()
            {
                Max = optionItem.Limits.Max,
                Min = optionItem.Limits.Min,
                Step = optionItem.Limits.Step
            };

            var possibleValues = optionItem.PossibleValues != null ? 
                optionItem.PossibleValues.Select(valueDto => new PossibleValueItemViewModel() { Name = valueDto.Name, Type=valueDto.Type, Value=valueDto.Value }).ToList() 
                : new List<PossibleValueItemViewModel>();

            List<DependentPropertyItemViewModel> dependentPropertyItemViewModels = optionItem.DependentProperties != null ?
                optionItem.DependentProperties.Select(dp => new DependentPropertyItemViewModel()
                {
                    Property = dp.Property,
                    AcceptedValues = dp.AcceptedValues
                }).ToList()
                : null;

            ValidatableObject<string> validateValueOfLivingArea = new();
            // Entry validation is attached only to Number options with more than 10 steps between
            // Min and Max. Example: Min 10, Max 300, Step 1 gives 290 steps, so the rules apply.
            // Min 0, Max 5, Step 1 gives 5 steps, so the item keeps an empty ValidatableObject.
            // The step check reads Limits without a null test, so a Number option needs Limits
            // here.
            if (optionItem.DataType.Equals(SIDataType.Number) && ((optionItem.Limits.Max - optionItem.Limits.Min) / optionItem.Limits.Step) > 10)
            {
                // The limits are converted to int both for the message text and for the range
                // rule, so the message and the check use the same bounds.
                int minValue = Convert.ToInt32(optionItem.Limits?.Min);
                int maxValue = Convert.ToInt32(optionItem.Limits?.Max);
                var errorMessageNumberRange = optionItem.Key.Equals("living_area") ? $"Ange en storlek mellan {minValue}m² och {maxValue}m²." : $"Ange ett värde mellan {minValue} och {maxValue}.";

                // The first rule accepts only digits, and the second checks the range. Both rules
                // are named as accepting empty text, so an unanswered entry is not reported as
                // wrong here.
                validateValueOfLivingArea = new ValidatableObject<string>( new List<IValidationRule<string>>{
                        new IsEmptyOrNumberRule<string>("Endast siffror är tillåtna."),
                        new IsEmptyOrInRangeRule<string>(minValue, maxValue, errorMessageNumberRange)
                        });
                // Seeds the entry text from the saved number, or with an empty string when none is
                // saved.
                validateValueOfLivingArea.Value = optionItem.ValueNumber?.ToString() ?? "";
            }
            // Only the living_area key gets a unit, matching the m² wording of its error message.
            var unit = optionItem.Key.Equals("living_area") ? "m²" : "";

            // For non-Number options, or when nothing is saved, ValueNumber falls back to
            // defaultValueOfNumber. SelectedLimit and SelectedPropertyItem use -1 for no
            // selection. SelectedValuesMultiPicker is null for any type other than MultipleSelect.
            // PossibleValuesMultiPicker lists the names in the same order as PossibleValues, so
            // picker indices line up with those from GetSelectedIndices.
            var model = new HomeProfileOptionItemViewModel
            {
                Name = optionItem.Name,
                Key = optionItem.Key,
                DataType = optionItem.DataType,
                IsRequired = optionItem.IsRequired,
                IsMissingInput = false,
                RequiredFieldText = optionItem.IsRequired ? SmartInsightsIconHelper.GetHomeProfileRequiredFieldText(optionItem) : "",
                Unit = unit,
                ValidateNumber = validateValueOfLivingArea,

                ValueNumber = optionItem.DataType.Equals(SIDataType.Number) && optionItem.ValueNumber != null ? optionItem.ValueNumber.Value : defaultValueOfNumber,
                SelectedLimit = optionItem.DataType.Equals(SIDataType.Number) && optionItem.ValueNumber != null ? optionItem.ValueNumber.Value : -1,
                
                ValueString = optionItem.ValueString,
                SelectedPropertyItem = (optionItem.DataType.Equals(SIDataType.SingleSelect) && optionItem.ValueString != null) ? GetSelectedIndex(optionItem.ValueString, possibleValues) : -1,
                
                ValueStringMulti = optionItem.ValueStringMulti,
                SelectedValuesMultiPicker = optionItem.DataType.Equals(SIDataType.MultipleSelect) ? GetSelectedIndices(optionItem.ValueStringMulti, possibleValues) : null,

                Icon = getIcons ? SmartInsightsIconHelper.GetHomeProfileOptionIcon(optionItem.Key) : "",
                Limits = limits,
                PossibleValues = possibleValues,
                PossibleValuesMultiPicker = possibleValues.Select(item => item.Name).ToList(),
                DependentProperties = dependentPropertyItemViewModels
            };

            return model;
        }

        /// <summary>
        /// Matches on Value with ordinal string equality and gives -1 when no entry matches, which
        /// the picker reads as no selection.
        /// </summary>
        private static int GetSelectedIndex(string valueString, List<PossibleValueItemViewModel> possibleValues)
        {
            var index = possibleValues.FindIndex(item => item.Value == valueString);
            return index;
        }
        
        /// <summary>
        /// A null input yields an empty list. Values missing from possibleValues are skipped, and
        /// order and duplicates follow the input. Example: ["b","z","a"] against possible values
        /// [a, b] gives [1, 0].
        /// </summary>
        private static List<int> GetSelectedIndices(List<string> valueStringMulti, List<PossibleValueItemViewModel> possibleValues)
        {
            var selectedIndices = new List<int>();
            if (valueStringMulti == null) return selectedIndices;

            foreach (var value in valueStringMulti)
            {
                var index = possibleValues.FindIndex(item => item.Value == value);
                if (index != -1)
                {
                    selectedIndices.Add(index);
                }
            }
            return selectedIndices;
        }
        /// <summary>
        /// Returns true only when mapping succeeds and the service returns a non-null profile. It
        /// returns false when mapping yields null, when the response is null, or when an exception
        /// occurs, which is shown in a dialog.
        /// </summary>
        public async Task<bool> UpdateHomeProfile(HomeProfileItemViewModel model, bool showConnectionAlert)
        {
            try
            {
                var mappedModel = MapToHomeProfileItem(model);
                if (mappedModel is null) return false;

                var homeProfile = await ExecuteRequestWithTryCatch(() => _smartInsightsService.UpdateHomeProfileAsync(SubscriptionService.CurrentSubscription.Services, mappedModel), showConnectionAlert, false);
                if (homeProfile != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                ShowExceptionDialog(ex, true);
            }

            return false;
        }
        /// <summary>
        /// Properties items are read with their number entry, and items of the other four lists
        /// send 0 for unanswered numbers. This mirrors the defaults that LoadHomeProfileAsync gave
        /// each list.
        /// </summary>
        private HomeProfileItem MapToHomeProfileItem(HomeProfileItemViewModel homeProfileItemView)
        {
            var properties = homeProfileItemView.Properties?.Select(propertyItemView => ToHomeProfileOptionItem(propertyItemView, true, false)).ToList();
            var cookingProperties = homeProfileItemView.Cooking?.Select(cookingItemView => ToHomeProfileOptionItem(cookingItemView, false, true)).ToList();
            var appliancesProperties = homeProfileItemView.Appliances?.Select(applianceItemView => ToHomeProfileOptionItem(applianceItemView, false, true)).ToList();
            var coolingEquipmentsProperties = homeProfileItemView.CoolingEquipments?.Select(coolingEquipmentItemView => ToHomeProfileOptionItem(coolingEquipmentItemView, false, true)).ToList();
            var extrasProperties = homeProfileItemView.Extras?.Select(extrasItemView => ToHomeProfileOptionItem(extrasItemView, false, true)).ToList();

            // One null item anywhere discards the whole profile. An item is null when its view
            // model was null or its number entry failed validation, and UpdateHomeProfile then
            // reports false.
            if (properties.Any(x => x == null)) return null;
            if (cookingProperties.Any(x => x == null)) return null;
            if (appliancesProperties.Any(x => x == null)) return null;
            if (coolingEquipmentsProperties.Any(x => x == null)) return null;
            if (extrasProperties.Any(x => x == null)) return null;

            return new HomeProfileItem()
            {
                Properties = properties,
                Cooking = cookingProperties,
                Appliances = appliancesProperties,
                CoolingEquipments = coolingEquipmentsProperties,
                Extras = extrasProperties
            };
        }
        /// <summary>
        /// The way back from ToHomeProfileOptionItemViewModel. A question answered in the number
        /// entry takes the entry's text, and gives null when that text fails its rules; number
        /// questions of the counted lists send 0 when unanswered.
        /// </summary>
        private static HomeProfileOptionItem ToHomeProfileOptionItem(HomeProfileOptionItemViewModel model, bool readNumberEntry, bool zeroWhenUnanswered)
        {
            if (model == null) return null;

            var valueNumber = model.ValueNumber;
            // Once the entry text passes its rules, that text overrides ValueNumber. Text that
            // does not parse, such as an empty answer, becomes null. double.TryParse uses the
            // current culture.
            if (readNumberEntry && model.ShowEntry)
            {
                if (!model.ValidateNumber.Validate()) return null;
                valueNumber = double.TryParse(model.ValidateNumber.Value, out var number) ? number : null;
            }
            // Example: an unanswered Number item in Cooking sends 0. The same item in Properties,
            // mapped with zeroWhenUnanswered false, sends null.
            if (zeroWhenUnanswered && model.DataType.Equals(SIDataType.Number))
            {
                valueNumber ??= 0;
            }

            return new HomeProfileOptionItem
            {
                Name = model.Name,
                Key = model.Key,
                DataType = model.DataType,
                IsRequired = model.IsRequired,
                ValueString = model.ValueString,
                ValueNumber = valueNumber,
                ValueStringMulti = model.ValueStringMulti,
                Limits = model.Limits == null ? null : new LimitsItem { Min = model.Limits.Min, Max = model.Limits.Max, Step = model.Limits.Step },
                PossibleValues = model.PossibleValues?.Select(value => new PossibleValueItem { Name = value.Name, Type = value.Type, Value = value.Value }).ToList(),
                DependentProperties = model.DependentProperties?.Select(dp => new DependentPropertyItem { Property = dp.Property, AcceptedValues = dp.AcceptedValues }).ToList()
            };
        }

        /// <summary>
        /// Cuts text over 32 characters to its first 32 plus "...". A 40-character text becomes 35
        /// characters, and running this again leaves it unchanged, because its first 32 characters
        /// are the same.
        /// </summary>
        public void HandleTextChanged()
        {
            if (MultiSelectionPickerText?.Length > 32)
            {
                MultiSelectionPickerText = MultiSelectionPickerText.Substring(0, 32) + "...";
            }
        }

        /// <summary>
        /// Only Properties items are checked before saving, and any flagged item stops the save.
        /// MissingValueList and IsMissingInput are reset on each run, so they reflect only this
        /// attempt.
        /// </summary>
        public ICommand SendHomeProfileCommand => sendHomeProfileCommand ??= new Command(async (param) =>
        {
            if (param is not HomeProfileItemViewModel homeProfile) return;
            if (IsBusyLoadingUI)
            {
                return;
            }
            IsBusyLoadingUI = true;

            try
            {
                MissingValueList?.Clear();
                IsMissingInput = false;
                homeProfile.Properties.ForEach(property =>
                {
                    // && binds tighter than ||. An item is flagged when it is required with all
                    // four values empty, or when its ValidateNumber fails, whether or not it is
                    // required. Example: an optional item whose entry text is out of range is
                    // still flagged.
                    if (property.IsRequired && property.ValueString == null && property.ValueNumber == null && property.ValueStringMulti == null && string.IsNullOrEmpty(property.ValidateNumber.Value) || !property.ValidateNumber.Validate())
                    {
                        property.IsMissingInput = true;
                        IsMissingInput = true;
                        MissingValueList.Add(property.RequiredFieldText);
                    }
                    else if (property.IsRequired && property.ShowEntry && property.ValueNumber != null && string.IsNullOrEmpty(property.ValidateNumber.Value))
                    {
                        property.IsMissingInput = true;
                        property.ValidateNumber.Value = property.ValueNumber.ToString();
                        IsMissingInput = true;
                        MissingValueList.Add(property.RequiredFieldText);
                    }
                    else
                    {
                        property.IsMissingInput = false;
                    }
                });
                
                if (IsMissingInput)
                {
                    return;
                }

                // Update HomeProfile
                bool isUpdated = await UpdateHomeProfile(homeProfile, true);

                if (isUpdated)
                {
                    string confirmationHeader = "";
                    // HomeProfileCompletion still holds the value from the last load, so a save
                    // from 10 percent or less reads as a creation.
                    if (HomeProfileCompletion <= 10 && HomeProfileCompletion != null)
                    {
                        confirmationHeader = "Hemprofil skapad!";
                    }
                    else
                    {
                        confirmationHeader = "Hemprofil uppdaterad!";
                    }

                    FirebaseAnalyticsService.LogEvent("smartinsights", "method", "homeprofile_updated");
                    _smartInsightsService.UpdateSmartInsightsData();
                    var popup = new StandardPopup(confirmationHeader, "Du hittar information om din hemprofil under användning.", "Tillbaka till användning", "Fortsätt redigera hemprofil", "\uF060", false);
                    // The popup result decides what follows. Null, as when the popup is dismissed,
                    // and false both keep the page open and refresh the completion percentage.
                    // True leaves the page.
                    var accepted = await Application.Current.MainPage?.ShowPopupAsync(popup);

                    if (accepted == null)
                    {
                        // Update the HomeProfileCompletion percentage in this page.
                        HomeProfileCompletion = await ExecuteRequestWithTryCatch(() => _smartInsightsService.CompletionHomeProfileAsync(SubscriptionService.CurrentSubscription.Services), false, false);
                        return;
                    }
                    else if ((bool)accepted)
                    {
                        await Shell.Current.Navigation.PopAsync().ConfigureAwait(false);
                    }
                    else
                    {
                        // Update the HomeProfileCompletion percentage in this page.
                        HomeProfileCompletion = await ExecuteRequestWithTryCatch(() => _smartInsightsService.CompletionHomeProfileAsync(SubscriptionService.CurrentSubscription.Services), false, false);
                    }
                }
            }
            catch (Exception ex)
            {
                ShowExceptionDialog(ex, true);
            }
            finally
            {
                IsBusyLoadingUI = false;
            }
        });
        /// <summary>
        /// Navigates to the Events route on the main thread. No exception is caught here, but
        /// finally still clears the shared busy flag.
        /// </summary>
        public ICommand OpenEventsCommand => openEventsCommand ??= new Command(async () =>
        {
            if (IsBusyLoadingUI) return;
            IsBusyLoadingUI = true;
            try
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Shell.Current.GoToAsync("Events");
                });
            }
            finally
            {
                IsBusyLoadingUI = false;
            }
        });
        /// <summary>
        /// Raises a change only when the value really changes, so bindings are not refreshed for
        /// repeated sets.
        /// </summary>
        public bool IsBusyLoadingUI
        {
            get => isBusyLoadingUI;
            set
            {
                if (isBusyLoadingUI == value) return;

                isBusyLoadingUI = value;
                OnPropertyChanged();
            }
        }
        public HomeProfileItemViewModel HomeProfile
        {
            get => homeProfile;
            set
            {
                if (Equals(homeProfile, value)) return;
                
                homeProfile = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// HomeProfileButtonHelpText is derived from this value, so its change is raised here too.
        /// </summary>
        public string HomeProfileButtonText
        {
            get => homeProfileButtonText;
            set
            {
                if (string.Equals(homeProfileButtonText, value, StringComparison.Ordinal)) return;
                
                homeProfileButtonText = value;
                OnPropertyChanged(nameof(HomeProfileButtonHelpText));
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Computed on each read from the button text, and refreshed through the
        /// HomeProfileButtonText setter.
        /// </summary>
        public string HomeProfileButtonHelpText => HomeProfileButtonText + ". Knapp. Håll din hemprofil uppdaterad.";
        /// <summary>
        /// HandleTextChanged shortens this text after it changes. The equality check stops a second
        /// change from being raised when the shortened text is already set.
        /// </summary>
        public string MultiSelectionPickerText
        {
            get => multiSelectionPickerText;
            set
            {
                if (string.Equals(multiSelectionPickerText, value, StringComparison.Ordinal)) return;
                
                multiSelectionPickerText = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Set only inside this class: by LoadHomeProfileAsync and by the send command after
        /// saving. Null means the completion request returned nothing.
        /// </summary>
        public int? HomeProfileCompletion
        {
            get => homeProfileCompletion;
            private set
            {
                if (Nullable.Equals(homeProfileCompletion, value)) return;

                homeProfileCompletion = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Set by the send command whenever any Properties item is flagged, and cleared at the
        /// start of each send.
        /// </summary>
        public bool IsMissingInput
        {
            get => isMissingInput;
            set
            {
                if (isMissingInput == value) return;

                isMissingInput = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Holds the RequiredFieldText of each item flagged in the last send attempt, in the order
        /// of the Properties list.
        /// </summary>
        public ObservableRangeCollection<string> MissingValueList
        {
            get => missingValueList;
            private set
            {
                if (Equals(missingValueList, value)) return;

                missingValueList = value;
                OnPropertyChanged();
            }
        }
    }
}
