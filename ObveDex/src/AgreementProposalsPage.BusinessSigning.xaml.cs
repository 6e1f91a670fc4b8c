/*
 * Builds the agreement proposals page on a new AgreementProposalsPageViewModel. The constructor
 * wires the signing toolbar item and binds three expanders' open state to proposal item flags, so
 * expansion lives in the view model. Tapping the signing item reads the selected proposal's
 * agreement and proposal ids and asks the running App to open business agreement signing for them.
 * A static helper builds a row template showing an article's name and value side by side in the
 * article's colour.
 */
using System;
using System.Diagnostics;
using ObveDex.Core;
using ObveDex.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AgreementProposalsPage : ContentPage
	{
		public AgreementProposalsPage()
		{
			InitializeComponent();

			// Set after InitializeComponent so that bindings declared in XAML resolve against this
			// view model.
			this.BindingContext = new AgreementProposalsPageViewModel();

            this.BusinessAgreementSigningToolbar.Clicked += BusinessAgreementSigningToolbar_Clicked;

			// The path is a ProposalItemViewModel property name, resolved against the expander's
			// own binding context at runtime.
			ComparePricesCollectionViewElement.SetBinding(
				Xamarin.CommunityToolkit.UI.Views.Expander.IsExpandedProperty,
				#nullable disable
				nameof(ProposalItemViewModel.IsCmpPricesExpanded)
				#nullable enable
				);

			VariableCostArticlesCollectionViewElement.SetBinding(
				Xamarin.CommunityToolkit.UI.Views.Expander.IsExpandedProperty,
				#nullable disable
				nameof(ProposalItemViewModel.IsVarCostExpanded)
				#nullable enable
				);

			MonthlyCostArticlesCollectionViewElement.SetBinding(
				Xamarin.CommunityToolkit.UI.Views.Expander.IsExpandedProperty,
				#nullable disable
				nameof(ProposalItemViewModel.IsMonCostExpanded)
				#nullable enable
				);
		}

        private void BusinessAgreementSigningToolbar_Clicked(object sender, EventArgs e)
        {
			if (Debugger.IsAttached)
				Debugger.Break();

			// Both ids come from SelectedProsposal, so a proposal must be selected before the
			// signing item is tapped.
			var agrId = (this.BindingContext as AgreementProposalsPageViewModel).SelectedProsposal.AgreementId;
			var proId = (this.BindingContext as AgreementProposalsPageViewModel).SelectedProsposal.BusinessAgreementProposalId;

			(App.Current as App)?.ShowBusinessAgreementSigning(agrId, proId);
		}

		private static DataTemplate CreateArticleItemTemplate()
		{
			return new DataTemplate(() =>
			{
				// Two equal star columns split the row width in half, and the value label
				// right-aligns its text so values line up at the row's edge.
				var grid = new Grid { Padding = new Thickness(10, 0, 10, -4) };
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

				var nameLabel = new Label();
				nameLabel.SetBinding(Label.TextProperty, nameof(ArticleItemViewModel.Name));
				nameLabel.FontSize = 14;
				nameLabel.SetBinding(Label.TextColorProperty, nameof(ArticleItemViewModel.TextColor));
				grid.Children.Add(nameLabel);

				var valueLabel = new Label();
				Grid.SetColumn(valueLabel, 1);
				valueLabel.FontSize = 14;
				valueLabel.SetBinding(Label.TextProperty, nameof(ArticleItemViewModel.Value));
				valueLabel.SetBinding(Label.TextColorProperty, nameof(ArticleItemViewModel.TextColor));
				valueLabel.HorizontalTextAlignment = TextAlignment.End;
				grid.Children.Add(valueLabel);

				return grid;
			});
		}
    }
}
