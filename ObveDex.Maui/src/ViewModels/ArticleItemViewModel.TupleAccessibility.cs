/*
 * Adds the accessibility members of the article item view model: observable fields for the switch
 * description and gray text, plus properties that pair each item value with an editable flag.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Maui.Skeleton.Attributes;
using ObveDex.Core.Dtos;
using ObveDex.Core.Dtos.Agreement;
using ObveDex.Core.Dtos.PriceList;
using ObveDex.Core.Dtos.Offline;
using ObveDex.Maui.Exceptions;
using ObveDex.Maui.Resx;
using ObveDex.Maui.Services;
using ObveDex.Maui.Services.Search;
using ObveDex.Maui.Views.Offline;

namespace ObveDex.Maui.ViewModels
{
    public partial class ArticleItemViewModel : BaseViewModel, ICloneable
    {
        #region AccessibilityProperties
        /// <summary>
        /// The toolkit generates a public AgreementExpandedAccessibility property from this field
        /// that raises change notifications. The expand switch template binds to it.
        /// </summary>
        [ObservableProperty]
        private string _agreementExpandedAccessibility;

        [ObservableProperty]
        private object _grayText;

        [AccessibilityPropertyConsumer(nameof(Name))]
        public (string Text, Boolean IsEditable) NameAccessibility => (Name, true);

        [AccessibilityPropertyConsumer(nameof(Value))]
        public (string Text, Boolean IsEditable) ValueAccessibility => (Value, true);

        [AccessibilityPropertyConsumer(nameof(ArticleUnit))]
        public (string Text, Boolean IsEditable) ArticleUnitAccessibility => (ArticleUnit, true);

        
        /// <summary>
        /// Returns the stored description rather than the switch state itself, and marks it as
        /// editable.
        /// </summary>
        [AccessibilityPropertyConsumer(nameof(AgreementExpanded))]
        public (string Text, Boolean IsEditable) AgreementExpandSwitchAccessibility => (AgreementExpandedAccessibility, true);

        /// <summary>
        /// The tuple gives default (null) text and false, so no accessible text is produced for the
        /// text color.
        /// </summary>
        [AccessibilityPropertyConsumer(nameof(TextColor))]
        public (string Text, Boolean IsEditable) Color => (default, false);
        #endregion
    }
}
