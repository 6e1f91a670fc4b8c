/*
 * Builds the page for subscribing to a new agreement, shown either in the normal flow or with a
 * given list of article group articles. Both constructors follow the same path: they store the
 * request provider, build the XAML controls, read style values, load article groups and put a
 * title label in the scrolling title area. Properties marked with the accessibility attribute are
 * tied to named controls, and each gives a text together with an editable flag. Article rows are
 * built in code from a template bound to article item view models.
 */
using Maui.Skeleton.Helpers;
using Microsoft.Maui.Controls.Shapes;
using MvvmHelpers.Commands;
using Newtonsoft.Json;
using ObveDex.Core.Dtos;
using ObveDex.Core.Dtos.Agreement;
using ObveDex.Core.Dtos.Api;
using ObveDex.Core.Dtos.ArticleGroup;
using ObveDex.Core.Dtos.Wizard;
using ObveDex.Maui.Common;
using ObveDex.Maui.Models;
using ObveDex.Maui.Models.Route;
using ObveDex.Maui.Services;
using ObveDex.Maui.Services.RequestProvider;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;
using ObveDex.Maui.Views.Chat;
using ObveDex.Maui.Views.Offline;
using ObveDex.Maui.Views.Pdf;

namespace ObveDex.Maui
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgreementSubscribePage : ContentPageBase
    {
        #region Constructors
        /// <summary>
        /// The request provider passed to either constructor, kept for the life of the page.
        /// </summary>
        IRequestProvider requestProvider;
        /// <summary>
        /// Set only by the constructor that takes an article list; the other constructor leaves it
        /// null.
        /// </summary>
        string[] articleGroupArticles;

        private string _categoryColor;
        private string _grayCategoryColor;
        private string _salestool_description;
        private string _backgroundColor;
        /// <summary>
        /// Set only by the first constructor, so pages built with an article list keep the default
        /// of false.
        /// </summary>
        private bool _isOfflinePage;
        /// <summary>
        /// InitializeComponent must run before TitleScroll is used, because the compiled XAML
        /// creates that named element.
        /// </summary>
        public AgreementSubscribePage(IRequestProvider requestProvider, bool isOfflinePage = false) : base(PageId.SubscribePage)
        {
            _isOfflinePage = isOfflinePage;
            this.requestProvider = requestProvider;
            InitializeComponent();
            _grayCategoryColor = GetValueFromCSSClass("background-category-color");
            _categoryColor = GetValueFromCSSClass("rgb-category");
            _salestool_description = GetValueFromCSSClass("salestool_description");
            _backgroundColor = GetValueFromCSSClass("background-color");
            GetArticleGroups();
            TitleView = new LabelWithSeparator
            {
                Text=MainViewModel.Instance.ControlTitle_NewAgreement,
                TextColor= (Color)Resources[AppThemeBasedOnStyle.BlackWhite],
                CssClass = "newOrderTitle",
            };
            TitleScroll.Content = TitleView;
        }

        /// <summary>
        /// Unlike the first constructor, this one passes the article list to GetArticleGroups and
        /// does not read "background-color", so _backgroundColor stays null here.
        /// </summary>
        public AgreementSubscribePage(IRequestProvider requestProvider, string[] articleGroupArticles) : base(PageId.SubscribePage)
        {
            this.articleGroupArticles = articleGroupArticles;
            this.requestProvider = requestProvider;
            InitializeComponent();
            _grayCategoryColor = GetValueFromCSSClass("background-category-color");
            _categoryColor = GetValueFromCSSClass("rgb-category");
            _salestool_description = GetValueFromCSSClass("salestool_description");
            GetArticleGroups(articleGroupArticles);
            TitleView = new LabelWithSeparator
            {
                Text = MainViewModel.Instance.ControlTitle_NewAgreement,
                TextColor = (Color)Resources[AppThemeBasedOnStyle.BlackWhite],
                CssClass = "newOrderTitle",
            };
            TitleScroll.Content = TitleView;
        }

        #endregion
        #region Methods
        

        
        #endregion

        #region AccessbilityProperties

        /// <summary>
        /// The web sales tool link has no accessibility text and is marked as not editable.
        /// </summary>
        [AccessibilityPropertyConsumer(nameof(OpenWebLinkSalesTool))]
        public (string Text, Boolean IsEditable) WebSalesToolAccessibility => (null, false);

        /// <summary>
        /// The text comes from the localized resource for taking over a binding, and is marked as
        /// editable.
        /// </summary>
        [AccessibilityPropertyConsumer(nameof(SearchAgreementTypeBtn))]
        public (string Text, Boolean IsEditable) CovenantSearchAccessibility => (Resx.AppResources.AgreementsPageLabel_BindingTakeover, true);

        /// <summary>
        /// Computed again on every read from GetNearestTabAccessText, so the text follows whatever
        /// that method returns at the time.
        /// </summary>
        [AccessibilityPropertyConsumer(nameof(ArticleMenuSyncfusion))]
        public (string Text, Boolean IsEditable) articleSelectAccessibility => GetNearestTabAccessText();
        #endregion
        #region Events
        #endregion
        #region PrivateMethods
        /// <summary>
        /// Each call of the template factory builds a new row of four controls, whose bindings
        /// resolve against the row's binding context. If that context lacks these property names,
        /// the binding simply shows no value.
        /// </summary>
        private DataTemplate CreateArticleItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var expandSwitch = new Switch();
                // The switch has no visible label, so screen readers get its meaning only from
                // this semantic description binding.
                expandSwitch.SetBinding(SemanticProperties.DescriptionProperty, nameof(ArticleItemViewModel.AgreementExpandedAccessibility));

                var nameLabel = new Label();
                nameLabel.SetBinding(Label.TextProperty, nameof(ArticleItemViewModel.Name));
                nameLabel.SetBinding(Label.TextColorProperty, nameof(ArticleItemViewModel.TextColor));

                // Bound to Value, so edits in the entry flow back to the item through the binding.
                var valueEntry = new Entry();
                valueEntry.SetBinding(Entry.TextProperty, nameof(ArticleItemViewModel.Value));
                valueEntry.SetBinding(Entry.TextColorProperty, nameof(ArticleItemViewModel.TextColor));

                var unitLabel = new Label();
                unitLabel.SetBinding(Label.TextProperty, nameof(ArticleItemViewModel.ArticleUnit));
                unitLabel.SetBinding(Label.TextColorProperty, nameof(ArticleItemViewModel.TextColor));

                // Children are laid out left to right in the order switch, name, value, unit.
                return new HorizontalStackLayout
                {
                    Children = { expandSwitch, nameLabel, valueEntry, unitLabel }
                };
            });
        }
        #endregion
    }
}
