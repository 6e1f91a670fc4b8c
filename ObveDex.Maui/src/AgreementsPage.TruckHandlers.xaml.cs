/*
 * Event handlers and helpers for the agreements page. Insurance entry focus and text events are
 * forwarded to the page's input-label methods, and expander taps flip view model flags. Card
 * number and pin entries are reformatted on every change, and add-on taps open and then revalidate
 * the chosen add-on. Four speed-index buttons act as two yes/no pairs. Most handlers read their
 * state from BindingContext cast to AgreementViewModel, or to BaseViewModel for the insurance
 * handlers, so a binding context of another type makes the cast throw.
 */
using System;
using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace ObveDex.Maui
{
    using Microsoft.Maui.Networking;

    using ObveDex.Core.Common;
    using ObveDex.Core.Enums.Customers;
    using ObveDex.Core.Notifications;
    using ObveDex.Core.Services.OfflineAgreements;
    using ObveDex.Maui.Managers;
    using ObveDex.Maui.Shell;
    using ObveDex.Maui.ViewModels;
    using ObveDex.Maui.Views;
    using ObveDex.Maui.Views.Agreements;
    using ObveDex.Maui.Views.Alerts;
    using ObveDex.Maui.Views.Popups;
    using ObveDex.Maui.Views.Widgets;
    using ObveDex.Models.Agreements.Responses;
    using ObveDex.Models.Gamification;
    using ObveDex.Models.Relations;
    using ObveDex.Models.Trucks.Responses;

    public partial class AgreementsPage : ContentPageBase
    {
        #region Widgets
        
        /// <summary>
        /// The insurance focus handlers cast only to BaseViewModel, so they work with any binding
        /// context derived from it.
        /// </summary>
        private void Insurance_GotFocus(object sender, FocusEventArgs e)
        {
            AnimateInputLabel((BaseViewModel)this.BindingContext);
        }

        private void Insurance_LostFocus(object sender, FocusEventArgs e)
        {
            ResetAnimationAndValidationInputLabel((BaseViewModel)this.BindingContext);
        }

        /// <summary>
        /// Passes the event args through unchanged, together with the binding context.
        /// </summary>
        private void Insurance_TextChanged(object sender, TextChangedEventArgs e)
        {
            BindingContext_TextChanged(e, (BaseViewModel)this.BindingContext);
        }

        /// <summary>
        /// Completing the entry resets the label the same way losing focus does.
        /// </summary>
        private void Insurance_Completed(object sender, EventArgs e)
        {
            ResetAnimationAndValidationInputLabel((BaseViewModel)this.BindingContext);
        }

        // Fuel Cards
        private void FuelCards_OnTapped(object sender, TappedEventArgs e)
        {
            // Toggling the flag opens a closed fuel-card expander and closes an open one; the view
            // reacts through its binding.
            var viewModel = (AgreementViewModel)this.BindingContext;
            viewModel.IsExpandedFuelCardsExpander = !viewModel.IsExpandedFuelCardsExpander;
        }

        private void FuelCardNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A new formatter wraps the sending Entry on every change, so the formatter carries no
            // state of its own from one keystroke to the next. Only the Entry keeps the text.
            var cardNumber = new SimpleCardNumberFormatter((Entry)sender);
            cardNumber.OnCardNumberChange(e.NewTextValue);
        }

        private void FuelCardPinCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            var pinCode = new SimpleCardPinFormatter((Entry)sender);
            pinCode.FormatEntry(e.NewTextValue);
        }

        /// <summary>
        /// The picker is disabled first and re-enabled only in the two early-return cases. With no
        /// card selected, or a card without pin codes, it stays enabled; in the second case both
        /// pin values are cleared so no pin from an earlier card remains. A card with pin codes
        /// gets the one at index 0 selected and copied to FuelCardPinCode, and the picker stays
        /// disabled.
        /// </summary>
        private void FuelCard_SelectedIndexChanged(object sender, EventArgs e)
        {
            var viewModel = (AgreementViewModel)this.BindingContext;
            viewModel.IsEnabledPinCodePicker = false;
            
            if (viewModel.SelectedFuelCard is null)
            {
                viewModel.IsEnabledPinCodePicker = true;
                return;
            }

            // A null PinCodes list is treated like an empty one.
            if (viewModel.SelectedFuelCard.PinCodes is null || viewModel.SelectedFuelCard.PinCodes.Count == 0)
            {
                viewModel.FuelCardPinCode = null;
                viewModel.SelectedFuelCardPinCode = null;
                viewModel.IsEnabledPinCodePicker = true;
                return;
            }

            viewModel.SelectedFuelCardPinCode = viewModel.SelectedFuelCard.PinCodes[0];
            viewModel.FuelCardPinCode = viewModel.SelectedFuelCardPinCode;
            viewModel.IsEnabledPinCodePicker = false;
        }

        // Relations
        private void Relations_OnTapped(object sender, TappedEventArgs e)
        {
            var viewModel = (AgreementViewModel)this.BindingContext;
            viewModel.IsExpandedRelationsListExpander = !viewModel.IsExpandedRelationsListExpander;
        }

        // Speedindex
        private void SpeedIndex_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((AgreementViewModel)BindingContext).OnSpeedIndexDataChanged();
        }

        /// <summary>
        /// The view model flag mirrors the checkbox state and is true when checked.
        /// </summary>
        private void CheckboxContainerFont_IsCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            var viewModel = (AgreementViewModel)this.BindingContext;
            viewModel.IsSpecifyFont = e.Value;
        }

        private void CheckboxFrameDesign_IsCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            ((AgreementViewModel)BindingContext).IsSpecifyFrameDesign = e.Value;
        }
        
        #endregion

        #region Animations
        /// <summary>
        /// Same effect as Insurance_GotFocus and Insurance_LostFocus, wired to the Focused and
        /// Unfocused events.
        /// </summary>
        private void Insurance_Focused(object sender, FocusEventArgs e)
        {
            AnimateInputLabel((BaseViewModel)BindingContext);
        }

        private void Insurance_Unfocused(object sender, FocusEventArgs e)
        {
            ResetAnimationAndValidationInputLabel((BaseViewModel)BindingContext);
        }

        #endregion

        #region Templates

        /// <summary>
        /// Builds the template for one add-on article. The Entry is bound two-way to Value so typed
        /// text flows back to the item, and a read-only unit label sits beside it. The method is
        /// static and uses no page state.
        /// </summary>
        private static DataTemplate CreateAddonArticleItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var valueEntry = new Entry();
                valueEntry.SetBinding(Entry.TextProperty, nameof(AddonArticleItemViewModel.Value), BindingMode.TwoWay);
                valueEntry.SetBinding(SemanticProperties.DescriptionProperty, nameof(AddonArticleItemViewModel.AddonArticleAccessibility));

                var unitLabel = new Label();
                unitLabel.SetBinding(Label.TextProperty, nameof(AddonArticleItemViewModel.Unit));

                return new HorizontalStackLayout { Children = { valueEntry, unitLabel } };
            });
        }

        #endregion

        /// <summary>
        /// The date picker is shown by setting the view model flag; this handler opens nothing
        /// itself.
        /// </summary>
        private void DatePickerBorder_Tapped(object sender, TappedEventArgs e)
        {
            var viewModel = (AgreementViewModel)BindingContext;
            viewModel.IsDatePickerPresented = true;
        }

        /// <summary>
        /// Each add-on tap handler only picks the EAddon value for AddonService. EkFollow_OnTapped
        /// maps to FleetBoardMobil and MypagesInvoice_OnTapped maps to
        /// InvoiceProcessingThroughMyPages.
        /// </summary>
        private void Fuel_OnTapped(object sender, EventArgs e)
        {
            AddonService(EAddon.Fuel);
        }

        private void AdvanceWithOnePayout_OnTapped(object sender, EventArgs e)
        {
            AddonService(EAddon.AdvanceWithOnePayout);
        }

        private void TransportManagment_OnTapped(object sender, EventArgs e)
        {
            AddonService(EAddon.TransportManagment);
        }

        private void BreakdownProtection_OnTapped(object sender, EventArgs e)
        {
            AddonService(EAddon.BreakdownProtection);
        }

        private void GodsQualitySecurity_OnTapped(object sender, EventArgs e)
        {
            AddonService(EAddon.GodsQualitySecurity);
        }

        private void MypagesInvoice_OnTapped(object sender, EventArgs e)
        {
            AddonService(EAddon.InvoiceProcessingThroughMyPages);
        }

        private void EkFollow_OnTapped(object sender, EventArgs e)
        {
            AddonService(EAddon.FleetBoardMobil);
        }

        /// <summary>
        /// Opens the add-on first and then validates, so validation sees the state after the add-on
        /// was opened.
        /// </summary>
        private void AddonService(EAddon addon)
        {
            var viewModel = (AgreementViewModel)this.BindingContext;
            viewModel.OpenAddonAccessibilty(addon);
            viewModel.ValidateAddons();
        }

        /// <summary>
        /// Loads the speed-index data into the view model first. Then, on the UI dispatcher, it
        /// resets all four buttons to the unselected look (error-colored text on white) and
        /// highlights the button matching each stored answer, where 1 is yes and 2 is no. For
        /// example, SpeedIndexSightReport 2 and SpeedIndexSightAccessReport 0 leave only SightNo in
        /// the selected colors.
        /// </summary>
        public void InitSpeedIndexValues()
        {
            var viewModel = ((AgreementViewModel)BindingContext);
            viewModel.SetSpeedIndexData();

            Dispatcher.Dispatch(() =>
            {
                SightYes.TextColor = ThemeManager.ErrorColor;
                SightYes.BackgroundColor = ThemeManager.WhiteColor;

                SightNo.TextColor = ThemeManager.ErrorColor;
                SightNo.BackgroundColor = ThemeManager.WhiteColor;
                
                ReportYes.TextColor = ThemeManager.ErrorColor;
                ReportYes.BackgroundColor = ThemeManager.WhiteColor;
                
                ReportNo.TextColor = ThemeManager.ErrorColor;
                ReportNo.BackgroundColor = ThemeManager.WhiteColor;

                if (viewModel.SpeedIndexSightReport == 1)
                {
                    SightYes.TextColor = ThemeManager.SelectedTextColor;
                    SightYes.BackgroundColor = ThemeManager.ErrorColor;
                }

                if (viewModel.SpeedIndexSightReport == 2)
                {
                    SightNo.BackgroundColor = ThemeManager.ErrorColor;
                    SightNo.TextColor = ThemeManager.SelectedTextColor;
                }

                if (viewModel.SpeedIndexSightAccessReport == 1)
                {
                    ReportYes.BackgroundColor = ThemeManager.ErrorColor;
                    ReportYes.TextColor = ThemeManager.SelectedTextColor;
                }

                if (viewModel.SpeedIndexSightAccessReport == 2)
                {
                    ReportNo.BackgroundColor = ThemeManager.ErrorColor;
                    ReportNo.TextColor = ThemeManager.SelectedTextColor;
                }
            });
        }

        /// <summary>
        /// SightYes and SightNo form one pair stored in SpeedIndexSightReport (0 none, 1 yes, 2
        /// no). Pressing yes when the value is not 1 sets it to 1, highlights yes and clears no.
        /// Pressing yes again returns the value to 0 and clears yes. Starting from 2, one press
        /// gives 1 and a second press gives 0.
        /// </summary>
        private void Button_Clicked(object sender, EventArgs e)
        {
            var viewModel = ((AgreementViewModel)BindingContext);

            // The view model value changes inside the dispatched action, so it is updated when the
            // UI thread runs that action, which may be after the handler returns.
            Dispatcher.Dispatch(() =>
            {
                if (viewModel.SpeedIndexSightReport != 1)
                {
                    viewModel.SpeedIndexSightReport = 1;
                    SightYes.TextColor = ThemeManager.SelectedTextColor;
                    SightYes.BackgroundColor = ThemeManager.ErrorColor;

                    SightNo.TextColor = ThemeManager.ErrorColor;
                    SightNo.BackgroundColor = ThemeManager.WhiteColor;

                    return;
                }

                // Reached only when the value was already 1, so this branch always clears the
                // selection.
                if (viewModel.SpeedIndexSightReport == 1)
                {
                    viewModel.SpeedIndexSightReport = 0;
                    SightYes.TextColor = ThemeManager.ErrorColor;
                    SightYes.BackgroundColor = ThemeManager.WhiteColor;
                }
            });
        }

        /// <summary>
        /// Mirror of Button_Clicked for SightNo and value 2. Clearing from 2 resets both buttons of
        /// the pair to unselected.
        /// </summary>
        private void Button_Clicked_1(object sender, EventArgs e)
        {
            var viewModel = ((AgreementViewModel)BindingContext);

            Dispatcher.Dispatch(() =>
            {
                if (viewModel.SpeedIndexSightReport != 2)
                {
                    viewModel.SpeedIndexSightReport = 2;
                    SightNo.BackgroundColor = ThemeManager.ErrorColor;
                    SightNo.TextColor = ThemeManager.SelectedTextColor;

                    SightYes.TextColor = ThemeManager.ErrorColor;
                    SightYes.BackgroundColor = ThemeManager.WhiteColor;

                    return;
                }

                if (viewModel.SpeedIndexSightReport == 2)
                {
                    viewModel.SpeedIndexSightReport = 0;
                    SightNo.TextColor = ThemeManager.ErrorColor;
                    SightNo.BackgroundColor = ThemeManager.WhiteColor;

                    SightYes.TextColor = ThemeManager.ErrorColor;
                    SightYes.BackgroundColor = ThemeManager.WhiteColor;
                }
            });
        }

        /// <summary>
        /// The same toggle for the access-report pair: ReportYes sets SpeedIndexSightAccessReport
        /// to 1, or back to 0 when it is already 1.
        /// </summary>
        private void Button_Clicked_2(object sender, EventArgs e)
        {
            var viewModel = ((AgreementViewModel)BindingContext);
            
            Dispatcher.Dispatch(() =>
            {
                if (viewModel.SpeedIndexSightAccessReport != 1)
                {
                    viewModel.SpeedIndexSightAccessReport = 1;
                    ReportYes.TextColor = ThemeManager.SelectedTextColor;
                    ReportYes.BackgroundColor = ThemeManager.ErrorColor;

                    ReportNo.TextColor = ThemeManager.ErrorColor;
                    ReportNo.BackgroundColor = ThemeManager.WhiteColor;

                    return;
                }

                if (viewModel.SpeedIndexSightAccessReport == 1)
                {
                    viewModel.SpeedIndexSightAccessReport = 0;

                    ReportYes.TextColor = ThemeManager.ErrorColor;
                    ReportYes.BackgroundColor = ThemeManager.WhiteColor;
                }
            });
        }

        /// <summary>
        /// ReportNo toggles SpeedIndexSightAccessReport between 2 and 0 and clears ReportYes when
        /// it selects.
        /// </summary>
        private void Button_Clicked_3(object sender, EventArgs e)
        {
            var viewModel = ((AgreementViewModel)BindingContext);
            
            Dispatcher.Dispatch(() =>
            {
                if (viewModel.SpeedIndexSightAccessReport != 2)
                {
                    viewModel.SpeedIndexSightAccessReport = 2;
                    ReportNo.TextColor = ThemeManager.SelectedTextColor;
                    ReportNo.BackgroundColor = ThemeManager.ErrorColor;

                    ReportYes.TextColor = ThemeManager.ErrorColor;
                    ReportYes.BackgroundColor = ThemeManager.WhiteColor;

                    return;
                }

                if (viewModel.SpeedIndexSightAccessReport == 2)
                {
                    viewModel.SpeedIndexSightAccessReport = 0;

                    ReportNo.TextColor = ThemeManager.ErrorColor;
                    ReportNo.BackgroundColor = ThemeManager.WhiteColor;
                }
            });
        }
    }
}
